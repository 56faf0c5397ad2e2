-- Always one row: is the device known, and is it bound to a user
select exists (select 1 from beauty.devices d where d.code = :DeviceId::text) as "Exists" /*Property bool Exists*/,
       exists (select 1 from beauty.devices d where d.code = :DeviceId::text and d.user_id is not null)
           as "UserBind" /*Property bool UserBind*/;
/*Return object @result*/
