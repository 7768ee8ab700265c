#!/usr/bin/env bash
# Builds the site and serves it on 127.0.0.1:$PORT (default 8080): fastcgi-mono-server4 behind nginx.
# Stopping this script stops both servers.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8080}
dotnet build "$here/src/Web.csproj" -nologo -v quiet

run=$(mktemp -d)
sed -e "s|@USER@|$(id -un)|" -e "s|@RUN@|$run|g" -e "s|@PORT@|$port|" -e "s|@ROOT@|$here/src|" \
    "$here/nginx.conf" > "$run/nginx.conf"
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM

fastcgi-mono-server4 --applications=/:"$here/src" --socket=unix:"$run/fastcgi.sock" &
nginx -e stderr -p "$run" -c "$run/nginx.conf" &
echo "Serving http://127.0.0.1:$port/"
wait -n
