#!/usr/bin/env bash
# Builds the control and serves the example in its real host, Mono's ASP.NET under
# fastcgi-mono-server4 behind nginx, on 127.0.0.1:$PORT in the foreground until stopped.
# EXTRA_APPS adds more applications in fastcgi-mono-server4's form, /vpath:/folder,...
set -eu
top=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8080}
fcgi_port=${FCGI_PORT:-9000}
apps="/:$top/example${EXTRA_APPS:+,$EXTRA_APPS}"

dotnet build "$top/src" -c Release --nologo -v q
IFS=, read -ra list <<<"$apps"
for app in "${list[@]}"; do
    mkdir -p "${app#*:}/bin"
    cp "$top/src/bin/Release/net48/Pagination.dll" "${app#*:}/bin/"
done

run=$(mktemp -d)
sed -e "s|@RUN@|$run|g" -e "s|@PORT@|$port|g" -e "s|@FCGI_PORT@|$fcgi_port|g" \
    -e "s|@ROOT@|$top/example|g" "$top/nginx.conf" > "$run/nginx.conf"

fastcgi-mono-server4 --applications="$apps" --socket=tcp:127.0.0.1:"$fcgi_port" &
fcgi=$!
nginx -c "$run/nginx.conf" &
web=$!
trap 'kill $fcgi $web 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
echo "Serving http://127.0.0.1:$port/"
wait -n
