-- The current user changes their profile
update beauty.users u
set name = coalesce(:Name::text, u.name),
    surname = coalesce(:Surname::text, u.surname),
    male = coalesce(:Male::boolean, u.male),
    time_zone = coalesce(:TimeZone::interval, u.time_zone)
from beauty.devices d
where d.code = :DeviceId::text and u.id = d.user_id
returning u.id as "Id" /*Property Guid Id*/;
/*Return object @result*/
