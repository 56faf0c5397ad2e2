-- The master's previous slot on the same day
select p.id as "SlotId" /*Property Guid SlotId*/,
       p.date_start as "DateStart" /*Property DateTime DateStart*/,
       p.date_end as "DateEnd" /*Property DateTime DateEnd*/
from beauty.slots s
join beauty.slots p on p.master_id = s.master_id and p.id <> s.id
    and p.date_end <= s.date_start and p.date_start::date = s.date_start::date
where s.id = :SlotId::uuid
order by p.date_end desc
limit 1;
/*Return object @result*/
