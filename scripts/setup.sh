#!/usr/bin/env bash
# Installs what a fresh machine lacks: Mono (runs the net48 programs and tests), MariaDB and openssh-server (SFTP of exam centres).
set -e
need=""
command -v mono >/dev/null 2>&1 || need="$need mono-complete"
command -v mariadbd >/dev/null 2>&1 || need="$need mariadb-server mariadb-client"
[ -x /usr/sbin/sshd ] || need="$need openssh-server"
if [ -n "$need" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
