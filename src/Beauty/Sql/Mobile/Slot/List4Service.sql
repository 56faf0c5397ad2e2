-- The master's free active slots of one day, for a client
select s.id as "SlotId" /*Property Guid SlotId*/,
       s.date_start as "DateStart" /*Property DateTime DateStart*/,
       s.date_end as "DateEnd" /*Property DateTime DateEnd*/
from beauty.slots s
where s.master_id = :MasterId::uuid and s.active
  and s.date_start >= :Date::date and s.date_start < :Date::date + 1
  and not exists (select 1 from beauty.booking_carts bc where bc.slot_id = s.id and bc.active)
order by s.date_start;
/*Return object[] @result*/
