select :Id::int as id, :Name::text as name, :Tags::text[] as tags;
select n from generate_series(1, :Id::int) n;
