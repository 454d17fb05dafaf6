#!/usr/bin/env bash
# Builds and starts the program in its folder with the meter stand-in on COM1, on the user's
# display or, where there is none, under xvfb-run. Options go to the meter stand-in, e.g.
# --firmware 1.01 --password secret (stubs/meter.py --help lists them).
set -e
cd "$(dirname "$0")"
dotnet build src -v q -nologo
folder=src/bin/Debug/net48
stubs/start-meter.sh "$folder" "$@" &
meter=$!
trap 'kill $meter' EXIT
for i in $(seq 50); do [ -e "$folder/COM1" ] && break; sleep 0.1; done
cd "$folder"
export MONO_IOMAP=all LD_PRELOAD="$PWD/../../../../stubs/libttyfix.so"
if [ -n "$DISPLAY" ]; then mono ZALRELIO.exe; else xvfb-run -a mono ZALRELIO.exe; fi
