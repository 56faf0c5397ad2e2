-- Registers a device code (the app's X-Device-Id), not yet bound to a user
insert into beauty.devices (code)
values (:DeviceId::text)
on conflict (code) do update set updated_at = localtimestamp
returning id as "Id" /*Property Guid Id*/;
/*Return object @result*/
