-- The owner of a service changes it, and whether they offer it (Active)
with me as (
    select d.user_id as id from beauty.devices d where d.code = :DeviceId::text),
service as (
    update beauty.services s
    set name = coalesce(:Name::text, s.name),
        description = :Description::text,
        information = :Information::text,
        price = coalesce(:Price::real, s.price),
        duration = coalesce(:Duration::interval, s.duration)
    from beauty.service_groups g, beauty.categories c, me
    where s.id = :ServiceId::uuid and g.id = s.group_id and c.id = g.category_id and c.master_id = me.id
    returning s.id),
link as (
    insert into beauty.master_services (master_id, service_id, active)
    select me.id, service.id, coalesce(:Active::boolean, true)
    from me, service
    on conflict (master_id, service_id) do update set active = excluded.active
    returning id, service_id)
select service_id as "Id" /*Property Guid Id*/,
       service_id as "ServiceId" /*Property Guid ServiceId*/,
       id as "LinkId" /*Property Guid LinkId*/
from link;
/*Return object @result*/
