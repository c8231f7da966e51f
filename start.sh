#!/usr/bin/env bash
# Serves the site at http://127.0.0.1:<port>/: nginx in front of fastcgi-mono-server4.
# Usage: ./start.sh [web root] [port] [fastcgi port]   (defaults: src 8080 9000)
# Makes the database named by GxmlDataPath from App_Data/schema.sql when it is missing.
set -eu
root=$(cd "${1:-$(dirname "$0")/src}" && pwd)
port=${2:-8080}
fport=${3:-9000}
db=$root/$(sed -n 's|.*key="GxmlDataPath" value="/*\([^"]*\)".*|\1|p' "$root/web.config")
[ -f "$db" ] || sqlite3 "$db" < "$root/App_Data/schema.sql"
run=$(mktemp -d)
cat > "$run/nginx.conf" <<EOF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  client_max_body_size 10m;
  server {
    listen 127.0.0.1:$port;
    location ~* ^/(App_Data|bin)/ { return 404; }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME $root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_param SERVER_NAME \$host;
      fastcgi_pass 127.0.0.1:$fport;
    }
  }
}
EOF
serve() { fastcgi-mono-server4 /applications=/:"$root"/ /socket=tcp:127.0.0.1:"$fport" & mono=$!; }
serve
nginx -e "$run/error.log" -c "$run/nginx.conf" &
web=$!
trap 'kill $mono $web 2>/dev/null; rm -rf "$run"' EXIT INT TERM
echo "serving $root at http://127.0.0.1:$port/"
# As IIS does, restart the application when web.config is saved: Mono keeps the old settings
# when a page saves it through the configuration API.
seen=$(stat -c %y "$root/web.config")
while kill -0 $web 2>/dev/null; do
  sleep 1
  now=$(stat -c %y "$root/web.config")
  if [ "$now" != "$seen" ]; then seen=$now; kill $mono; wait $mono || true; serve; fi
done
