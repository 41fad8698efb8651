#!/bin/sh
# Makes the stand-in mail server's certificate (self-signed, names localhost and 127.0.0.1) into
# stubs/StandIn/cert/ (outside git) and trusts it system-wide with update-ca-certificates; Debian's
# ca-certificates-mono hook copies it into Mono's store, so MailKit under Mono accepts STARTTLS.
# An existing certificate is kept; pass --force to make a new one.
set -e
dir="$(cd "$(dirname "$0")" && pwd)/StandIn/cert"
mkdir -p "$dir"
if [ "$1" = "--force" ] || [ ! -s "$dir/cert.pem" ] || [ ! -s "$dir/key.pem" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -sha256 \
        -keyout "$dir/key.pem" -out "$dir/cert.pem" -subj "/CN=localhost" \
        -addext "subjectAltName=DNS:localhost,IP:127.0.0.1,DNS:127.0.0.1" \
        -addext "basicConstraints=critical,CA:TRUE" \
        -addext "keyUsage=critical,digitalSignature,keyEncipherment,keyCertSign" \
        -addext "extendedKeyUsage=serverAuth" 2>/dev/null
fi
if ! dpkg -s ca-certificates-mono >/dev/null 2>&1; then
    apt-get install -y ca-certificates-mono >/dev/null 2>&1 || { apt-get update >/dev/null && apt-get install -y ca-certificates-mono >/dev/null; }
fi
cp "$dir/cert.pem" /usr/local/share/ca-certificates/rakutenpay-standin.crt
update-ca-certificates >/dev/null 2>&1
# The mono hook's cert-sync may need a second pass before a replaced certificate is in Mono's store.
if [ -x /usr/bin/cert-sync ]; then cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null 2>&1 || true; fi
echo "certificate: $dir/cert.pem (trusted)"
