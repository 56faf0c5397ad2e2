select u.is_master as "IsMaster" /*Property bool IsMaster*/
from beauty.devices d
join beauty.users u on u.id = d.user_id
where d.code = :DeviceId::text;
/*Return object @result*/
