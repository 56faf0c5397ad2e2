-- Masters offering a service (of the group GroupId, when given)
select u.id as "MasterId" /*Property Guid MasterId*/,
       u.name as "Name" /*Property string Name*/,
       u.surname as "Surname" /*Property string Surname*/,
       u.male as "Male" /*Property bool Male*/
from beauty.users u
where u.is_master
  and exists (select 1 from beauty.master_services ms
              join beauty.services s on s.id = ms.service_id
              where ms.master_id = u.id and ms.active
                and (:GroupId::uuid is null or s.group_id = :GroupId::uuid))
order by u.name, u.surname;
/*Return object[] @result*/
