create table dns(id integer primary key autoincrement, bs text not null default '', server text not null default '', bz text not null default '');
insert into dns(bs,server,bz) values('com,net','localhost','国际域名');
insert into dns(bs,server,bz) values('cn','localhost','国内域名');
insert into dns(bs,server,bz) values('org','localhost','组织域名');
insert into dns(bs,server,bz) values('IP查询','localhost','IP地址');
