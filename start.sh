#!/bin/sh
# Starts the program: two simulated units (stubs/DN9340Unit) on 127.0.0.1:10001 in the
# background, then the host (stubs/Host), which detects them and opens their windows.
# The units stop when the host exits. Without a display: xvfb-run -a ./start.sh
cd "$(dirname "$0")" || exit 1
dotnet build stubs/DN9340Unit/DN9340Unit.csproj -v q -nologo >/dev/null &&
dotnet build stubs/Host/Host.csproj -v q -nologo >/dev/null || { echo "build failed" >&2; exit 1; }
mono stubs/DN9340Unit/bin/Debug/net48/DN9340Unit.exe 127.0.0.1 10001 "1:0:Stage Left" "2:5:Stage Right" </dev/null &
UNITS=$!
trap 'kill $UNITS 2>/dev/null' EXIT INT TERM
sleep 1
mono stubs/Host/bin/Debug/net48/Host.exe
