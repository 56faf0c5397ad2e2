select g.id as "GroupId" /*Property Guid GroupId*/,
       g.name as "Name" /*Property string Name*/,
       g.description as "Description" /*Property string Description*/
from beauty.service_groups g
where g.category_id = :CategoryId::uuid
order by g.name;
/*Return object[] @result*/
