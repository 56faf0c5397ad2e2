-- Adds the services of ServiceIds to a booking cart of the current user (its master or client; name, price and duration
-- as they are now), and their price and duration to the cart's
with added as (
    insert into beauty.booking_services (booking_cart_id, service_id, name, price, duration)
    select :BookingCartId::uuid, s.id, s.name, s.price, s.duration
    from beauty.services s
    where s.id = any(:ServiceIds::uuid[])
      and exists (select 1 from beauty.booking_carts bc where bc.id = :BookingCartId::uuid
                  and (select d.user_id from beauty.devices d where d.code = :DeviceId::text) in (bc.master_id, bc.client_id))
    returning id, service_id, price, duration),
cart as (
    update beauty.booking_carts bc
    set price = bc.price + (select sum(price) from added),
        duration = bc.duration + (select sum(duration) from added)
    where bc.id = :BookingCartId::uuid and exists (select 1 from added))
select id as "Id" /*Property Guid Id*/,
       service_id as "ServiceId" /*Property Guid ServiceId*/
from added;
/*Return object[] @result*/
