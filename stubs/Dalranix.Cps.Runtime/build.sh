#!/usr/bin/env bash
# Builds the native runtime stand-in from Runtime.c, each library when the source is newer than it:
# - bin/Dalranix.Cps.Runtime.dll.so, for Linux, with gcc: the file name .NET's DllImport probing
#   tries first on Linux for "Dalranix.Cps.Runtime.dll";
# - bin/Dalranix.Cps.Runtime.dll, for Windows x64, with MinGW-w64's cross compiler: the file the
#   starts check for and DllImport loads on Windows (MinGW exports every non-static function).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
build() { # compiler, output, options
  [ "$2" -nt Runtime.c ] && return 0
  local tmp
  tmp=$(mktemp bin/.build.XXXXXX)
  "$1" -shared -O2 -Wall -o "$tmp" "${@:3}" Runtime.c
  chmod 755 "$tmp"
  mv -f "$tmp" "$2"
}
build gcc bin/Dalranix.Cps.Runtime.dll.so -fPIC
build x86_64-w64-mingw32-gcc bin/Dalranix.Cps.Runtime.dll -static-libgcc
