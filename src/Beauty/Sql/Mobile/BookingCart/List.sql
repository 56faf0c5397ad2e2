-- Active booking carts of the current user, as master or as client; UserId keeps those with that other party.
select bc.id as "BookingCartId" /*Property Guid BookingCartId*/,
       bc.date_start as "DateStart" /*Property DateTime DateStart*/,
       bc.duration as "Duration" /*Property TimeSpan Duration*/,
       bc.price as "Price" /*Property float Price*/,
       (select string_agg(bs.name, ', ' order by bs.name) from beauty.booking_services bs
        where bs.booking_cart_id = bc.id) as "ServiceName" /*Property string ServiceName*/,
       bc.master_id = me.id as "IsMaster" /*Property bool IsMaster*/,
       coalesce(ct.alias, concat_ws(' ', u.name, u.surname)) as "UserName" /*Property string UserName*/
from (select d.user_id as id from beauty.devices d where d.code = :DeviceId::text) me
join beauty.booking_carts bc on me.id in (bc.master_id, bc.client_id) and bc.active
join beauty.users u on u.id = case when bc.master_id = me.id then bc.client_id else bc.master_id end
left join beauty.contacts ct on bc.master_id = me.id and ct.master_id = me.id and ct.user_id = bc.client_id
where :UserId::uuid is null or u.id = :UserId::uuid
order by bc.date_start;
/*Return object[] @result*/
