#!/usr/bin/env bash
# Starts the stand-in iTunes player (built with the solution) through an executable named iTunes,
# so that other processes see it under that name. Usage: bash stubs/iTunes/run.sh [LIBRARY-FILE]
# The port is ITUNES_STANDIN_PORT (default 28290), on 127.0.0.1 only.
here=$(cd "$(dirname "$0")" && pwd)
bin="$here/Player/bin/Debug/net48"
[ -x "$bin/iTunes" ] || cp /usr/bin/mono-sgen "$bin/iTunes"
exec "$bin/iTunes" "$bin/iTunes.exe" "${1:-$here/sample/library.txt}"
