#!/usr/bin/env bash
# Builds TDA-9 and its stand-ins; "test" also runs the tests, "run" starts the program.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
case "${1:-build}" in
  build) dotnet build TDA9.csproj ;;
  test)  dotnet build TDA9.csproj && xvfb-run -a dotnet test tests/TDA9.Tests ;;
  run)   dotnet build TDA9.csproj
         cd bin/Debug/net48
         if [ -n "${DISPLAY:-}" ]; then exec mono TDA9.exe; fi
         # Its own X display with the window manager of handheld screens: each window fills the
         # screen under a title bar with its close box, as on the device.
         exec xvfb-run -a sh -c 'matchbox-window-manager -use_titlebar yes & exec mono TDA9.exe' ;;
  *) echo "usage: $0 [build|test|run]" >&2; exit 2 ;;
esac
