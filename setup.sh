#!/usr/bin/env bash
# Installs what the program and its tests need on Debian (as root), starts CUPS with its PDF
# printer (the printer stand-in, jobs land in ~/PDF) and builds stubs/libttyfix.so, the tty
# library that lets Mono open the meter stand-in's port.
set -e
cd "$(dirname "$0")"
packages="mono-devel xvfb xauth socat cups printer-driver-cups-pdf gcc python3 poppler-utils"
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
# cupsd gets a standard input: where it has none (as in CI), its socket takes fd 0 and is closed.
pgrep -x cupsd >/dev/null || cupsd </dev/null
for i in $(seq 30); do lpstat -r | grep -q "is running" && break; sleep 1; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd -E
lpadmin -d PDF
gcc -shared -fPIC -o stubs/libttyfix.so stubs/ttyfix.c -ldl
