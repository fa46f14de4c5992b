#!/usr/bin/env bash
# Builds everything, makes sure PostgreSQL runs with the site's database, and starts the stand-in
# site: fastcgi-mono-server4 behind nginx on 127.0.0.1:$NOP_PORT (default 8080). Needs root.
# scripts/stop-site.sh stops what this started.
set -eu
cd "$(dirname "$0")/.."
port=${NOP_PORT:-8080}
fastcgi_port=${NOP_FASTCGI_PORT:-9090}
run=$PWD/.run
site=$PWD/stubs/Nop.Web
mkdir -p "$run" "$site/App_Data"
dotnet build obrovex.Plugins.slnx -nologo -v q
bash scripts/postgres.sh
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log $run/nginx-access.log;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$fastcgi_port;
        }
    }
}
CONF
nohup fastcgi-mono-server4 --applications=/:"$site" --socket=tcp:127.0.0.1:"$fastcgi_port" > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
nginx -c "$run/nginx.conf"
echo "The site runs at http://127.0.0.1:$port/ (admin: http://127.0.0.1:$port/admin/plugins)"
