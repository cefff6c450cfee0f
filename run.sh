#!/usr/bin/env bash
# The project's one entry point:
#   bash run.sh test          build and run the tests
#   bash run.sh start ARGS    run the host example (example/) with ARGS
#   bash run.sh sql 'SQL'     run SQL on the plug-ins' database (to insert rows to try)
# Each installs Mono and MariaDB where missing, starts MariaDB on 127.0.0.1 with its data in .db/
# when it is not running, and loads stubs/schema.sql and sql/. It stops nothing.
set -euo pipefail
cd "$(dirname "$0")"
export GZ_DB_HOST="${GZ_DB_HOST:-127.0.0.1}" GZ_DB_PORT="${GZ_DB_PORT:-3317}" GZ_DB_NAME="${GZ_DB_NAME:-gz_erp}"
export GZ_DB_USER="${GZ_DB_USER:-gz}" GZ_DB_PASSWORD="${GZ_DB_PASSWORD:-gz}" MONO_IOMAP=all
db="$PWD/.db"

if ! command -v mono >/dev/null || ! command -v mariadbd >/dev/null; then
  apt-get update -q >/dev/null
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q mono-complete mariadb-server >/dev/null
fi

client() { mariadb --protocol=tcp -h "$GZ_DB_HOST" -P "$GZ_DB_PORT" -u "$GZ_DB_USER" -p"$GZ_DB_PASSWORD" --default-character-set=utf8mb4 "$GZ_DB_NAME" "$@"; }

if ! client -e 'SELECT 1' >/dev/null 2>&1; then
  if ! mariadb-admin -S "$db/mysqld.sock" ping >/dev/null 2>&1; then
    mkdir -p "$db"
    [ -d "$db/data/mysql" ] || mariadb-install-db --user=mysql --datadir="$db/data" >"$db/install.log" 2>&1
    chown -R mysql "$db"
    nohup mariadbd --user=mysql --datadir="$db/data" --socket="$db/mysqld.sock" --port="$GZ_DB_PORT" \
      --bind-address=127.0.0.1 --skip-name-resolve --lower-case-table-names=1 --character-set-server=utf8mb4 \
      --collation-server=utf8mb4_general_ci >"$db/server.log" 2>&1 &
    for _ in $(seq 60); do mariadb-admin -S "$db/mysqld.sock" ping >/dev/null 2>&1 && break; sleep 1; done
  fi
  mariadb -S "$db/mysqld.sock" -u root -e "CREATE DATABASE IF NOT EXISTS \`$GZ_DB_NAME\` CHARACTER SET utf8mb4;
    CREATE USER IF NOT EXISTS '$GZ_DB_USER'@'%' IDENTIFIED BY '$GZ_DB_PASSWORD';
    GRANT ALL ON \`$GZ_DB_NAME\`.* TO '$GZ_DB_USER'@'%';"
fi
cat stubs/schema.sql sql/*.sql | client

case "${1:-}" in
  test) dotnet test tests/Tests.csproj ;;
  start) shift
    build=$(dotnet build example/Example.csproj -nologo 2>&1) || { echo "$build"; exit 1; }
    mono example/bin/Debug/net48/Example.exe "$@" ;;
  sql) shift; client -e "$*" ;;
  *) echo "usage: bash run.sh test | start ARGS | sql 'SQL'"; exit 2 ;;
esac
