-- Stand-in for the ERP database (eshop): the T-SQL built-ins that the program's given SQL calls
-- (getdate(), len(), newid(), dateadd(), convert(), string concatenation with +), as PostgreSQL
-- functions, and the cache table behind Tiger.Common's SystemFunction.SaveCacheTable.
-- DBClient hands the datepart of dateadd and the type of convert over as quoted text:
-- DATEADD(DAY,-1,x) arrives as dateadd('DAY',-1,x), CONVERT(VARCHAR,x,111) as convert('VARCHAR',x,111).

create or replace function getdate() returns timestamp
language sql volatile as $$ select localtimestamp $$;

-- LEN leaves out trailing blanks.
create or replace function len(s text) returns int
language sql immutable as $$ select length(rtrim(s, ' ')) $$;

create or replace function newid() returns uuid
language sql volatile as $$ select gen_random_uuid() $$;

create or replace function dateadd(part text, n numeric, d timestamp) returns timestamp
language sql immutable as $$
  select d + case lower(part)
    when 'year' then interval '1 year' when 'yy' then interval '1 year' when 'yyyy' then interval '1 year'
    when 'quarter' then interval '3 months' when 'qq' then interval '3 months' when 'q' then interval '3 months'
    when 'month' then interval '1 month' when 'mm' then interval '1 month' when 'm' then interval '1 month'
    when 'week' then interval '7 days' when 'wk' then interval '7 days' when 'ww' then interval '7 days'
    when 'hour' then interval '1 hour' when 'hh' then interval '1 hour'
    when 'minute' then interval '1 minute' when 'mi' then interval '1 minute' when 'n' then interval '1 minute'
    when 'second' then interval '1 second' when 'ss' then interval '1 second' when 's' then interval '1 second'
    when 'millisecond' then interval '1 millisecond' when 'ms' then interval '1 millisecond'
    else interval '1 day' end * n
$$;

-- CONVERT(type[(n)], date, style) to text: style 111 is yyyy/mm/dd; other styles give the plain text
-- of the value.
create or replace function convert(type text, d timestamp, style int) returns text
language sql immutable as $$
  select case when substring(type from '\((\d+)\)') is null then v else left(v, substring(type from '\((\d+)\)')::int) end
  from (select case style when 111 then to_char(d, 'YYYY/MM/DD') else d::text end as v) x
$$;

-- 'a' + 'b' and column + column on strings concatenate, as in T-SQL.
do $$ begin
  if not exists (select 1 from pg_operator where oprname = '+' and oprleft = 'text'::regtype and oprright = 'text'::regtype) then
    create operator + (leftarg = text, rightarg = text, function = textcat);
  end if;
end $$;

-- A string column compared with a number (MOMO's ukunum = 0): T-SQL turns the string into the
-- number; a string that is no whole number equals no number here.
create or replace function tsql_texteqint(s text, n int) returns boolean
language sql immutable strict as $$ select case when s ~ '^\s*[+-]?\d{1,9}\s*$' then trim(s)::int = n else false end $$;
create or replace function tsql_textneint(s text, n int) returns boolean
language sql immutable strict as $$ select not tsql_texteqint(s, n) $$;
do $$ begin
  if not exists (select 1 from pg_operator where oprname = '=' and oprleft = 'text'::regtype and oprright = 'int'::regtype) then
    create operator = (leftarg = text, rightarg = int, function = tsql_texteqint, negator = <>);
    create operator <> (leftarg = text, rightarg = int, function = tsql_textneint, negator = =);
  end if;
end $$;

-- SystemFunction.SaveCacheTable writes a DataTable here under a new cacheid, one row per table row
-- (rowno from 1 in table order) with the row as a json object of column name to text value; the
-- procedure that gets the cacheid reads it back, e.g. data->>'skun'.
create sequence if not exists cachetable_id;
create table cachetable (
  cacheid int not null,
  rowno   int not null,
  data    jsonb not null,
  primary key (cacheid, rowno)
);
