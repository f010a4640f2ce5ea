#!/usr/bin/env bash
# Builds an ASP.NET site and serves it on http://127.0.0.1:PORT/ with fastcgi-mono-server4
# behind nginx. The nginx configuration, logs and temp folders go into a fresh temp folder.
#
#   ./run-site.sh SITE PORT      e.g. ./run-site.sh examples/Site 8081
#
# SITE is the site root: it holds Web.config, the pages and the project whose output goes to
# SITE/bin. The FastCGI server listens on 127.0.0.1:FCGI_PORT (default PORT + 10000).
# Needs mono-complete, mono-fastcgi-server4 and nginx-light (Debian packages).
set -euo pipefail

if [ $# -ne 2 ]; then
    echo "usage: $0 SITE PORT" >&2
    exit 2
fi

SITE=$(cd "$1" && pwd)
PORT=$2
FCGI_PORT=${FCGI_PORT:-$((PORT + 10000))}

for tool in dotnet fastcgi-mono-server4 nginx; do
    if ! command -v "$tool" >/dev/null 2>&1 && [ ! -x "/usr/sbin/$tool" ]; then
        echo "$tool is missing (apt-get install mono-complete mono-fastcgi-server4 nginx-light)" >&2
        exit 1
    fi
done
NGINX=$(command -v nginx || echo /usr/sbin/nginx)

PROJECT=$(find "$SITE" -maxdepth 1 -name '*.csproj' | head -n 1)
if [ -n "$PROJECT" ]; then
    dotnet build "$PROJECT" -nologo -v quiet
fi

# A site with an empty Fonts folder gets one free font from Debian's fonts-dejavu-core.
if [ -d "$SITE/Fonts" ] && ! ls "$SITE/Fonts" | grep -qiE '\.(ttf|otf)$'; then
    cp /usr/share/fonts/truetype/dejavu/DejaVuSans.ttf "$SITE/Fonts/" 2>/dev/null || true
fi

TMP=$(mktemp -d "${TMPDIR:-/tmp}/run-site.XXXXXX")
# nginx's worker (nobody, when started as root) writes request bodies under it.
chmod 755 "$TMP"
mkdir -p "$TMP/body" "$TMP/fastcgi" "$TMP/proxy" "$TMP/uwsgi" "$TMP/scgi"
cat > "$TMP/nginx.conf" <<EOF
daemon off;
worker_processes 1;
pid $TMP/nginx.pid;
error_log $TMP/error.log;
events { worker_connections 64; }
http {
    access_log $TMP/access.log;
    client_body_temp_path $TMP/body;
    fastcgi_temp_path $TMP/fastcgi;
    proxy_temp_path $TMP/proxy;
    uwsgi_temp_path $TMP/uwsgi;
    scgi_temp_path $TMP/scgi;
    client_max_body_size 100m;
    server {
        listen 127.0.0.1:$PORT;
        root $SITE;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
EOF

fastcgi-mono-server4 --applications=/:"$SITE" --socket=tcp:127.0.0.1:"$FCGI_PORT" \
    --logfile="$TMP/fastcgi.log" --loglevels=Standard &
FCGI_PID=$!
"$NGINX" -c "$TMP/nginx.conf" -p "$TMP" &
NGINX_PID=$!
trap 'kill "$NGINX_PID" "$FCGI_PID" 2>/dev/null || true' EXIT INT TERM

echo "serving $SITE on http://127.0.0.1:$PORT/ (logs in $TMP)"
wait -n "$FCGI_PID" "$NGINX_PID"
