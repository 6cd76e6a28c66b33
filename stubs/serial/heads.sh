#!/bin/bash
# Stand-in for the cutting heads on serial ports. For each port number given, creates in DIR a pty
# pair with socat: the program's end linked as COMn, the device's end as COMn.dev. What the program
# writes to a port is printed as a hex line naming the port ("COM3: 55 06 FF FF BB"); frames to the
# program are written to COMn.dev by whoever drives it. Runs until stopped. Builds the preload
# library ptymodem.so (for LD_PRELOAD) beside this script when it is missing.
# Usage: heads.sh DIR [PORT...]
here=$(cd "$(dirname "$0")" && pwd)
[ -f "$here/ptymodem.so" ] || gcc -shared -fPIC -o "$here/ptymodem.so" "$here/ptymodem.c" -ldl || exit 1
dir=$1
shift
trap 'kill $(jobs -p) 2>/dev/null' EXIT
for n in "$@"; do
    socat -x "pty,link=$dir/COM$n,raw,echo=0" "pty,link=$dir/COM$n.dev,raw,echo=0" 2>&1 |
        while read -r first rest; do
            case $first in
                ">") out=1 ;;
                "<") out=0 ;;
                [0-9a-f][0-9a-f]) [ "$out" = 1 ] && echo "COM$n: ${first^^}${rest:+ ${rest^^}}" ;;
            esac
        done &
done
wait
