-- Groups of a category that have a service some master offers
select g.id as "GroupId" /*Property Guid GroupId*/,
       g.name as "Name" /*Property string Name*/,
       g.description as "Description" /*Property string Description*/
from beauty.service_groups g
where g.category_id = :CategoryId::uuid
  and exists (select 1 from beauty.services s
              join beauty.master_services ms on ms.service_id = s.id and ms.active
              where s.group_id = g.id)
order by g.name;
/*Return object[] @result*/
