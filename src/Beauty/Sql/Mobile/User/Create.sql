-- Registration: the user with that phone (one a master added keeps its id) gets the name; the device is bound to them
with client as (
    insert into beauty.users (phone, name, surname, male, time_zone)
    values (nullif(:PhoneNumber::text, ''), :Name::text, :Surname::text, coalesce(:Male::boolean, false), :TimeZone::interval)
    on conflict (phone) do update
    set name = excluded.name, surname = excluded.surname, male = excluded.male, time_zone = excluded.time_zone
    returning id),
device as (
    insert into beauty.devices (code, user_id)
    select :DeviceId::text, client.id from client
    on conflict (code) do update set user_id = excluded.user_id, updated_at = localtimestamp
    returning code, user_id)
select user_id as "UserId" /*Property Guid UserId*/,
       code as "DeviceId" /*Property string DeviceId*/
from device;
/*Return object @result*/
