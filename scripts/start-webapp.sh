#!/usr/bin/env bash
# Starts the SELLEZO admin web app (SYRATO.SELLEZO.ServerApp + the views of ASP) under Mono: mono-fastcgi-server4 runs the ASP.NET app,
# nginx serves it on http://127.0.0.1:${WEBAPP_PORT:-31380}/ (static files directly, the rest over FastCGI).
# Build first (dotnet build SELLEZO.sln, or the web app's csproj: it lays out SYRATO.SELLEZO.ServerApp/bin/wwwroot).
# Start it after the ServerService (scripts/start-server.sh), in the same loopback-only network namespace, e.g.
#   unshare -n bash -c 'ip link set lo up; scripts/start-server.sh & sleep 60; scripts/start-webapp.sh'
# State (nginx config, logs, Mono's key store for the login cookie, the compiled views) lives in $WEBAPP_STATE (default /tmp/sellezo-webapp).
# Runs in the foreground until interrupted; both processes end with it.
set -eo pipefail
cd "$(dirname "$0")/.."
WEBROOT=$(pwd)/SYRATO.SELLEZO.ServerApp/bin/wwwroot
[ -f "$WEBROOT/bin/SYRATO.SELLEZO.ServerApp.dll" ] || { echo "web app not built (dotnet build SYRATO.SELLEZO.ServerApp/SYRATO.SELLEZO.ServerApp.csproj)"; exit 1; }
PORT=${WEBAPP_PORT:-31380}
FASTCGI_PORT=${WEBAPP_FASTCGI_PORT:-31381}
STATE=${WEBAPP_STATE:-/tmp/sellezo-webapp}
mkdir -p "$STATE/nginx" "$STATE/home" "$STATE/tmp"
export MONO_IOMAP=all
# Mono compiles the views below $TMPDIR/<user>-temp-aspnet-0: each instance its own, so another one's restart removes none.
export TMPDIR=$STATE/tmp
# Mono keeps the data protection key of the login cookie below $HOME.
export HOME=$STATE/home

cat > "$STATE/nginx/nginx.conf" <<CONF
worker_processes 1;
pid $STATE/nginx/nginx.pid;
error_log $STATE/nginx/error.log;
events { worker_connections 256; }
http {
  include /etc/nginx/mime.types;
  access_log $STATE/nginx/access.log;
  client_body_temp_path $STATE/nginx/body;
  fastcgi_temp_path $STATE/nginx/fastcgi;
  proxy_temp_path $STATE/nginx/proxy;
  uwsgi_temp_path $STATE/nginx/uwsgi;
  scgi_temp_path $STATE/nginx/scgi;
  client_max_body_size 2g;
  server {
    listen 127.0.0.1:$PORT;
    root $WEBROOT;
    location ~* ^/(Scripts|Content|fonts|flags|Service|ViewModels)/ { try_files \$uri =404; }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
      # SignalR streams (server-sent events) must reach the browser at once.
      fastcgi_buffering off;
      fastcgi_read_timeout 600;
    }
  }
}
CONF

fastcgi-mono-server4 /applications=/:"$WEBROOT" /socket=tcp:127.0.0.1:$FASTCGI_PORT /loglevels=Standard \
  /logfile="$STATE/fastcgi.log" >"$STATE/fastcgi.out" 2>&1 &
FASTCGI_PID=$!
nginx -p "$STATE/nginx" -c "$STATE/nginx/nginx.conf" -g 'daemon off;' &
NGINX_PID=$!
trap 'kill $NGINX_PID $FASTCGI_PID 2>/dev/null' EXIT INT TERM
echo "SELLEZO web app on http://127.0.0.1:$PORT/ (logs: $STATE)"
wait $FASTCGI_PID $NGINX_PID
