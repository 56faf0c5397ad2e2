select u.id as "MasterId" /*Property Guid MasterId*/,
       u.name as "Name" /*Property string Name*/,
       u.surname as "Surname" /*Property string Surname*/
from beauty.slots s
join beauty.users u on u.id = s.master_id
where s.id = :SlotId::uuid;
/*Return object @result*/
