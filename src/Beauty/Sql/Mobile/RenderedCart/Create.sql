-- What the current master actually did for one of their bookings
insert into beauty.rendered_carts (booking_cart_id, master_id, client_id, date_start, duration, price, comment)
select bc.id, bc.master_id, bc.client_id, bc.date_start, bc.duration, coalesce(:Price::real, bc.price), :Comment::text
from beauty.booking_carts bc
where bc.id = :BookingCartId::uuid
  and bc.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
returning id as "Id" /*Property Guid Id*/;
/*Return object @result*/
