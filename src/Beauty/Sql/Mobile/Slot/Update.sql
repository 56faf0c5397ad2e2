update beauty.slots s
set date_start = coalesce(:DateStart::timestamp, s.date_start),
    date_end = coalesce(:DateEnd::timestamp, s.date_end),
    active = coalesce(:Active::boolean, s.active)
where s.id = :SlotId::uuid
  and s.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
returning s.id as "Id" /*Property Guid Id*/;
/*Return object @result*/
