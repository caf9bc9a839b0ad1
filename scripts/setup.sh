#!/usr/bin/env bash
# Installs, where missing, what the build, the tests and the example need on a fresh Debian machine
# (Mono for net48, Xvfb, sqlite3, openssl), and makes the test CA and the certificate of the
# stand-in for the maker's servers (stubs/), with the CA added to the machine's trust store.
set -euo pipefail

SUDO=""
if [ "$(id -u)" != "0" ]; then SUDO="sudo"; fi

packages=()
command -v mono >/dev/null 2>&1 || packages+=(mono-devel)
dpkg -s ca-certificates-mono >/dev/null 2>&1 || packages+=(ca-certificates-mono)
command -v xvfb-run >/dev/null 2>&1 || packages+=(xvfb)
command -v xauth >/dev/null 2>&1 || packages+=(xauth)
command -v sqlite3 >/dev/null 2>&1 || packages+=(sqlite3)
command -v openssl >/dev/null 2>&1 || packages+=(openssl)
if [ "${#packages[@]}" -gt 0 ]; then
    $SUDO apt-get update -q
    DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y -q "${packages[@]}"
fi

# The test CA and the stand-in's certificate for both host names, kept on the machine.
CERT_DIR="${STUB_CERT_DIR:-/var/lib/update-server-stub}"
if [ ! -f "$CERT_DIR/server.key" ]; then
    $SUDO mkdir -p "$CERT_DIR"
    work="$(mktemp -d)"
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Update server stand-in test CA" \
        -keyout "$work/ca.key" -out "$work/ca.crt" 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -subj "/CN=support2.belsano.example" \
        -keyout "$work/server.key" -out "$work/server.csr" 2>/dev/null
    printf 'subjectAltName=DNS:support.belsano.example,DNS:support2.belsano.example\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n' > "$work/server.ext"
    openssl x509 -req -days 3650 -in "$work/server.csr" -CA "$work/ca.crt" -CAkey "$work/ca.key" \
        -CAcreateserial -extfile "$work/server.ext" -out "$work/server.crt" 2>/dev/null
    $SUDO cp "$work/ca.crt" "$work/server.crt" "$work/server.key" "$CERT_DIR/"
    $SUDO chmod 644 "$CERT_DIR/server.key"
    rm -rf "$work"
fi

# update-ca-certificates also runs Mono's cert-sync (package ca-certificates-mono).
TRUSTED=/usr/local/share/ca-certificates/update-server-stub-ca.crt
if ! cmp -s "$CERT_DIR/ca.crt" "$TRUSTED"; then
    $SUDO cp "$CERT_DIR/ca.crt" "$TRUSTED"
    $SUDO update-ca-certificates >/dev/null
fi
