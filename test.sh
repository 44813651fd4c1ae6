#!/usr/bin/env bash
# Installs what is missing (Mono, PostgreSQL), starts PostgreSQL with the stand-in database, builds
# everything and runs the tests. Run it as root, or as a user who may use sudo.
set -euo pipefail
cd "$(dirname "$0")"
as_root() { if [ "$(id -u)" = 0 ]; then "$@"; else sudo "$@"; fi; }

if ! command -v mono >/dev/null || ! command -v pg_ctlcluster >/dev/null; then
  as_root apt-get update
  as_root apt-get install -y mono-complete postgresql
fi
as_root service postgresql start

# The role and database that the report service's stand-in connects with, then its tables.
as_root su postgres -c "psql -qc \"DO \\\$\\\$ BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'intex') THEN CREATE ROLE intex LOGIN PASSWORD 'intex'; END IF; END \\\$\\\$\""
as_root su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = 'intex'\"" | grep -q 1 \
  || as_root su postgres -c "createdb -O intex intex"
PGPASSWORD=intex PGOPTIONS="-c client_min_messages=warning" psql -q -h 127.0.0.1 -U intex -d intex -v ON_ERROR_STOP=1 -f stubs/intex.sql

dotnet build AB55DI.slnx
dotnet test AB55DI.slnx --no-build
