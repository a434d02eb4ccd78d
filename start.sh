#!/usr/bin/env bash
# Builds everything, starts the backend replacement (stubs/ApiServer) on port 8001, runs the
# program against it (under xvfb-run when there is no display) and stops the stub on exit.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build -nologo -v q
mono stubs/ApiServer/bin/Debug/net48/ApiServer.exe 8001 &
stub=$!
trap 'kill $stub' EXIT
cd src/bin/Debug/net48
if [ -n "${DISPLAY:-}" ]; then mono HabitTrack.Desktop.exe; else xvfb-run -a mono HabitTrack.Desktop.exe; fi
