#!/usr/bin/env bash
# Starts the local PostgreSQL 15 cluster that the example and the tests use, and sets the
# password of the postgres user; safe to run twice.
set -e
if ! command -v pg_ctlcluster >/dev/null; then
    apt-get update
    apt-get install -y postgresql
fi
pg_ctlcluster 15 main status >/dev/null 2>&1 || pg_ctlcluster 15 main start
su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres'\""
