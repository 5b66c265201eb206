#!/usr/bin/env bash
# Serves the example and tests/pages with start.sh, waits until the host answers, runs the tests
# against it and stops the host afterwards.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
export PORT=${PORT:-8081} FCGI_PORT=${FCGI_PORT:-9001} EXTRA_APPS="/tests:$here/pages"
export PAGINATION_URL="http://127.0.0.1:$PORT/"
log=$(mktemp)

"$here/../start.sh" > "$log" 2>&1 &
host=$!
trap 'rm -f "$log"; kill $host 2> /dev/null && wait $host' EXIT

for try in $(seq 300); do
    curl -sf "${PAGINATION_URL}tests/" > /dev/null && curl -sf "$PAGINATION_URL" > /dev/null && break
    if ! kill -0 $host 2> /dev/null || [ "$try" = 300 ]; then
        cat "$log"
        exit 1
    fi
    sleep 1
done

dotnet test "$here" --nologo
