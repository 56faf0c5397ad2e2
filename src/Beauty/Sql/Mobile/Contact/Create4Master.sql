-- The current master adds a contact: the user with that phone, or a new user (no phone: always new)
with client as (
    insert into beauty.users (phone, male)
    values (nullif(:Phone::text, ''), coalesce(:Male::boolean, false))
    on conflict (phone) do update set phone = excluded.phone
    returning id)
insert into beauty.contacts (master_id, user_id, alias, comment)
select d.user_id, client.id, :Alias::text, nullif(:Comment::text, '')
from beauty.devices d, client
where d.code = :DeviceId::text
on conflict (master_id, user_id) do update set alias = excluded.alias, comment = excluded.comment
returning id as "Id" /*Property Guid Id*/;
/*Return object @result*/
