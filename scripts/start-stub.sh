# Sourced: starts the stand-in for the maker's servers on a free port of 127.0.0.1, serving the
# folder $1, exports its port as STUB_PORT and stops it when the calling script ends.
CERT_DIR="${STUB_CERT_DIR:-/var/lib/update-server-stub}"
mkdir -p .work
dotnet stubs/bin/Debug/net10.0/UpdateServerStub.dll 0 "$1" "$CERT_DIR/server.crt" "$CERT_DIR/server.key" \
    > .work/stub.out 2> .work/stub.log &
STUB_PID=$!
trap 'kill $STUB_PID 2>/dev/null || true' EXIT
for _ in $(seq 150); do
    [ -s .work/stub.out ] && break
    sleep 0.2
done
STUB_PORT="$(head -n 1 .work/stub.out)"
if [ -z "$STUB_PORT" ]; then
    echo "The stand-in for the maker's servers did not start:" >&2
    cat .work/stub.log >&2
    exit 1
fi
export STUB_PORT
