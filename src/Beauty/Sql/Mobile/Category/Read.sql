select c.id as "CategoryId" /*Property Guid CategoryId*/,
       c.name as "Name" /*Property string Name*/,
       c.description as "Description" /*Property string Description*/
from beauty.categories c
where c.id = :CategoryId::uuid
  and c.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text);
/*Return object @result*/
