#!/usr/bin/env bash
# Installs and starts PostgreSQL where needed, sets the password that Caching.ResponseAPI_2/appsettings.json names,
# creates the database employees where it is missing and applies the schema.
set -euo pipefail
cd "$(dirname "$0")"
command -v pg_ctlcluster >/dev/null || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql; }
service postgresql start
su postgres -c "psql -qc \"ALTER USER postgres PASSWORD 'postgres'\""
su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = 'employees'\"" | grep -q 1 || su postgres -c "createdb employees"
su postgres -c "psql -q -v ON_ERROR_STOP=1 -d employees" < Caching.CommonCode/schema.sql
