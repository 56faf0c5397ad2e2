-- A group in one of the current master's categories
insert into beauty.service_groups (category_id, name, description)
select c.id, :Name::text, :Description::text
from beauty.categories c
where c.id = :CategoryId::uuid
  and c.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
returning id as "Id" /*Property Guid Id*/;
/*Return object @result*/
