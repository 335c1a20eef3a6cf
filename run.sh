#!/usr/bin/env bash
# Installs what is missing, then runs the tests ("test") or serves the module ("start").
set -euo pipefail
cd "$(dirname "$0")"
need="mono-devel libmono-system-web-mvc3.0-cil"
[ "${1:-}" = start ] && need="$need mono-fastcgi-server4 nginx-light"
dpkg -s $need >/dev/null 2>&1 || { apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q $need; }
[ -f src/Scripts/jquery.min.js ] || { npm ci --silent && cp node_modules/jquery/dist/jquery.min.js src/Scripts/; }
[ "${1:-}" = start ] || exec dotnet test tests
dotnet build stubs/Orchard.Web
host=$PWD/stubs/Orchard.Web port=${PORT:-8080} conf=$(mktemp -d)
cat > "$conf/nginx.conf" <<CONF
daemon off; error_log stderr; pid $conf/nginx.pid; events {}
http { access_log /dev/stdout; client_max_body_size 0; server { listen 127.0.0.1:$port; root $host; location / {
    include /etc/nginx/fastcgi_params; fastcgi_pass 127.0.0.1:$((port + 1)); fastcgi_param PATH_INFO "";
    fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; } } }
CONF
fastcgi-mono-server4 /applications=/:"$host" /socket=tcp:127.0.0.1:$((port + 1)) &
trap 'kill $!' EXIT
nginx -c "$conf/nginx.conf"
