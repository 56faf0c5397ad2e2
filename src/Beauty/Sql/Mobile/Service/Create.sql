-- A service in a group, offered by the current master (the link is LinkId)
with service as (
    insert into beauty.services (group_id, name, description, information, price, duration)
    values (:GroupId::uuid, :Name::text, :Description::text, :Information::text, :Price::real, :Duration::interval)
    returning id),
link as (
    insert into beauty.master_services (master_id, service_id, active)
    select d.user_id, service.id, coalesce(:Active::boolean, true)
    from beauty.devices d, service
    where d.code = :DeviceId::text
    returning id, service_id)
select service_id as "ServiceId" /*Property Guid ServiceId*/,
       id as "LinkId" /*Property Guid LinkId*/
from link;
/*Return object @result*/
