#!/bin/bash
# Builds the site and serves it on http://127.0.0.1:8080/ through mono-fastcgi-server4 behind nginx,
# with the whois stand-in on 127.0.0.1:43. It runs in the background; starting it again restarts it.
set -e
cd "$(dirname "$0")"
site=$PWD/site run=$PWD/run
mkdir -p $run
kill $(cat $run/*.pid 2>/dev/null) 2>/dev/null || true
rm -f $run/*.pid
dotnet build -nologo -v q site/site.csproj
mcs -out:$run/whois.exe stubs/whois.cs
[ -f $site/App_Data/dns.db ] || sqlite3 $site/App_Data/dns.db < $site/App_Data/dns.sql
cat > $run/nginx.conf <<END
pid $run/nginx.pid;
error_log $run/nginx.log;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:8080;
    root $site;
    charset utf-8;
    location /App_Data/ { return 403; }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:9000;
    }
  }
}
END
setsid mono $run/whois.exe stubs/whois.txt > $run/whois.log 2>&1 < /dev/null & echo $! > $run/whois.pid
setsid fastcgi-mono-server4 /applications=/:$site /socket=tcp:127.0.0.1:9000 > $run/fastcgi.log 2>&1 < /dev/null & echo $! > $run/fastcgi.pid
nginx -c $run/nginx.conf > $run/nginx.log 2>&1 < /dev/null
for i in $(seq 120); do curl -sf -o /dev/null http://127.0.0.1:8080/dnsmanagement.aspx && exit 0; sleep 1; done
echo "the site did not answer; see $run" >&2; exit 1
