-- Stores the push token of a known device (an unknown one is left for registration)
update beauty.devices d
set fcm_token = :FcmToken::text, updated_at = localtimestamp
where d.code = :DeviceId::text
returning d.id as "Id" /*Property Guid Id*/;
/*Return object @result*/
