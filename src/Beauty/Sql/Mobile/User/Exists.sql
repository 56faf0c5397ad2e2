select u.id is not null as "Exists" /*Property bool Exists*/,
       u.id as "UserId" /*Property Guid UserId*/
from (select 1) one
left join beauty.users u on u.phone = :PhoneNumber::text;
/*Return object @result*/
