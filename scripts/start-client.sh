#!/usr/bin/env bash
# Starts the SELLEZO ClientService (with its module SYRATO.SELLEZO.ClientComponents) under mono in the console. Builds nothing: build first with
#   dotnet build SELLEZO.sln -c Release
# Run it inside a network namespace that has only the loopback, e.g.
#   unshare -n bash -c 'ip link set lo up; scripts/start-server.sh & sleep 60; scripts/start-client.sh'
# Arguments are the program's own: none = host in the console (a key press ends it), "install"/"uninstall" = register or
# remove the Windows service (what Mono's installer classes carry out of it).
# What it does:
#  - lets Mono trust the ServerService's HTTPS certificate (SignalR on port 31350): SELLEZO_SERVER_CERT (PEM), by default
#    the one scripts/start-server.sh made ($SELLEZO_STATE/tls/cert.pem); kept in $SELLEZO_CLIENT_STATE (default
#    /tmp/sellezo-client), used as XDG_CONFIG_HOME of the client;
#  - points the Windows stand-ins (Task Scheduler, event log) at $SELLEZO_CLIENT_STATE/windows (SELLEZO_WINDOWS_STUBS);
#  - runs SYRATO.SELLEZO.ClientService.exe from its output folder; its settings are in SYRATO.config next to it
#    (SELLEZO_ServerAddress, SELLEZO_Scope, ActiveIp, Wmi).
set -eo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
CLIENT_DIR=${CLIENT_DIR:-$(ls -dU SYRATO.SELLEZO.ClientService/bin/Release SYRATO.SELLEZO.ClientService/bin/Debug 2>/dev/null | head -1 || true)}
[ -f "$CLIENT_DIR/SYRATO.SELLEZO.ClientService.exe" ] || { echo "ClientService not built (dotnet build SELLEZO.sln -c Release)"; exit 1; }
export SELLEZO_CLIENT_STATE=${SELLEZO_CLIENT_STATE:-/tmp/sellezo-client}
export XDG_CONFIG_HOME=$SELLEZO_CLIENT_STATE/config
export SELLEZO_WINDOWS_STUBS=${SELLEZO_WINDOWS_STUBS:-$SELLEZO_CLIENT_STATE/windows}
mkdir -p "$XDG_CONFIG_HOME/.mono/new-certs/Trust" "$SELLEZO_WINDOWS_STUBS"

cert=${SELLEZO_SERVER_CERT:-${SELLEZO_STATE:-/tmp/sellezo-server}/tls/cert.pem}
if [ -f "$cert" ]; then
  cp "$cert" "$XDG_CONFIG_HOME/.mono/new-certs/Trust/$(openssl x509 -in "$cert" -hash -noout).0"
else
  echo "No server certificate at $cert: the SignalR connection to the server will be refused (set SELLEZO_SERVER_CERT)." >&2
fi

cd "$CLIENT_DIR"
# COM creation finds the stand-in libole32.so of the output folder (stubs/ole32).
export LD_LIBRARY_PATH=$PWD${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}
# The console host waits for a key (Console.ReadKey), which Mono answers at once when the input is no terminal:
# without one the client gets a pseudo-terminal from script(1) that never sends a key; stop it then with SIGTERM.
if [ $# -eq 0 ] && [ ! -t 0 ]; then
  tail -f /dev/null | script -qfec "mono --debug SYRATO.SELLEZO.ClientService.exe" /dev/null
  exit
fi
exec mono --debug SYRATO.SELLEZO.ClientService.exe "$@"
