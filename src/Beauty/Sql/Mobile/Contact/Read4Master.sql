-- One contact (the user UserId) of the current master
select u.id as "UserId" /*Property Guid UserId*/,
       coalesce(ct.alias, concat_ws(' ', u.name, u.surname)) as "Alias" /*Property string Alias*/,
       ct.black_list as "BlackList" /*Property bool BlackList*/,
       ct.comment as "Comment" /*Property string Comment*/,
       u.phone as "Phone" /*Property string Phone*/,
       u.name as "Name" /*Property string Name*/,
       u.surname as "Surname" /*Property string Surname*/,
       u.male as "Male" /*Property bool Male*/,
       exists (select 1 from beauty.devices x where x.user_id = u.id) as "HasApp" /*Property bool HasApp*/
from beauty.contacts ct
join beauty.users u on u.id = ct.user_id
where ct.user_id = :UserId::uuid
  and ct.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text);
/*Return object @result*/
