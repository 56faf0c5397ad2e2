insert into beauty.slots (master_id, date_start, date_end, active)
select d.user_id, :DateStart::timestamp, :DateEnd::timestamp, coalesce(:Active::boolean, true)
from beauty.devices d
where d.code = :DeviceId::text
returning id as "Id" /*Property Guid Id*/;
/*Return object @result*/
