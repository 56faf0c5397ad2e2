select u.id as "MasterId" /*Property Guid MasterId*/,
       u.name as "Name" /*Property string Name*/,
       u.surname as "Surname" /*Property string Surname*/
from beauty.users u
where u.id = :MasterId::uuid;
/*Return object @result*/
