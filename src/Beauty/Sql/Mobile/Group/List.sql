select g.id as "GroupId" /*Property Guid GroupId*/,
       g.name as "Name" /*Property string Name*/,
       g.description as "Description" /*Property string Description*/
from beauty.service_groups g
join beauty.categories c on c.id = g.category_id
where g.category_id = :CategoryId::uuid
  and c.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
order by g.name;
/*Return object[] @result*/
