#!/bin/sh
# Makes the certificate of the getFolder stand-in (upload_server.py) and makes Mono trust it:
# a self-signed CA and a server certificate for localhost / 127.0.0.1 signed by it, in cert/
# beside this script; the CA goes into the system store (update-ca-certificates) and into
# Mono's (cert-sync). Run as root in each checkout (cert/ is git-ignored), before the server starts.
set -e
dir="$(cd "$(dirname "$0")" && pwd)/cert"
mkdir -p "$dir"
cd "$dir"
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=PowerCam upload stand-in CA" \
    -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" \
    -keyout ca.key -out ca.crt 2>/dev/null
openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout server.key -out server.csr 2>/dev/null
printf 'subjectAltName=DNS:localhost,IP:127.0.0.1\nextendedKeyUsage=serverAuth\nbasicConstraints=CA:FALSE\n' > server.ext
openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 \
    -extfile server.ext -out server.crt 2>/dev/null
cp ca.crt /usr/local/share/ca-certificates/powercam-upload-standin.crt
update-ca-certificates >/dev/null 2>&1
cert-sync --quiet /etc/ssl/certs/ca-certificates.crt
