#!/usr/bin/env bash
# Joins the meter stand-in (meter.py) to a serial port: a pseudo-terminal linked as FOLDER/COM1,
# the name the program opens as port 1 when it runs in FOLDER. Runs until stopped.
# Usage: start-meter.sh FOLDER [meter.py options: --model --firmware --address --password --inputs]
here=$(cd "$(dirname "$0")" && pwd)
folder=$(cd "$1" && pwd) && shift
exec socat pty,link="$folder/COM1",raw,echo=0 EXEC:"python3 -u $here/meter.py --log $folder/meter.log${*:+ $*}"
