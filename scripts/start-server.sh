#!/usr/bin/env bash
# Starts the SELLEZO ServerService under mono in the console. Builds nothing: build first with
#   dotnet build SELLEZO.sln -c Release
# Run it inside a network namespace that has only the loopback (the server sends UDP broadcasts), e.g.
#   unshare -n bash -c 'ip link set lo up; scripts/start-server.sh'
#   ip netns exec sellezo scripts/start-server.sh
# What it does:
#  - starts PostgreSQL and the SQL Server stand-in (scripts/services.sh) unless something answers on 127.0.0.1:1433;
#  - makes the HTTPS certificate of the server's ports 31345, 31346, 31348, 31350 (Mono's HttpListener reads it
#    through httpcfg) and lets Mono trust it, so the server's own SignalR client accepts it; all of it lives in
#    $SELLEZO_STATE (default /tmp/sellezo-server), used as XDG_CONFIG_HOME of the server;
#  - starts the stand-ins of the outside services: the Online License Service (stubs/OnlineLicenseService, refuses
#    every request) on 127.0.0.1:31400, the PCSv2 API (stubs/PCSv2Api, its own data file) on 127.0.0.1:31401 and the
#    mail service (stubs/MailService, stores each mail in $SELLEZO_STATE/mail) on 127.0.0.1:31404, the VVW API (stubs/VvwApi,
#    its own data file) on 127.0.0.1:31402, the download portal (stubs/DownloadPortal, the setups in $SELLEZO_STATE/setups)
#    on 127.0.0.1:31403 and the SMS gateway of the web app's SMS panel (stubs/SmsGateway, its own data file, the blacklist
#    in $SELLEZO_STATE/sms) on 127.0.0.1:31405;
#  - runs SYRATO.SELLEZO.ServerService.exe from its output folder; a key press ends it.
# The settings are in SYRATO.config and SYRATO.SELLEZO.ServerService.exe.config next to the exe.
set -eo pipefail
cd "$(dirname "$0")/.."
SELLEZO_ROOT=$(pwd)
export MONO_IOMAP=all
SERVER_DIR=${SERVER_DIR:-$(ls -dU SYRATO.SELLEZO.ServerService/bin/Release SYRATO.SELLEZO.ServerService/bin/Debug 2>/dev/null | head -1 || true)}
[ -f "$SERVER_DIR/SYRATO.SELLEZO.ServerService.exe" ] || { echo "ServerService not built (dotnet build SELLEZO.sln -c Release)"; exit 1; }
export SELLEZO_STATE=${SELLEZO_STATE:-/tmp/sellezo-server}
export XDG_CONFIG_HOME=$SELLEZO_STATE/config
mkdir -p "$XDG_CONFIG_HOME"

if ! (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; then
  . scripts/services.sh
fi

tls=$SELLEZO_STATE/tls
if [ ! -f "$tls/cert.pem" ]; then
  mkdir -p "$tls"
  # Mono hands the PVK's fixed-length key parts to its TLS library as they are, which refuses a part with a needless
  # leading zero byte (about one key in twenty): such a key is made again.
  while :; do
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -keyout "$tls/key.pem" -out "$tls/cert.pem" -subj /CN=127.0.0.1 \
      -addext "subjectAltName=DNS:127.0.0.1,DNS:localhost,IP:127.0.0.1" 2>/dev/null
    openssl rsa -in "$tls/key.pem" -outform PVK -pvk-none -out "$tls/key.pvk" 2>/dev/null
    python3 -c '
import struct, sys
pvk = open(sys.argv[1], "rb").read(); n = struct.unpack_from("<i", pvk, 36)[0] // 8; end = 44
for part in (n, n // 2, n // 2, n // 2, n // 2, n // 2, n):
    end += part
    if pvk[end - 1] == 0 and pvk[end - 2] < 0x80: sys.exit(1)' "$tls/key.pvk" && break
  done
  openssl x509 -in "$tls/cert.pem" -outform DER -out "$tls/cert.cer"
  for port in 31345 31346 31348 31350; do
    httpcfg -add -port $port -pvk "$tls/key.pvk" -cert "$tls/cert.cer" >/dev/null
  done
  mkdir -p "$XDG_CONFIG_HOME/.mono/new-certs/Trust"
  cp "$tls/cert.pem" "$XDG_CONFIG_HOME/.mono/new-certs/Trust/$(openssl x509 -in "$tls/cert.pem" -hash -noout).0"
fi

# The outside services the server calls, as stand-ins on the addresses SYRATO.config gives.
STANDIN_PIDS=
for standin in "OnlineLicenseService http://127.0.0.1:31400/" "PCSv2Api http://127.0.0.1:31401/" "MailService http://127.0.0.1:31404/" \
               "VvwApi http://127.0.0.1:31402/" "DownloadPortal http://127.0.0.1:31403/ $SELLEZO_STATE/setups" "SmsGateway http://127.0.0.1:31405/"; do
  set -- $standin
  exe=$(ls -U stubs/$1/bin/{Release,Debug}/$1.exe 2>/dev/null | head -1 || true)
  [ -n "$exe" ] || { echo "stand-in $1 not built"; continue; }
  mono "$exe" "${@:2}" >"$SELLEZO_STATE/$1.log" 2>&1 &
  STANDIN_PIDS="$STANDIN_PIDS $!"
done
echo $STANDIN_PIDS >"$SELLEZO_STATE/standins.pid"
trap "kill $STANDIN_PIDS 2>/dev/null; $(trap -p EXIT | sed -E "s/^trap -- '(.*)' EXIT$/\1/")" EXIT

cd "$SERVER_DIR"
# The console host waits for a key (Console.ReadKey), which Mono answers at once when the input is no terminal:
# without one (tests, background runs) the server gets a pseudo-terminal from script(1) that never sends a key;
# stop it then with SIGTERM to the pids in $SELLEZO_STATE/server.pid and standins.pid.
if [ -t 0 ]; then
  mono --debug SYRATO.SELLEZO.ServerService.exe
else
  tail -f /dev/null | script -qfec "echo \$\$ >'$SELLEZO_STATE/server.pid'; exec mono --debug SYRATO.SELLEZO.ServerService.exe" /dev/null
fi
