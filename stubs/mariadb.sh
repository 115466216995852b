#!/usr/bin/env bash
# Stand-in database for the hospital's Oracle: starts MariaDB if it is not running (with
# lower_case_table_names=1, on 127.0.0.1:3306), makes the database and user selfpaying anew, and
# loads stubs/oracle-functions.sql and then SelfPaying/Database/schema.sql in Oracle mode.
# It can run again on a running server; the database comes back empty.
set -e
here=$(cd "$(dirname "$0")" && pwd)
conf=/etc/mysql/mariadb.conf.d/60-selfpaying.cnf
[ -f "$conf" ] || printf '[mysqld]\nlower_case_table_names=1\nbind-address=127.0.0.1\nport=3306\n' > "$conf"
if ! mysqladmin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe >/dev/null 2>&1 &)
  for i in $(seq 1 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql <<'SQL'
DROP DATABASE IF EXISTS selfpaying;
CREATE DATABASE selfpaying CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'selfpaying'@'127.0.0.1' IDENTIFIED BY 'selfpaying';
GRANT ALL ON selfpaying.* TO 'selfpaying'@'127.0.0.1';
SQL
mysql selfpaying < "$here/oracle-functions.sql"
mysql --init-command="SET sql_mode='ORACLE,EMPTY_STRING_IS_NULL'" selfpaying < "$here/../SelfPaying/Database/schema.sql"
