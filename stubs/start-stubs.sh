#!/bin/bash
# Builds the solution and starts the stand-ins on 127.0.0.1 in the background (each only if its
# port is not answering yet): the FTP server (ftpserver.py, port 21, files under $FTP_ROOT, FTPS with
# a certificate made here and trusted by Mono for this user), the PHP
# table API (PhpApiStub, port 8081, rows from $PHPAPI_DATA) and the listing site's pages (stubs/pages,
# port 8082, Python's http.server).
set -e
cd "$(dirname "$0")/.."
FTP_ROOT=${FTP_ROOT:-/tmp/trg-ftproot}
mkdir -p "$FTP_ROOT"
PHPAPI_DATA=${PHPAPI_DATA:-stubs/phpapi-data.json}
dotnet build -v q -nologo TimeRankGetter.slnx > /tmp/trg-build.log 2>&1 || { cat /tmp/trg-build.log; exit 1; }
free() { ! (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }
# the FTP server's certificate for 127.0.0.1, trusted by Mono for this user (FtpAccess checks it)
FTP_PEM=/tmp/trg-ftp.pem
if [ ! -f "$FTP_PEM" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=127.0.0.1/O=trg-ftp-$(date +%s)" -addext subjectAltName=IP:127.0.0.1 \
    -keyout "$FTP_PEM" -out /tmp/trg-ftp.crt 2> /dev/null
  cat /tmp/trg-ftp.crt >> "$FTP_PEM"
fi
cert-sync --user /tmp/trg-ftp.crt > /dev/null
if free 21; then
  nohup /usr/bin/python3 stubs/ftpserver.py "$FTP_ROOT" 21 "$FTP_PEM" > /tmp/trg-ftp.log 2>&1 &
fi
if free 8081; then
  nohup mono stubs/PhpApiStub/bin/Debug/net48/PhpApiStub.exe "$PHPAPI_DATA" > /tmp/trg-phpapi.log 2>&1 &
fi
if free 8082; then
  nohup /usr/bin/python3 -m http.server 8082 --bind 127.0.0.1 --directory stubs/pages > /tmp/trg-pages.log 2>&1 &
fi
for port in 21 8081 8082; do
  for i in $(seq 50); do free $port || break; sleep 0.2; done
done
