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
run_tests() {
    MONO_IOMAP=all xvfb-run -a -e .work/xvfb.log dotnet test Libraries.slnx --no-build \
        --blame-hang-timeout 5m --blame-hang-dump-type none 2>&1 | tee .work/test.log
    return "${PIPESTATUS[0]}"
}
if ! run_tests; then
    # An X server that did not come up (its display still held by an old one) fails every
    # Windows Forms test with this error: that run is tried once more.
    grep -q "Could not open display" .work/test.log || exit 1
    run_tests
fi
