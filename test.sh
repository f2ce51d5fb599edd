#!/bin/sh
# Builds everything and runs the tests, under Xvfb where there is no display.
set -e
. "$(dirname "$0")/stubs/env.sh"
dotnet build -v q "$root/stubs/Server"
if [ -z "$DISPLAY" ]; then
  exec xvfb-run -a -s "-screen 0 1280x1024x24" dotnet test "$root/tests/Security.Tests" "$@"
fi
exec dotnet test "$root/tests/Security.Tests" "$@"
