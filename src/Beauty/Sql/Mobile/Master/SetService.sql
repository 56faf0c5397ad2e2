-- The current master offers (Active) or stops offering a service
insert into beauty.master_services (master_id, service_id, active)
select d.user_id, :ServiceId::uuid, coalesce(:Active::boolean, true)
from beauty.devices d
where d.code = :DeviceId::text
on conflict (master_id, service_id) do update set active = excluded.active
returning id as "Id" /*Property Guid Id*/;
/*Return object @result*/
