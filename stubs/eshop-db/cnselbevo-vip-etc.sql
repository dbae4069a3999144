-- Stand-in for the ERP database (cnselbevo): the sales-posting process table that VIPOrder
-- polls (CheckSyproc2): a row for a shop means its posting is still running.
create table syproc (
  prshop varchar(20) not null,
  prproc varchar(100) not null default '',
  prdate timestamp not null default now()
);
