#!/usr/bin/env bash
# Builds the portal, starts it with a new database on the test ports below (scripts/start.sh),
# runs the tests, stops what it started, and ends with the line "N passed, N failed". The served copy
# (WEBROOT, given to the tests) logs the phone's requests to RUN/log (LOG_NIVEL TUDO, LOG_ERROR).
set -u
top=$(cd "$(dirname "$0")/.." && pwd)
TEST_PORTAL_PORT=${TEST_PORTAL_PORT:-18080} TEST_FASTCGI_PORT=${TEST_FASTCGI_PORT:-19080} TEST_DB_PORT=${TEST_DB_PORT:-13380}
TEST_S3_PORT=${TEST_S3_PORT:-14569} TEST_PUSH_PORT=${TEST_PUSH_PORT:-19180} TEST_ZOOM_PORT=${TEST_ZOOM_PORT:-19170}
RUN=$top/run/test
WEBROOT=$RUN/www
dotnet build "$top/src/portal/fentera.portal.csproj" -nologo -v q >/dev/null || { echo "build failed"; echo "0 passed, 1 failed"; exit 1; }
RUN=$RUN bash "$top/scripts/stop.sh"
rm -rf "$RUN" && mkdir -p "$WEBROOT"
cp -r "$top"/src/portal/{bin,Views,Content,Scripts,UPLOADFILE,Global.asax,Web.config} "$WEBROOT/"
sed -i -e "s/key=\"PORTAL_PORT\" value=\"[0-9]*\"/key=\"PORTAL_PORT\" value=\"$TEST_PORTAL_PORT\"/" \
  -e "s/key=\"FASTCGI_PORT\" value=\"[0-9]*\"/key=\"FASTCGI_PORT\" value=\"$TEST_FASTCGI_PORT\"/" \
  -e "s/Port=[0-9]*;/Port=$TEST_DB_PORT;/g" -e "s|key=\"S3Endpoint\" value=\"http://127.0.0.1:[0-9]*/\"|key=\"S3Endpoint\" value=\"http://127.0.0.1:$TEST_S3_PORT/\"|" \
  -e "s#key=\"PUSH_URL\" value=\"http://127.0.0.1:[0-9]*/\"#key=\"PUSH_URL\" value=\"http://127.0.0.1:$TEST_PUSH_PORT/\"#" \
  -e "s#key=\"ZOOM_API_URL\" value=\"http://127.0.0.1:[0-9]*/#key=\"ZOOM_API_URL\" value=\"http://127.0.0.1:$TEST_ZOOM_PORT/#" \
  -e "s#key=\"LOG_NIVEL\" value=\"[^\"]*\"#key=\"LOG_NIVEL\" value=\"TUDO\"#" -e "s#key=\"LOG_ERROR\" value=\"[^\"]*\"#key=\"LOG_ERROR\" value=\"$RUN/log\"#" \
  -e "s#key=\"pubnubHistoryFile\" value=\"[^\"]*\"#key=\"pubnubHistoryFile\" value=\"$RUN/chat.json\"#" "$WEBROOT/Web.config"
if WEBROOT=$WEBROOT RUN=$RUN bash "$top/scripts/start.sh"; then
  out=$(PORTAL_URL=http://127.0.0.1:$TEST_PORTAL_PORT/ PUSH_URL=http://127.0.0.1:$TEST_PUSH_PORT/ ZOOM_URL=http://127.0.0.1:$TEST_ZOOM_PORT/ WEBROOT=$WEBROOT dotnet test "$top/tests/fentera.tests.csproj" -nologo 2>&1)
  rc=$?
else
  out="the portal did not start"; rc=1
fi
RUN=$RUN bash "$top/scripts/stop.sh"
echo "$out"
summary=$(echo "$out" | grep -E "Failed: +[0-9]+, Passed: +[0-9]+" | tail -1)
passed=$(echo "$summary" | sed -E 's/.*Passed: +([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: +([0-9]+),.*/\1/')
[ -n "$summary" ] || { passed=0; failed=1; }
echo "${passed} passed, ${failed} failed"
[ -n "$summary" ] && exit $rc || exit 1
