-- Services the master MasterId offers (MasterId empty: the current user)
select s.id as "ServiceId" /*Property Guid ServiceId*/,
       s.name as "Name" /*Property string Name*/,
       s.description as "Description" /*Property string Description*/,
       s.price as "Price" /*Property float Price*/,
       s.duration as "Duration" /*Property TimeSpan Duration*/
from beauty.master_services ms
join beauty.services s on s.id = ms.service_id
where ms.active
  and ms.master_id = coalesce(nullif(:MasterId::uuid, '00000000-0000-0000-0000-000000000000'),
                              (select d.user_id from beauty.devices d where d.code = :DeviceId::text))
order by s.name;
/*Return object[] @result*/
