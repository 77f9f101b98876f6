#!/usr/bin/env bash
# Starts the portal stand-in on 127.0.0.1, waits for it, runs the phone stand-in against it, and stops the
# portal when the phone quits. Usage: ./start.sh [--wipe] [commands-file]   (the portal logs to .portal.log)
set -euo pipefail
cd "$(dirname "$0")"
port=${OBTAVIA_PORT:-5080}
dotnet build obtavia.sln -nologo -v q > /dev/null
dotnet stubs/portal/bin/Debug/net10.0/portal.dll --urls "http://127.0.0.1:$port" > .portal.log 2>&1 &
portal=$!
trap 'kill -9 $portal 2> /dev/null' EXIT
until curl -s -o /dev/null "http://127.0.0.1:$port/default/login"; do sleep 0.2; done
OBTAVIA_BASE_URI="http://127.0.0.1:$port/" dotnet stubs/device/bin/Debug/net10.0/device.dll "$@"
