#!/usr/bin/env bash
# The start on Windows, with Wine standing in for Windows and tobii_stream_engine.c for the
# Tobii Stream Engine runtime and its trackers: publishes the tool for win-x64, builds the
# stand-in beside the exe and runs the exe under wine in the current directory.
# Once: apt-get install -y wine gcc-mingw-w64-x86-64
# Usage: bash stubs/run-on-wine.sh [arguments]
set -e

root="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
out="$root/bin/win-x64"

dotnet publish "$root/src/EyeTrackerInfo" -c Release -r win-x64 --self-contained -o "$out" -v quiet -nologo >&2
mkdir -p "$out/NativeLibs/x64"
x86_64-w64-mingw32-gcc -shared -o "$out/NativeLibs/x64/tobii_stream_engine.dll" "$root/stubs/tobii_stream_engine.c"

WINEDEBUG=-all exec wine "$out/EyeTrackerInfo.exe" "$@"
