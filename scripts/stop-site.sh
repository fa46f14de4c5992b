#!/usr/bin/env bash
# Stops the nginx and fastcgi-mono-server4 that scripts/start-site.sh started, by their PIDs.
cd "$(dirname "$0")/../.run" || exit 0
for pidfile in nginx.pid fastcgi.pid; do
  [ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null
  rm -f "$pidfile"
done
