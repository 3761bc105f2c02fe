#!/bin/bash
# Stand-in for SQL Server for GestionRemuneraciones: starts PostgreSQL 15 and the stand-in, which answers TDS
# on 127.0.0.1:${STANDIN_PUERTO:-14330}. Creates role admin and the database (loading sql/GestionRemuneraciones.sql)
# only when they are missing. Idempotent; run as root. Log: ${STANDIN_LOG:-/tmp/sqlserver-standin.log}.
set -euo pipefail
raiz="$(cd "$(dirname "$0")/.." && pwd)"
proyecto="$raiz/stubs/SqlServerStandIn"
dll="$proyecto/bin/Release/net10.0/SqlServerStandIn.dll"
puerto="${STANDIN_PUERTO:-14330}"
pgpuerto="${STANDIN_PGPUERTO:-5432}"
base="${STANDIN_BASE:-GestionRemuneraciones}"
log="${STANDIN_LOG:-/tmp/sqlserver-standin.log}"
export DOTNET_NOLOGO=1 DOTNET_CLI_TELEMETRY_OPTOUT=1

sql() { runuser -u postgres -- psql -p "$pgpuerto" -qAtX -v ON_ERROR_STOP=1 -c "$1"; }
escucha() { (exec 3<>"/dev/tcp/127.0.0.1/$puerto") 2>/dev/null; }

if ! pg_isready -q -h 127.0.0.1 -p "$pgpuerto"; then
    # a server killed with the machine (left a zombie, or its PID used again) leaves a socket lock that stops the start
    rm -f "/var/run/postgresql/.s.PGSQL.$pgpuerto.lock"
    pg_ctlcluster 15 main start || true
fi
for i in $(seq 60); do pg_isready -q -h 127.0.0.1 -p "$pgpuerto" && break; sleep 1; done
[ -n "$(sql "SELECT 1 FROM pg_roles WHERE rolname = 'admin'")" ] || sql "CREATE ROLE admin LOGIN PASSWORD 'Admin.2024'"

dotnet build "$proyecto" -c Release -nologo -v q

if [ -z "$(sql "SELECT 1 FROM pg_database WHERE datname = '$base'")" ]; then
    sql "CREATE DATABASE \"$base\" OWNER admin"
    if ! STANDIN_BASE="$base" dotnet "$dll" --cargar "$raiz/sql/GestionRemuneraciones.sql"; then
        sql "DROP DATABASE \"$base\""
        echo "No se pudo cargar el esquema en $base" >&2
        exit 1
    fi
fi

if escucha; then echo "El stand-in de SQL Server ya escucha en 127.0.0.1:$puerto"; exit 0; fi
setsid nohup dotnet "$dll" >>"$log" 2>&1 </dev/null &
echo $! >/tmp/sqlserver-standin.pid
for i in $(seq 120); do
    if escucha; then echo "Stand-in de SQL Server en 127.0.0.1:$puerto (log $log)"; exit 0; fi
    kill -0 "$(cat /tmp/sqlserver-standin.pid)" 2>/dev/null || break
    sleep 0.5
done
echo "El stand-in de SQL Server no arrancó; ver $log" >&2
tail -20 "$log" >&2
exit 1
