select s.id as "Id" /*Property Guid Id*/,
       s.date_start as "DateStart" /*Property DateTime DateStart*/,
       s.date_end as "DateEnd" /*Property DateTime DateEnd*/,
       s.active as "Active" /*Property bool Active*/
from beauty.slots s
where s.id = :SlotId::uuid;
/*Return object @result*/
