-- A category of the current user (the master)
insert into beauty.categories (master_id, name, description)
select d.user_id, :Name::text, :Description::text
from beauty.devices d
where d.code = :DeviceId::text
returning id as "Id" /*Property Guid Id*/;
/*Return object @result*/
