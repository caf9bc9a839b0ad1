#!/usr/bin/env bash
# Builds and starts the example (Example/) under Xvfb and Mono from its output folder, with the
# stand-in for the maker's servers serving Example/updates and program.ini pointing at it.
# Usage: bash scripts/example.sh [path/to/MaterialLibrary.config]
set -euo pipefail
config=()
if [ "$#" -gt 0 ]; then config=("$(realpath "$1")"); fi
cd "$(dirname "$0")/.."

bash scripts/setup.sh
dotnet build Libraries.slnx --verbosity quiet

source scripts/start-stub.sh "$PWD/Example/updates"
OUT="$PWD/Example/bin/Debug/net48"
printf '[Internet]\nproxyname=http://127.0.0.1:%s\n' "$STUB_PORT" > "$OUT/program.ini"

cd "$OUT"
MONO_IOMAP=all xvfb-run -a mono Example.exe "${config[@]}"
