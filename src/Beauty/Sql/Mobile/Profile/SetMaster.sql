update beauty.users u
set is_master = :IsMaster::boolean
from beauty.devices d
where d.code = :DeviceId::text and u.id = d.user_id
returning true as "Success" /*Property bool Success*/;
/*Return object @result*/
