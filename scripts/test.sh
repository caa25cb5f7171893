#!/usr/bin/env bash
# Installs what a fresh Debian machine lacks, builds SELLEZO.sln and runs every test under mono inside a
# network namespace that has only the loopback. Ends with the line "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")/.."
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1 MONO_IOMAP=all
need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v openssl >/dev/null || need+=(openssl)
command -v cc >/dev/null || need+=(gcc)
command -v nginx >/dev/null || need+=(nginx-light)
command -v fastcgi-mono-server4 >/dev/null || need+=(mono-fastcgi-server4)
command -v npm >/dev/null || need+=(npm)
ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1 || need+=(postgresql)
if ((${#need[@]})); then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi
dotnet build SELLEZO.sln -c Release -v q -nologo
dotnet build stubs/SqlServer/SqlServer.csproj -c Release -v q -nologo
rm -rf TestResults
# Each test project runs in a loopback-only network namespace of its own, one after the other: several of them
# open the programs' fixed ports, and a program a test leaves behind cannot take them from the next one.
# Mono's net.tcp listener can miss a connection that arrives as it begins to wait (README, "Server"), and that call then
# hangs: a project that fails or hangs runs once more in a new namespace, and only its last run counts.
rc=0
for p in $(dotnet sln SELLEZO.sln list | grep '^tests/.*\.csproj$'); do
  out=TestResults/$(basename "$p" .csproj)
  for run in 1 2; do
    rm -rf "$out"
    unshare -n bash -c 'ip link set lo up; [ -f scripts/services.sh ] && . scripts/services.sh
      timeout -k 10 600 dotnet test "$0" -c Release --no-build --logger trx --results-directory "$1"' "$p" "$out" && break
    [ $run = 1 ] && echo "$p: failed or hung, running it once more" || rc=1
  done
done
passed=0; failed=0
for f in TestResults/*/*.trx; do
  [ -f "$f" ] || continue
  c=$(grep -o '<Counters [^>]*' "$f")
  passed=$((passed + $(sed -E 's/.* passed="([0-9]+)".*/\1/' <<<"$c")))
  failed=$((failed + $(sed -E 's/.* failed="([0-9]+)".*/\1/' <<<"$c")))
done
echo "$passed passed, $failed failed"
exit $rc
