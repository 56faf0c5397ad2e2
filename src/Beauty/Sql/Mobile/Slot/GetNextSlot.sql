-- The master's next slot on the same day
select n.id as "SlotId" /*Property Guid SlotId*/,
       n.date_start as "DateStart" /*Property DateTime DateStart*/,
       n.date_end as "DateEnd" /*Property DateTime DateEnd*/
from beauty.slots s
join beauty.slots n on n.master_id = s.master_id and n.id <> s.id
    and n.date_start >= s.date_end and n.date_start::date = s.date_start::date
where s.id = :SlotId::uuid
order by n.date_start
limit 1;
/*Return object @result*/
