-- The push token of the user's most recently updated device
select d.fcm_token as "FcmToken" /*Property string FcmToken*/
from beauty.devices d
where d.user_id = :UserId::uuid and d.fcm_token is not null
order by d.updated_at desc
limit 1;
/*Return object @result*/
