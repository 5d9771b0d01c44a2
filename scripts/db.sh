#!/usr/bin/env bash
# Starts Debian's mariadb-server on 127.0.0.1 (data folder outside git), loads the schema afresh
# and exports EVLATIA_DB, the connection string that the tests and the example read.
set -euo pipefail
raiz=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
datos=${EVLATIA_DATA:-/tmp/evlatia-mariadb}
puerto=${EVLATIA_PORT:-3307}
socket=$datos/mariadb.sock
if [ ! -d "$datos/mysql" ]; then
    mkdir -p "$datos"
    mariadb-install-db --user=root --datadir="$datos" > "$datos/install.log"
fi
if ! mariadb-admin --socket="$socket" ping > /dev/null 2>&1; then
    setsid mariadbd --user=root --datadir="$datos" --socket="$socket" --port="$puerto" --bind-address=127.0.0.1 \
        --pid-file="$datos/mariadb.pid" --log-error="$datos/error.log" < /dev/null > /dev/null 2>&1 &
    for _ in $(seq 60); do
        mariadb-admin --socket="$socket" ping > /dev/null 2>&1 && break
        sleep 1
    done
fi
{
    echo "DROP DATABASE IF EXISTS evlatia; CREATE DATABASE evlatia CHARACTER SET utf8mb4; USE evlatia;"
    cat "$raiz"/src/Backend/Database/*.sql
    echo "CREATE USER IF NOT EXISTS 'evlatia'@'127.0.0.1' IDENTIFIED BY 'evlatia'; GRANT ALL ON evlatia.* TO 'evlatia'@'127.0.0.1';"
} | mariadb --socket="$socket" --default-character-set=utf8mb4
export EVLATIA_DB="Server=127.0.0.1;Port=$puerto;User ID=evlatia;Password=evlatia;Database=evlatia"
