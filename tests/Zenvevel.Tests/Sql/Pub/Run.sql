select 'Pub';
