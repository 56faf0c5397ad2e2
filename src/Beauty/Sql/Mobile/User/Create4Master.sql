-- A client a master adds: the user with that phone, or a new one
insert into beauty.users (phone, male)
values (nullif(:PhoneNumber::text, ''), coalesce(:Male::boolean, false))
on conflict (phone) do update set phone = excluded.phone
returning id as "UserId" /*Property Guid UserId*/;
/*Return object @result*/
