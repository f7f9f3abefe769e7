#!/usr/bin/env bash
# Private MariaDB for runs and tests: own data folder (.db/), 127.0.0.1 only,
# lower_case_table_names=1, secure_file_priv empty. Usage: scripts/db.sh start|stop
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
DIR=${VALMEVAN_DB_DIR:-$ROOT/.db}
PORT=${VALMEVAN_DB_PORT:-13306}
PASS=DB_PASSWORD_PLACEHOLDER   # пароль, который подставляет DatabaseHelper.GetDc
ping() { mariadb-admin --protocol=tcp -h127.0.0.1 -P"$PORT" -uroot -p"$PASS" ping >/dev/null 2>&1; }
case "$1" in
start)
  ping && exit 0
  mkdir -p "$DIR/tmp"
  fresh=0
  if [ ! -d "$DIR/data/mysql" ]; then
    mariadb-install-db --no-defaults --datadir="$DIR/data" --user=root --auth-root-authentication-method=normal \
      --lower-case-table-names=1 >"$DIR/install.log" 2>&1
    fresh=1
  fi
  mariadbd --no-defaults --datadir="$DIR/data" --socket="$DIR/mysqld.sock" --pid-file="$DIR/mysqld.pid" \
    --port="$PORT" --bind-address=127.0.0.1 --user=root --lower-case-table-names=1 --secure-file-priv="" \
    --tmpdir="$DIR/tmp" --log-error="$DIR/error.log" --max-allowed-packet=256M >/dev/null 2>&1 &
  for i in $(seq 1 60); do
    if [ $fresh = 1 ] && mariadb --no-defaults -S "$DIR/mysqld.sock" -uroot -e "select 1" >/dev/null 2>&1; then
      mariadb --no-defaults -S "$DIR/mysqld.sock" -uroot -e "
        CREATE USER IF NOT EXISTS 'root'@'127.0.0.1' IDENTIFIED BY '$PASS';
        GRANT ALL PRIVILEGES ON *.* TO 'root'@'127.0.0.1' WITH GRANT OPTION;
        ALTER USER 'root'@'localhost' IDENTIFIED BY '$PASS'; FLUSH PRIVILEGES;"
      fresh=0
    fi
    ping && exit 0
    sleep 1
  done
  echo "MariaDB did not start, see $DIR/error.log" >&2; exit 1 ;;
stop)
  [ -f "$DIR/mysqld.pid" ] && kill "$(cat "$DIR/mysqld.pid")" 2>/dev/null || true
  for i in $(seq 1 30); do ping || exit 0; sleep 1; done ;;
*) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
