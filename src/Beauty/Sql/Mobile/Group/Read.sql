select g.id as "GroupId" /*Property Guid GroupId*/,
       g.category_id as "CategoryId" /*Property Guid CategoryId*/,
       g.name as "Name" /*Property string Name*/,
       g.description as "Description" /*Property string Description*/
from beauty.service_groups g
join beauty.categories c on c.id = g.category_id
where g.id = :GroupId::uuid
  and c.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text);
/*Return object @result*/
