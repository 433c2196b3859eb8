#!/usr/bin/env bash
# Builds and starts the portal on 127.0.0.1: a private MariaDB (loading db/ when its database is
# missing), fastcgi-mono-server4 and nginx, with the ports of the web root's Web.config
# (PORTAL_PORT, FASTCGI_PORT and the connection strings' Port), s3rver on the port of S3Endpoint and
# the phone push stand-in on the port of PUSH_URL and the meeting service's stand-in on the port of
# ZOOM_API_URL. scripts/stop.sh stops them.
# WEBROOT (default src/portal) and RUN (the run folder, default run/portal) may be given; the Web.config
# of another WEBROOT (a copy, as scripts/test.sh makes) gets RUN/mail as its mail pickup folder.
set -eu
top=$(cd "$(dirname "$0")/.." && pwd)
WEBROOT=${WEBROOT:-$top/src/portal}
RUN=${RUN:-$top/run/portal}
config="$WEBROOT/Web.config"
setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" "$config" | head -1; }
connection() { sed -n "s/.*name=\"fentera\".*[;\"]$1=\([^;\"]*\).*/\1/p" "$config" | head -1; }
PORT=$(setting PORTAL_PORT); FCGI=$(setting FASTCGI_PORT)
PUSH=$(setting PUSH_URL | sed -E 's#.*:([0-9]+)/?.*#\1#'); ZOOM=$(setting ZOOM_API_URL | sed -E 's#.*:([0-9]+)/?.*#\1#'); DBPORT=$(connection Port); DBUSER=$(connection 'User ID'); DBPASS=$(connection Password)

if [ "$WEBROOT" = "$top/src/portal" ]; then
  dotnet build "$top/src/portal/fentera.portal.csproj" -nologo -v q >/dev/null || { echo "build failed"; exit 1; }
else
  sed -i "s#pickupDirectoryLocation=\"[^\"]*\"#pickupDirectoryLocation=\"$RUN/mail\"#" "$config"
fi
mkdir -p "$RUN/tmp" "$RUN/log" "$RUN/mail"

# s3rver, the stand-in for S3, on the port of the setting S3Endpoint, its data in RUN/s3.
[ -d "$top/node_modules/s3rver" ] || (cd "$top" && npm install --no-audit --no-fund > "$RUN/log/npm.log" 2>&1)
mkdir -p "$RUN/s3"
nohup "$top/node_modules/.bin/s3rver" -d "$RUN/s3" --configure-bucket "$(setting videoBucketName)" -a 127.0.0.1 -p "$(setting S3Endpoint | sed -E 's|.*:([0-9]+).*|\1|')" \
  > "$RUN/log/s3rver.log" 2>&1 & echo $! > "$RUN/s3.pid"

# MariaDB, private to this run folder.
if [ ! -d "$RUN/db/mysql" ]; then
  mariadb-install-db --no-defaults --datadir="$RUN/db" --user=root --auth-root-authentication-method=normal \
    --skip-test-db > "$RUN/log/db-install.log" 2>&1
fi
nohup mariadbd --no-defaults --datadir="$RUN/db" --port="$DBPORT" --bind-address=127.0.0.1 --socket="$RUN/db.sock" \
  --pid-file="$RUN/db.pid" --user=root --log-error="$RUN/log/db.err" --skip-log-bin > /dev/null 2>&1 &
sql() { mariadb --no-defaults --socket="$RUN/db.sock" -uroot "$@"; }
for i in $(seq 60); do sql -e "SELECT 1" >/dev/null 2>&1 && break; sleep 1; done
for db in fentera dbsite; do
  if [ -z "$(sql -N -e "SHOW DATABASES LIKE '$db'")" ]; then
    sql -e "CREATE DATABASE $db CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
      CREATE USER IF NOT EXISTS '$DBUSER'@'127.0.0.1' IDENTIFIED BY '$DBPASS';
      CREATE USER IF NOT EXISTS '$DBUSER'@'localhost' IDENTIFIED BY '$DBPASS';
      GRANT ALL ON $db.* TO '$DBUSER'@'127.0.0.1'; GRANT ALL ON $db.* TO '$DBUSER'@'localhost';"
    for f in "$top"/db/$db/*.sql; do [ -f "$f" ] && sql "$db" < "$f"; done
  fi
done

# The phone push stand-in.
nohup node "$top/stubs/push.js" "$PUSH" > "$RUN/log/push.log" 2>&1 & echo $! > "$RUN/push.pid"
# The meeting service's stand-in, its meetings kept in RUN/meetings.json.
nohup node "$top/stubs/meeting.js" "$ZOOM" "$(setting ZOOM_SECRET_KEY)" "$RUN/meetings.json" > "$RUN/log/meeting.log" 2>&1 & echo $! > "$RUN/meeting.pid"

# fastcgi-mono-server4 runs the application; nginx answers the browser.
(cd "$RUN"; MONO_IOMAP=all TMPDIR="$RUN/tmp" nohup fastcgi-mono-server4 /applications=/:"$WEBROOT" \
  /socket=tcp:127.0.0.1:"$FCGI" > "$RUN/log/fastcgi.log" 2>&1 & echo $! > "$RUN/fastcgi.pid")
cat > "$RUN/nginx.conf" <<CONF
daemon off;
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/log/nginx.err;
events {}
http {
  include /etc/nginx/mime.types;
  access_log $RUN/log/access.log;
  client_max_body_size 500m;
  client_body_temp_path $RUN/tmp/body;
  fastcgi_temp_path $RUN/tmp/fastcgi;
  proxy_temp_path $RUN/tmp/proxy;
  uwsgi_temp_path $RUN/tmp/uwsgi;
  scgi_temp_path $RUN/tmp/scgi;
  server {
    listen 127.0.0.1:$PORT;
    root $WEBROOT;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$FCGI;
      fastcgi_read_timeout 300s;
    }
  }
}
CONF
nohup nginx -c "$RUN/nginx.conf" > "$RUN/log/nginx.out" 2>&1 &

for i in $(seq 180); do
  code=$(curl -s -o /dev/null -w "%{http_code}" "http://127.0.0.1:$PORT/acesso/entrar" || true)
  [ "$code" = "200" ] && break
  sleep 1
done
[ "$code" = "200" ] || { echo "the portal did not answer (see $RUN/log)"; exit 1; }
echo "Portal: http://127.0.0.1:$PORT/"
