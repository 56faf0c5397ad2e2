-- The current master's contacts to invite: with a phone and without the app
select u.id as "UserId" /*Property Guid UserId*/,
       u.phone as "Phone" /*Property string Phone*/,
       u.name as "Name" /*Property string Name*/,
       u.surname as "Surname" /*Property string Surname*/,
       u.male as "Male" /*Property bool Male*/,
       u.time_zone as "TimeZone" /*Property TimeSpan TimeZone*/,
       ct.alias as "Alias" /*Property string Alias*/,
       ct.black_list as "BlackList" /*Property bool BlackList*/
from beauty.contacts ct
join beauty.users u on u.id = ct.user_id
where ct.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
  and u.phone is not null
  and not exists (select 1 from beauty.devices x where x.user_id = u.id)
order by coalesce(ct.alias, u.name);
/*Return object[] @result*/
