select u.id as "UserId" /*Property Guid UserId*/,
       u.name as "Name" /*Property string Name*/,
       u.surname as "Surname" /*Property string Surname*/,
       u.phone as "PhoneNumber" /*Property string PhoneNumber*/,
       u.male as "Male" /*Property bool Male*/,
       u.time_zone as "TimeZone" /*Property TimeSpan TimeZone*/,
       u.is_master as "IsMaster" /*Property bool IsMaster*/
from beauty.users u
where u.id = :UserId::uuid;
/*Return object @result*/
