-- Copies the current master's slots of the day FromDate to the day ToDate
insert into beauty.slots (master_id, date_start, date_end, active)
select s.master_id,
       s.date_start + (:ToDate::date - :FromDate::date) * interval '1 day',
       s.date_end + (:ToDate::date - :FromDate::date) * interval '1 day',
       s.active
from beauty.slots s
where s.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
  and s.date_start >= :FromDate::date and s.date_start < :FromDate::date + 1
returning id as "Id" /*Property Guid Id*/,
          date_start as "DateStart" /*Property DateTime DateStart*/,
          date_end as "DateEnd" /*Property DateTime DateEnd*/;
/*Return object[] @result*/
