-- Services of a group; Active: the current master offers it
select s.id as "ServiceId" /*Property Guid ServiceId*/,
       s.name as "Name" /*Property string Name*/,
       s.description as "Description" /*Property string Description*/,
       s.price as "Price" /*Property float Price*/,
       s.duration as "Duration" /*Property TimeSpan Duration*/,
       coalesce(ms.active, false) as "Active" /*Property bool Active*/
from beauty.services s
left join beauty.master_services ms on ms.service_id = s.id
    and ms.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text)
where s.group_id = :GroupId::uuid
order by s.name;
/*Return object[] @result*/
