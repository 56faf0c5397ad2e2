delete from beauty.service_groups g
using beauty.categories c
where g.id = :GroupId::uuid and c.id = g.category_id
  and c.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
returning g.id as "Id" /*Property Guid Id*/;
/*Return object @result*/
