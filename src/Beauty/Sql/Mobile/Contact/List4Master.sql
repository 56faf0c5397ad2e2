-- The current master's contacts
select u.id as "UserId" /*Property Guid UserId*/,
       u.phone as "Phone" /*Property string Phone*/,
       u.name as "Name" /*Property string Name*/,
       u.surname as "Surname" /*Property string Surname*/,
       u.male as "Male" /*Property bool Male*/,
       u.time_zone as "TimeZone" /*Property TimeSpan TimeZone*/,
       coalesce(ct.alias, concat_ws(' ', u.name, u.surname)) as "Alias" /*Property string Alias*/,
       ct.black_list as "BlackList" /*Property bool BlackList*/
from beauty.contacts ct
join beauty.users u on u.id = ct.user_id
where ct.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
order by coalesce(ct.alias, u.name);
/*Return object[] @result*/
