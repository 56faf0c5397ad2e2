select s.id as "Id" /*Property Guid Id*/,
       s.date_start as "DateStart" /*Property DateTime DateStart*/,
       s.date_end as "DateEnd" /*Property DateTime DateEnd*/,
       s.active as "Active" /*Property bool Active*/
from beauty.slots s
where s.id = :SlotId::uuid
  and s.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text);
/*Return object @result*/
