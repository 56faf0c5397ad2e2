select g.id as "GroupId" /*Property Guid GroupId*/,
       g.category_id as "CategoryId" /*Property Guid CategoryId*/,
       g.name as "Name" /*Property string Name*/,
       g.description as "Description" /*Property string Description*/
from beauty.service_groups g
where g.id = :GroupId::uuid;
/*Return object @result*/
