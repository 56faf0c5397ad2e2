select 'APub';
