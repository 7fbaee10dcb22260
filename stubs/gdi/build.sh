#!/usr/bin/env bash
# Builds libgdistub.so, the FreeType/fontconfig stand-in for the Windows GDI and Uniscribe
# functions that Rendalio.SwfSource's FontUtility calls (see gdistub.c), into stubs/gdi/bin/.
# Needs gcc, pkg-config, libfreetype-dev, libfontconfig-dev and libgdiplus. Does nothing when
# the library is newer than its sources. The library's csproj runs it before each build.
set -euo pipefail
cd "$(dirname "$0")"

out=bin/libgdistub.so
if [ -f "$out" ] && [ "$out" -nt gdistub.c ] && [ "$out" -nt build.sh ]; then
	exit 0
fi
if ! flags=$(pkg-config --cflags --libs freetype2 fontconfig); then
	echo "build.sh: needs pkg-config, libfreetype-dev and libfontconfig-dev (apt-get install -y gcc pkg-config libfreetype-dev libfontconfig-dev)" >&2
	exit 1
fi
mkdir -p bin
tmp=$(mktemp bin/libgdistub.XXXXXX)
trap 'rm -f "$tmp"' EXIT
gcc -shared -fPIC -O2 -Wall -Wextra -o "$tmp" gdistub.c $flags -l:libgdiplus.so.0 -lpthread -Wl,--no-undefined
chmod 755 "$tmp"
mv -f "$tmp" "$out"
