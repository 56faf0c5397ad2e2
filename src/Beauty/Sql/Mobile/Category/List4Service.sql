-- Categories a client can book from: those with a service some master offers
select c.id as "CategoryId" /*Property Guid CategoryId*/,
       c.name as "Name" /*Property string Name*/,
       c.description as "Description" /*Property string Description*/
from beauty.categories c
where exists (select 1 from beauty.service_groups g
              join beauty.services s on s.group_id = g.id
              join beauty.master_services ms on ms.service_id = s.id and ms.active
              where g.category_id = c.id)
order by c.name;
/*Return object[] @result*/
