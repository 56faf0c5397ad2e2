-- The cart with the client's name (the master's alias for the contact first), when the current user is its master or client
select bc.id as "BookingCartId" /*Property Guid BookingCartId*/,
       bc.client_id as "ClientId" /*Property Guid ClientId*/,
       coalesce(ct.alias, concat_ws(' ', u.name, u.surname)) as "ClientName" /*Property string ClientName*/,
       bc.date_start as "DateStart" /*Property DateTime DateStart*/,
       bc.duration as "Duration" /*Property TimeSpan Duration*/,
       bc.price as "Price" /*Property float Price*/,
       bc.active as "Active" /*Property bool Active*/
from beauty.booking_carts bc
join beauty.users u on u.id = bc.client_id
left join beauty.contacts ct on ct.master_id = bc.master_id and ct.user_id = bc.client_id
where bc.id = :BookingCartId::uuid
  and (select d.user_id from beauty.devices d where d.code = :DeviceId::text) in (bc.master_id, bc.client_id);
/*Return object @result*/

-- its services
select bs.service_id as "ServiceId" /*Property Guid ServiceId*/,
       bs.name as "Name" /*Property string Name*/,
       bs.price as "Price" /*Property float Price*/,
       bs.duration as "Duration" /*Property TimeSpan Duration*/
from beauty.booking_services bs
where bs.booking_cart_id = :BookingCartId::uuid
order by bs.name;
/*Return object[] @result.Services*/

-- the master's nearest other slot before the cart on that day
select s.id as "SlotId" /*Property Guid SlotId*/,
       s.date_start as "DateStart" /*Property DateTime DateStart*/,
       s.date_end as "DateEnd" /*Property DateTime DateEnd*/
from beauty.booking_carts bc
join beauty.slots s on s.master_id = bc.master_id and s.id is distinct from bc.slot_id
    and s.date_end <= bc.date_start and s.date_start::date = bc.date_start::date
where bc.id = :BookingCartId::uuid
order by s.date_end desc
limit 1;
/*Return object @result.PrevSlot*/

-- and after it
select s.id as "SlotId" /*Property Guid SlotId*/,
       s.date_start as "DateStart" /*Property DateTime DateStart*/,
       s.date_end as "DateEnd" /*Property DateTime DateEnd*/
from beauty.booking_carts bc
join beauty.slots s on s.master_id = bc.master_id and s.id is distinct from bc.slot_id
    and s.date_start >= bc.date_start + bc.duration and s.date_start::date = bc.date_start::date
where bc.id = :BookingCartId::uuid
order by s.date_start
limit 1;
/*Return object @result.NextSlot*/
