update beauty.contacts ct
set alias = :Alias::text,
    black_list = coalesce(:BlackList::boolean, ct.black_list),
    comment = :Comment::text
where ct.user_id = :UserId::uuid
  and ct.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
returning ct.id as "Id" /*Property Guid Id*/;
/*Return object @result*/
