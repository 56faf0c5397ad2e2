delete from beauty.services s
using beauty.service_groups g, beauty.categories c
where s.id = :ServiceId::uuid and g.id = s.group_id and c.id = g.category_id
  and c.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
returning s.id as "Id" /*Property Guid Id*/;
/*Return object @result*/
