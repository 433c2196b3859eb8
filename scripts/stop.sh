#!/usr/bin/env bash
# Stops what scripts/start.sh started in the run folder RUN (default run/portal).
top=$(cd "$(dirname "$0")/.." && pwd)
RUN=${RUN:-$top/run/portal}
for p in nginx fastcgi push meeting db s3; do
  [ -f "$RUN/$p.pid" ] || continue
  pid=$(cat "$RUN/$p.pid")
  kill "$pid" 2>/dev/null && for i in $(seq 30); do kill -0 "$pid" 2>/dev/null || break; sleep 1; done
  rm -f "$RUN/$p.pid"
done
