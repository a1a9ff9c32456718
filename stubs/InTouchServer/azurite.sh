#!/usr/bin/env bash
# Blob storage for the fleet-server replacement: installs Azurite (npm) into .azurite/ beside this
# script and starts its blob service on 127.0.0.1 in the background, data in a temp folder.
# Usage: stubs/InTouchServer/azurite.sh [port]   (default 10000; prints the Azurite pid)
set -euo pipefail
dir="$(cd "$(dirname "$0")" && pwd)/.azurite"
port="${1:-10000}"
if [ ! -x "$dir/node_modules/.bin/azurite-blob" ]; then
  npm install --prefix "$dir" --no-save --no-audit --no-fund azurite@3.37.0 >&2
fi
data="$(mktemp -d "${TMPDIR:-/tmp}/azurite.XXXXXX")"
nohup "$dir/node_modules/.bin/azurite-blob" --blobHost 127.0.0.1 --blobPort "$port" --location "$data" \
  --loose --skipApiVersionCheck --disableTelemetry >"$data/azurite.log" 2>&1 &
pid=$!
for _ in $(seq 1 60); do
  if curl -s -o /dev/null "http://127.0.0.1:$port/devstoreaccount1?comp=list"; then
    echo "$pid"
    exit 0
  fi
  kill -0 "$pid" 2>/dev/null || break
  sleep 0.5
done
echo "Azurite did not start, see $data/azurite.log" >&2
exit 1
