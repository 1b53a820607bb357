#!/usr/bin/env bash
# Prepares this machine for the local Azure AD B2C stand-in (run as root; idempotent):
# a self-signed certificate for <tenant>.b2clogin.com in $GALBERA_B2C_CERTS (default /var/lib/galbera-b2c),
# trusted by the system CA store, and the host name mapped to 127.0.0.1 in /etc/hosts.
# "setup-b2c.sh --remove" undoes the CA and hosts changes.
set -euo pipefail
HOST="${GALBERA_B2C_HOST:-galbera.b2clogin.com}"
DIR="${GALBERA_B2C_CERTS:-/var/lib/galbera-b2c}"
CA=/usr/local/share/ca-certificates/galbera-b2c.crt
[ "$(id -u)" = 0 ] || { echo "setup-b2c.sh: run as root" >&2; exit 1; }
if [ "${1:-}" = "--remove" ]; then
  sed -i "/[[:space:]]$HOST\$/d" /etc/hosts
  rm -f "$CA" && update-ca-certificates --fresh >/dev/null 2>&1
  exit 0
fi
command -v openssl >/dev/null && command -v update-ca-certificates >/dev/null || { apt-get install -y -qq openssl ca-certificates >/dev/null; }
mkdir -p "$DIR"
if ! [ -s "$DIR/galbera.crt" ] || ! openssl x509 -checkend 86400 -noout -in "$DIR/galbera.crt" >/dev/null 2>&1; then
  openssl req -x509 -newkey rsa:2048 -nodes -keyout "$DIR/galbera.key" -out "$DIR/galbera.crt" -days 365 \
    -subj "/CN=$HOST" -addext "subjectAltName=DNS:$HOST" -addext "extendedKeyUsage=serverAuth" 2>/dev/null
  chmod 644 "$DIR/galbera.crt" "$DIR/galbera.key"
fi
if ! cmp -s "$DIR/galbera.crt" "$CA"; then
  cp "$DIR/galbera.crt" "$CA"
  update-ca-certificates >/dev/null 2>&1
fi
grep -qE "^127\.0\.0\.1[[:space:]]+$HOST\$" /etc/hosts || echo "127.0.0.1 $HOST" >> /etc/hosts
echo "B2C stand-in ready: https://$HOST -> 127.0.0.1:443, certificate in $DIR"
