#!/usr/bin/env bash
# Installs (if missing) and starts MariaDB without systemd, creates user pelnero/pelnero on pelnero.*
# and loads src/pelnero/pelnero.sql. Quiet on success, non-zero exit on failure.
set -euo pipefail

here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
schema="$here/../../src/pelnero/pelnero.sql"
log="$(mktemp)"
trap 'rm -f "$log"' EXIT

fail() { cat "$log" >&2; echo "mariadb.sh: $*" >&2; exit 1; }

SUDO=""
if [ "$(id -u)" -ne 0 ]; then SUDO="sudo"; fi

# 1. install when no server binary is there
if ! command -v mariadbd >/dev/null 2>&1 && [ ! -x /usr/sbin/mariadbd ] && [ ! -x /usr/sbin/mysqld ]; then
  $SUDO apt-get update >>"$log" 2>&1 || fail "apt-get update failed"
  $SUDO env DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server >>"$log" 2>&1 \
    || fail "apt-get install mariadb-server failed"
fi

admin="mariadb-admin"; command -v "$admin" >/dev/null 2>&1 || admin="mysqladmin"
client="mariadb"; command -v "$client" >/dev/null 2>&1 || client="mysql"

ping() { $SUDO "$admin" ping >/dev/null 2>&1; }

# 2. start when not answering (no systemd), then wait, bounded
if ! ping; then
  if ! $SUDO service mariadb start >>"$log" 2>&1; then
    $SUDO mkdir -p /run/mysqld
    $SUDO chown mysql:mysql /run/mysqld 2>/dev/null || true
    $SUDO sh -c 'nohup mysqld_safe >/dev/null 2>&1 &'
  fi
  for _ in $(seq 1 60); do
    ping && break
    sleep 1
  done
  ping || fail "MariaDB does not answer"
fi

# 3. user and privileges (idempotent), then the schema
$SUDO "$client" >>"$log" 2>&1 <<'SQL' || fail "creating user pelnero failed"
CREATE USER IF NOT EXISTS 'pelnero'@'localhost' IDENTIFIED BY 'pelnero';
CREATE USER IF NOT EXISTS 'pelnero'@'127.0.0.1' IDENTIFIED BY 'pelnero';
ALTER USER 'pelnero'@'localhost' IDENTIFIED BY 'pelnero';
ALTER USER 'pelnero'@'127.0.0.1' IDENTIFIED BY 'pelnero';
GRANT ALL PRIVILEGES ON pelnero.* TO 'pelnero'@'localhost';
GRANT ALL PRIVILEGES ON pelnero.* TO 'pelnero'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL
$SUDO "$client" <"$schema" >>"$log" 2>&1 || fail "loading $schema failed"
