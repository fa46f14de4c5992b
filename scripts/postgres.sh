#!/usr/bin/env bash
# Makes sure PostgreSQL runs on this machine and has the role and the databases that the site
# (nop) and the tests (nop_test) use. Needs root (Debian's postgresql package).
set -eu
version=$(pg_lsclusters -h | awk 'NR == 1 { print $1 }')
pg_ctlcluster "$version" main start 2>/dev/null || pg_ctlcluster "$version" main status >/dev/null
as_postgres() { su postgres -c "$1"; }
as_postgres "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname = 'nop'\"" | grep -q 1 \
  || as_postgres "psql -qc \"CREATE ROLE nop LOGIN PASSWORD 'nop'\""
for db in nop nop_test; do
  as_postgres "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = '$db'\"" | grep -q 1 \
    || as_postgres "createdb -O nop $db"
done
