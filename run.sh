#!/bin/sh
# Builds the site and serves src/ on 127.0.0.1:${PORT:-8080} in the foreground, making the database if missing.
set -e
cd "$(dirname "$0")"
dotnet build -nologo -v q
site=$PWD/src
port=${PORT:-8080}
run=/tmp/yunfan-site-$port
[ -f src/App_Data/wa.db ] || sqlite3 src/App_Data/wa.db < src/App_Data/schema.sql
mkdir -p src/App_Data/mail $run
ln -sfn ../stubs/Account src/Account
cat > $run/nginx.conf <<CONF
daemon off;
user root;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      include /etc/nginx/fastcgi.conf;
      fastcgi_pass unix:$run/fastcgi.sock;
    }
  }
}
CONF
fastcgi-mono-server4 --applications=/:$site --socket=unix:$run/fastcgi.sock &
trap "kill $!" EXIT
nginx -p $run -e stderr -c $run/nginx.conf
