#!/bin/sh
# Builds everything, starts the publisher's server stand-in and opens a packed file in the viewer:
#   ./start.sh samples/sample.sec
set -e
. "$(dirname "$0")/stubs/env.sh"
dotnet build -v q "$root/src"
dotnet build -v q "$root/stubs/Server"
mono "$root/stubs/Server/bin/Debug/net48/Server.exe" &
server=$!
trap 'kill $server' EXIT
sleep 1
status=0
mono "$root/src/bin/Debug/net48/Security.exe" "$@" || status=$?
echo "Security exited with $status"
exit $status
