#!/usr/bin/env bash
# Sourced by scripts/test.sh inside the loopback-only network namespace, before `dotnet test`: starts a fresh
# PostgreSQL cluster (temp dir, run as the postgres user, 127.0.0.1:54329) and the SQL Server stand-in
# (stubs/SqlServer, 127.0.0.1:1433) on it, waits until both accept connections, and stops both when the shell exits.
SELLEZO_ROOT=${SELLEZO_ROOT:-$(pwd)}
SQLSTANDIN_DIR=$(mktemp -d /tmp/sellezo-sql.XXXXXX)
PGBIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
export SQLSTANDIN_PORT=${SQLSTANDIN_PORT:-1433}
export SQLSTANDIN_PG="Host=127.0.0.1;Port=54329;Username=postgres"
export SQLSTANDIN_BACKUPDIR=$SQLSTANDIN_DIR/Backup
mkdir -p "$SQLSTANDIN_BACKUPDIR"
asPostgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
[ "$(id -u)" = 0 ] && chown postgres "$SQLSTANDIN_DIR"
asPostgres "$PGBIN/initdb" -D "$SQLSTANDIN_DIR/pg" -U postgres -A trust --no-sync >/dev/null
asPostgres "$PGBIN/pg_ctl" -D "$SQLSTANDIN_DIR/pg" -l "$SQLSTANDIN_DIR/pg.log" -w \
  -o "-p 54329 -k $SQLSTANDIN_DIR -c listen_addresses=127.0.0.1 -c fsync=off -c max_connections=300" start >/dev/null
[ -f "$SELLEZO_ROOT/stubs/SqlServer/bin/Release/SqlServer.dll" ] || dotnet build "$SELLEZO_ROOT/stubs/SqlServer/SqlServer.csproj" -c Release -v q -nologo >/dev/null
dotnet "$SELLEZO_ROOT/stubs/SqlServer/bin/Release/SqlServer.dll" >"$SQLSTANDIN_DIR/standin.log" 2>&1 &
SQLSTANDIN_PID=$!
trap 'kill $SQLSTANDIN_PID 2>/dev/null; asPostgres "$PGBIN/pg_ctl" -D "$SQLSTANDIN_DIR/pg" -m fast stop >/dev/null 2>&1' EXIT
for _ in $(seq 1 60); do
  (exec 3<>/dev/tcp/127.0.0.1/$SQLSTANDIN_PORT) 2>/dev/null && break
  sleep 0.5
done
echo "SQL Server stand-in on 127.0.0.1:$SQLSTANDIN_PORT (log: $SQLSTANDIN_DIR/standin.log)"
