#!/usr/bin/env bash
# Stand-in for the analytics database server: starts a local PostgreSQL, installing Debian's
# package where it is missing, and makes a database with the stand-in schema (schema.sql beside
# this file) unless that database is there already. Run as root.
# Usage: bash stubs/start-postgres.sh [database]     (default: analytics)
# Then connect with: Host=localhost;Username=postgres;Password=postgres;Database=<database>
set -eu
here=$(cd "$(dirname "$0")" && pwd)
db=${1:-analytics}

if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi

version=$(ls /usr/lib/postgresql | sort -V | tail -n 1)
pg_lsclusters -h | awk '{ print $1, $2 }' | grep -qx "$version main" || pg_createcluster "$version" main >/dev/null
pg_ctlcluster "$version" main start >/dev/null 2>&1 || true   # fails when it is running already
for _ in $(seq 60); do pg_isready -q -h localhost && break; sleep 1; done
pg_isready -q -h localhost

psql_admin() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -q "$@"; }
psql_admin -c "ALTER USER postgres PASSWORD 'postgres'"
if [ -z "$(psql_admin -tAc "SELECT 1 FROM pg_database WHERE datname = '$db'")" ]; then
  psql_admin -c "CREATE DATABASE \"$db\""
  psql_admin -d "$db" < "$here/schema.sql"
fi
echo "stand-in database ready: Host=localhost;Username=postgres;Password=postgres;Database=$db"
