#!/usr/bin/env bash
# Runs WcfDiscoveryHelperCli from its output folder under mono; all arguments go to the tool, e.g.
#   unshare -n bash -c 'ip link set lo up; scripts/discover.sh Filters --interfaceFilter IFileSvc --scopeFilter http://standard/'
# Prints the found services as JSON on stdout; the exit code is the tool's (0 found, 1 argument error, 2 search error).
# Run it where the SELLEZO programs run: inside the loopback-only network namespace.
set -eo pipefail
cd "$(dirname "$0")/.."
CLI_DIR=${CLI_DIR:-$(ls -d WcfDiscoveryHelperCli/bin/Release WcfDiscoveryHelperCli/bin/Debug 2>/dev/null | head -1 || true)}
[ -f "$CLI_DIR/WcfDiscoveryHelperCli.exe" ] || { echo "WcfDiscoveryHelperCli not built (dotnet build SELLEZO.sln -c Release)" >&2; exit 1; }
exec mono "$CLI_DIR/WcfDiscoveryHelperCli.exe" "$@"
