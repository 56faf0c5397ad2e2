-- The master moves (DateStart, to another slot: SlotId) or cancels (Active = false) a booking
update beauty.booking_carts bc
set slot_id = coalesce(:SlotId::uuid, bc.slot_id),
    date_start = coalesce(:DateStart::timestamp, bc.date_start),
    active = coalesce(:Active::boolean, bc.active)
where bc.id = :BookingCartId::uuid
  and bc.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
returning bc.id as "Id" /*Property Guid Id*/;
/*Return object @result*/
