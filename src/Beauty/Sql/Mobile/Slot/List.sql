-- The master's slots of one day (MasterId empty: the current user), with the client of an active booking
select s.id as "SlotId" /*Property Guid SlotId*/,
       s.date_start as "DateStart" /*Property DateTime DateStart*/,
       s.date_end as "DateEnd" /*Property DateTime DateEnd*/,
       s.active as "Active" /*Property bool Active*/,
       b.id is not null as "IsBooking" /*Property bool IsBooking*/,
       b.user_name as "UserName" /*Property string UserName*/
from beauty.slots s
left join lateral (
    select bc.id, coalesce(ct.alias, concat_ws(' ', u.name, u.surname)) as user_name
    from beauty.booking_carts bc
    join beauty.users u on u.id = bc.client_id
    left join beauty.contacts ct on ct.master_id = bc.master_id and ct.user_id = bc.client_id
    where bc.slot_id = s.id and bc.active
    limit 1) b on true
where s.master_id = coalesce(nullif(:MasterId::uuid, '00000000-0000-0000-0000-000000000000'),
                             (select d.user_id from beauty.devices d where d.code = :DeviceId::text))
  and s.date_start >= :Date::date and s.date_start < :Date::date + 1
order by s.date_start;
/*Return object[] @result*/
