-- A slot with its active booking: the client and the booked time (SlotDateStart, SlotDateEnd)
select s.id as "Id" /*Property Guid Id*/,
       s.date_start as "DateStart" /*Property DateTime DateStart*/,
       s.date_end as "DateEnd" /*Property DateTime DateEnd*/,
       s.active as "Active" /*Property bool Active*/,
       b.client_id as "UserId" /*Property Guid UserId*/,
       b.first_name as "UserFirstName" /*Property string UserFirstName*/,
       b.surname as "UserLastName" /*Property string UserLastName*/,
       b.id as "BookingCartId" /*Property Guid BookingCartId*/,
       b.date_start as "SlotDateStart" /*Property DateTime SlotDateStart*/,
       b.date_start + b.duration as "SlotDateEnd" /*Property DateTime SlotDateEnd*/
from beauty.slots s
left join lateral (
    select bc.id, bc.client_id, bc.date_start, bc.duration, coalesce(ct.alias, u.name) as first_name, u.surname
    from beauty.booking_carts bc
    join beauty.users u on u.id = bc.client_id
    left join beauty.contacts ct on ct.master_id = bc.master_id and ct.user_id = bc.client_id
    where bc.slot_id = s.id and bc.active
    limit 1) b on true
where s.id = :SlotId::uuid
  and s.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text);
/*Return object @result*/
