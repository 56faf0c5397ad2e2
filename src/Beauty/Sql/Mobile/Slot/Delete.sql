delete from beauty.slots s
where s.id = :SlotId::uuid
  and s.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
returning s.id as "Id" /*Property Guid Id*/;
/*Return object @result*/
