-- One booking for the current user (DeviceId), in one statement:
-- MasterId empty: the current user is the master; UserId empty: a new client (Phone, Male) becomes a contact (Alias).
-- MasterId given: the current user is the client and becomes the master's contact.
-- SlotId empty: a new slot of the master from DateStart and Duration. The cart gets the services of ServiceIds.
with me as (
    select d.user_id as id from beauty.devices d where d.code = :DeviceId::text),
arg as (
    select nullif(:MasterId::uuid, '00000000-0000-0000-0000-000000000000') as master_id,
           nullif(:UserId::uuid, '00000000-0000-0000-0000-000000000000') as user_id,
           nullif(:SlotId::uuid, '00000000-0000-0000-0000-000000000000') as slot_id),
new_user as (
    insert into beauty.users (phone, male)
    select nullif(:Phone::text, ''), coalesce(:Male::boolean, false)
    from arg where arg.master_id is null and arg.user_id is null
    on conflict (phone) do update set phone = excluded.phone
    returning id),
party as (
    select coalesce(arg.master_id, me.id) as master_id,
           case when arg.master_id is null then coalesce(arg.user_id, (select id from new_user)) else me.id end as client_id
    from arg, me),
contact as (
    insert into beauty.contacts (master_id, user_id, alias)
    select party.master_id, party.client_id, nullif(:Alias::text, '') from party
    on conflict (master_id, user_id) do nothing),
new_slot as (
    insert into beauty.slots (master_id, date_start, date_end)
    select party.master_id, :DateStart::timestamp, :DateStart::timestamp + :Duration::interval
    from party, arg where arg.slot_id is null
    returning id, date_start, date_end),
slot as (
    select s.id, s.date_start, s.date_end from beauty.slots s, arg where s.id = arg.slot_id
    union all
    select id, date_start, date_end from new_slot),
picked as (
    select s.id, s.name, s.price, s.duration from beauty.services s where s.id = any(:ServiceIds::uuid[])),
cart as (
    insert into beauty.booking_carts (master_id, client_id, slot_id, date_start, duration, price)
    select party.master_id, party.client_id, slot.id,
           coalesce(:DateStart::timestamp, slot.date_start),
           coalesce(:Duration::interval, (select sum(duration) from picked), slot.date_end - slot.date_start),
           coalesce((select sum(price) from picked), 0)
    from party, slot
    returning id),
added as (
    insert into beauty.booking_services (booking_cart_id, service_id, name, price, duration)
    select cart.id, picked.id, picked.name, picked.price, picked.duration from cart, picked)
select cart.id as "BookingCartId" /*Property Guid BookingCartId*/
from cart;
/*Return object @result*/
