-- Deletes one of the current master's categories with its groups and services
delete from beauty.categories c
where c.id = :CategoryId::uuid
  and c.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
returning c.id as "Id" /*Property Guid Id*/;
/*Return object @result*/
