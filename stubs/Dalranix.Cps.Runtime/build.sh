#!/usr/bin/env bash
# Builds the native runtime stand-in with gcc, when its source is newer than the library.
# The file name is the one .NET's DllImport probing tries first on Linux for "Dalranix.Cps.Runtime.dll".
set -euo pipefail
cd "$(dirname "$0")"
out=bin/Dalranix.Cps.Runtime.dll.so
[ "$out" -nt Runtime.c ] && exit 0
mkdir -p bin
tmp=$(mktemp bin/.build.XXXXXX)
gcc -shared -fPIC -O2 -Wall -o "$tmp" Runtime.c
chmod 755 "$tmp"
mv -f "$tmp" "$out"
