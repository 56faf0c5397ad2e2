select c.id as "CategoryId" /*Property Guid CategoryId*/,
       c.name as "Name" /*Property string Name*/,
       c.description as "Description" /*Property string Description*/
from beauty.categories c
where c.id = :CategoryId::uuid;
/*Return object @result*/
