#!/usr/bin/env bash
# Builds the site and serves a fresh copy of it on http://127.0.0.1:$PORT/ (default 8080) with nginx and
# fastcgi-mono-server4, with the settings file from stubs/ laid in. SITE names the copy's folder (default: a new
# temporary one). Runs until stopped.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-8080}
FCGI_PORT=$((PORT + 1000))
SITE=${SITE:-$(mktemp -d)}
dotnet build "$here/src/Ixlevia.Pagination.csproj" -nologo -v q
RUN=$(mktemp -d)
mkdir -p "$SITE/bin"
cp "$here"/src/*.aspx "$here"/src/Global.asax "$here"/src/Web.config "$SITE/"
cp "$here"/src/bin/*.dll "$SITE/bin/"
cp "$here/stubs/s6882" "$SITE/"
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $RUN/body;
  fastcgi_temp_path $RUN/fastcgi;
  server {
    listen 127.0.0.1:$PORT;
    root $SITE;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT > "$RUN/fastcgi.log" 2>&1 &
trap 'kill $! 2>/dev/null' EXIT
echo "Serving $SITE on http://127.0.0.1:$PORT/"
nginx -c "$RUN/nginx.conf"
