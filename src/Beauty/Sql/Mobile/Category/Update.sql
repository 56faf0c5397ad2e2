update beauty.categories c
set name = coalesce(:Name::text, c.name),
    description = :Description::text
where c.id = :CategoryId::uuid
  and c.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
returning c.id as "Id" /*Property Guid Id*/;
/*Return object @result*/
