#!/usr/bin/env bash
# Starts what VigiaKhipu needs on this machine: PostgreSQL, with the role and database named in
# src/VigiaKhipu.ini (created and loaded from src/sql/khipu.sql on first use), and the stand-ins
# of stubs/ in the background (their output in stubs/sqlserver.log and stubs/movimientos.log).
# Run as root.
set -e
cd "$(dirname "$0")/.."
ini() { sed -n "/^\[BaseDatos\]/,/^\[/s/^$1=//p" src/VigiaKhipu.ini; }
usuario=$(ini usuario) clave=$(ini contraseña) bd=$(ini bd)

service postgresql start >/dev/null
until runuser -u postgres -- pg_isready -q; do sleep 0.5; done
as_postgres() { runuser -u postgres -- psql -qtAc "$1"; }
if [ -z "$(as_postgres "SELECT 1 FROM pg_roles WHERE rolname = '$usuario'")" ]; then
    as_postgres "CREATE ROLE $usuario LOGIN PASSWORD '$clave'"
fi
if [ -z "$(as_postgres "SELECT 1 FROM pg_database WHERE datname = '$bd'")" ]; then
    as_postgres "CREATE DATABASE $bd OWNER $usuario"
    PGPASSWORD=$clave psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U "$usuario" -d "$bd" -f src/sql/khipu.sql
fi

dotnet build stubs -v q -nologo >/dev/null
for standin in sqlserver:14330 movimientos:5080; do
    name=${standin%:*} port=${standin#*:}
    if ! (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; then
        nohup dotnet stubs/bin/Debug/net10.0/Stubs.dll "$name" >"stubs/$name.log" 2>&1 &
        until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.5; done
    fi
done
