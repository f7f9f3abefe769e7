#!/bin/bash
# usage: sftp-start.sh PORT DIR USER PASSWORD
# Starts Debian's sshd (package openssh-server) on 127.0.0.1:PORT with SFTP and password login for a test user
# (created if missing, as root), its config, host key and log in DIR; prints the sshd pid.
set -e
PORT=$1; DIR=$2; USER_NAME=$3; PASSWORD=$4
[ -x /usr/sbin/sshd ] || { echo "sshd not installed (apt-get install openssh-server)" >&2; exit 2; }
mkdir -p "$DIR" /run/sshd
id "$USER_NAME" >/dev/null 2>&1 || useradd -m -s /bin/sh "$USER_NAME"
echo "$USER_NAME:$PASSWORD" | chpasswd
[ -f "$DIR/host_key" ] || ssh-keygen -q -t rsa -b 2048 -N '' -f "$DIR/host_key"
cat > "$DIR/sshd_config" <<CFG
Port $PORT
ListenAddress 127.0.0.1
HostKey $DIR/host_key
PidFile $DIR/sshd.pid
PasswordAuthentication yes
KbdInteractiveAuthentication no
UsePAM no
StrictModes no
AllowUsers $USER_NAME
Subsystem sftp internal-sftp
CFG
rm -f "$DIR/sshd.pid"
/usr/sbin/sshd -f "$DIR/sshd_config" -E "$DIR/sshd.log"
for i in $(seq 50); do [ -s "$DIR/sshd.pid" ] && break; sleep 0.1; done
cat "$DIR/sshd.pid"
