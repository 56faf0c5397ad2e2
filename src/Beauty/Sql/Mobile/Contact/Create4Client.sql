-- The current user (a client) becomes a contact of the master MasterId
insert into beauty.contacts (master_id, user_id)
select :MasterId::uuid, d.user_id
from beauty.devices d
where d.code = :DeviceId::text
on conflict (master_id, user_id) do update set master_id = excluded.master_id
returning id as "Id" /*Property Guid Id*/;
/*Return object @result*/
