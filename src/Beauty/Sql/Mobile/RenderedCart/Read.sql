select rc.id as "RenderedCartId" /*Property Guid RenderedCartId*/,
       rc.booking_cart_id as "BookingCartId" /*Property Guid BookingCartId*/,
       rc.client_id as "ClientId" /*Property Guid ClientId*/,
       coalesce(ct.alias, concat_ws(' ', u.name, u.surname)) as "ClientName" /*Property string ClientName*/,
       rc.date_start as "DateStart" /*Property DateTime DateStart*/,
       rc.duration as "Duration" /*Property TimeSpan Duration*/,
       rc.price as "Price" /*Property float Price*/,
       rc.comment as "Comment" /*Property string Comment*/
from beauty.rendered_carts rc
join beauty.users u on u.id = rc.client_id
left join beauty.contacts ct on ct.master_id = rc.master_id and ct.user_id = rc.client_id
where rc.id = :RenderedCartId::uuid
  and rc.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text);
/*Return object @result*/
