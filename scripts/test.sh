#!/usr/bin/env bash
# Installs what is missing, builds the solution and runs every test under Xvfb and Mono, with the
# stand-in for the maker's servers (stubs/) running on 127.0.0.1.
set -euo pipefail
cd "$(dirname "$0")/.."

bash scripts/setup.sh
dotnet build Libraries.slnx

export STUB_ROOT="$PWD/.work/stub-files"
rm -rf "$STUB_ROOT" && mkdir -p "$STUB_ROOT"
source scripts/start-stub.sh "$STUB_ROOT"

# A test that hangs (a message box nobody closes) ends the run instead of waiting for ever.
MONO_IOMAP=all xvfb-run -a dotnet test Libraries.slnx --no-build --blame-hang-timeout 5m --blame-hang-dump-type none
