-- Stand-in for the ERP database (eshop): the sync queue that Process reads and its process log.
create table um_execute (
  sequence     uuid primary key,
  serviceobject varchar(50) not null,
  site         varchar(50) not null,
  object       varchar(50) not null,
  method       varchar(100) not null,
  para         text not null default '',
  processcount int,
  status       varchar(1),
  createtime   timestamp not null default now(),
  executetime  timestamp
);
create table um_executelog (
  id       serial primary key,
  sequence uuid not null,
  message  text,
  status   varchar(100),
  logtime  timestamp not null default now()
);
