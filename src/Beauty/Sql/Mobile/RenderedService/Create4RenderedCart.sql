-- Adds the services of ServiceIds to a rendered cart of the current master (name, price and duration as they are now)
insert into beauty.rendered_services (rendered_cart_id, service_id, name, price, duration)
select :RenderedCartId::uuid, s.id, s.name, s.price, s.duration
from beauty.services s
where s.id = any(:ServiceIds::uuid[])
  and exists (select 1 from beauty.rendered_carts rc where rc.id = :RenderedCartId::uuid
              and rc.master_id = (select d.user_id from beauty.devices d where d.code = :DeviceId::text))
returning id as "Id" /*Property Guid Id*/,
          service_id as "ServiceId" /*Property Guid ServiceId*/;
/*Return object[] @result*/
