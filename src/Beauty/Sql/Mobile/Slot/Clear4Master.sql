-- Deletes the master's unbooked slots of one day (MasterId empty: the current user)
delete from beauty.slots s
where s.master_id = coalesce(nullif(:MasterId::uuid, '00000000-0000-0000-0000-000000000000'),
                             (select d.user_id from beauty.devices d where d.code = :DeviceId::text))
  and s.date_start >= :DateStart::date and s.date_start < :DateStart::date + 1
  and not exists (select 1 from beauty.booking_carts bc where bc.slot_id = s.id and bc.active)
returning s.id as "Id" /*Property Guid Id*/;
/*Return object[] @result*/
