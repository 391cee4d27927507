#!/usr/bin/env bash
# Builds and serves the site on http://127.0.0.1:8080/ until Ctrl-C: Debian's MariaDB (data in .run/),
# mono-fastcgi-server4 serving src/ and nginx in front of it, all on loopback.
# `./run.sh test` does the same on a fresh database, runs tests/, stops all and exits with their status.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD RUN=$PWD/.run MODE=${1:-start}
DB_PORT=3316 FCGI_PORT=9016 WEB_PORT=8080
DATA=$RUN/db
[ "$MODE" = test ] && DATA=$RUN/testdb
PIDS=()
stop() {
  [ ${#PIDS[@]} -gt 0 ] && kill "${PIDS[@]}" 2>/dev/null
  wait "${PIDS[@]}" 2>/dev/null || true
}
trap stop EXIT
trap 'exit 130' INT TERM

dotnet build src/BrideTia.Web.csproj -nologo -v q
mkdir -p "$RUN/nginx"
[ "$MODE" = test ] && rm -rf "$DATA"
if [ ! -d "$DATA/mysql" ]; then
  mariadb-install-db --no-defaults --datadir="$DATA" --user="$(id -un)" --auth-root-authentication-method=normal >"$RUN/db-install.log"
fi
mariadbd --no-defaults --datadir="$DATA" --socket="$RUN/db.sock" --pid-file="$RUN/db.pid" --user="$(id -un)" \
  --bind-address=127.0.0.1 --port=$DB_PORT --skip-name-resolve --character-set-server=utf8mb4 >"$RUN/db.log" 2>&1 &
PIDS+=($!)
SQL=(mariadb --no-defaults --socket="$RUN/db.sock" -uroot)
for _ in $(seq 60); do "${SQL[@]}" -e "SELECT 1" >/dev/null 2>&1 && break; sleep 0.5; done
if ! "${SQL[@]}" -e "USE bridetia" 2>/dev/null; then
  "${SQL[@]}" -e "CREATE DATABASE bridetia CHARACTER SET utf8mb4;
    CREATE USER IF NOT EXISTS 'bridetia'@'127.0.0.1' IDENTIFIED BY 'bridetia';
    GRANT ALL ON bridetia.* TO 'bridetia'@'127.0.0.1';"
  "${SQL[@]}" bridetia <db/schema.sql
fi

fastcgi-mono-server4 /applications=/:"$ROOT/src/" /socket=tcp:127.0.0.1:$FCGI_PORT >"$RUN/fastcgi.log" 2>&1 &
PIDS+=($!)
cat >"$RUN/nginx.conf" <<CONF
$([ "$(id -u)" = 0 ] && echo "user root;")
daemon off;
pid $RUN/nginx.pid;
events {}
http {
  access_log off;
  client_max_body_size 20m;
  client_body_temp_path $RUN/nginx/body;
  proxy_temp_path $RUN/nginx/proxy;
  fastcgi_temp_path $RUN/nginx/fastcgi;
  uwsgi_temp_path $RUN/nginx/uwsgi;
  scgi_temp_path $RUN/nginx/scgi;
  server {
    listen 127.0.0.1:$WEB_PORT;
    root $ROOT/src;
    location = / { rewrite ^ /Default.aspx last; }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
    }
  }
}
CONF
nginx -c "$RUN/nginx.conf" -p "$RUN/nginx" -e "$RUN/nginx/error.log" &
PIDS+=($!)
URL=http://127.0.0.1:$WEB_PORT/
for _ in $(seq 120); do curl -sf -o /dev/null "$URL" && break; sleep 1; done

if [ "$MODE" = test ]; then
  SITE_URL=$URL BRIDETIA_DB="Server=127.0.0.1;Port=$DB_PORT;Database=bridetia;User ID=bridetia;Password=bridetia;CharSet=utf8mb4" \
    dotnet test tests --nologo && status=0 || status=$?
  exit $status
fi
echo "BrideTia is served on $URL (Ctrl-C stops it)"
wait
