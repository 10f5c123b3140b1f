#!/bin/bash
# Stand-in for a Linux device that the plug-in deploys to: this machine, reached over SSH on
# 127.0.0.1:2222. Run as root: `device.sh start` (idempotent) or `device.sh stop`.
# It installs openssh-server and sudo when missing, makes a login user with a password, sudo
# rights and an authorized key, and runs sshd in a private mount namespace in which the stand-ins
# of bin/ (shutdown, reboot, docker) lie over /usr/local/sbin: first on PATH and on sudo's
# secure_path, so the device never really reboots. Everything else is this machine's own.
set -euo pipefail
HERE="$(cd "$(dirname "$0")" && pwd)"
USER_NAME="${DEVICE_USER:-device}"
USER_PASSWORD="${DEVICE_PASSWORD:-device-pw}"
PORT="${DEVICE_PORT:-2222}"
STATE=/var/lib/rdt-device
PIDFILE=/run/rdt-device-sshd.pid

stop() {
    if [ -f "$PIDFILE" ]; then
        kill "$(cat "$PIDFILE")" 2>/dev/null || true
        rm -f "$PIDFILE"
    fi
}

start() {
    if [ -f "$PIDFILE" ] && kill -0 "$(cat "$PIDFILE")" 2>/dev/null; then
        echo "device stand-in already runs on 127.0.0.1:$PORT"
        return
    fi
    if ! command -v sshd >/dev/null || ! command -v sudo >/dev/null || ! command -v scp >/dev/null; then
        DEBIAN_FRONTEND=noninteractive apt-get update
        DEBIAN_FRONTEND=noninteractive apt-get install -y openssh-server openssh-client sudo
    fi

    id "$USER_NAME" >/dev/null 2>&1 || useradd -m -s /bin/bash "$USER_NAME"
    echo "$USER_NAME:$USER_PASSWORD" | chpasswd
    echo "$USER_NAME ALL=(ALL:ALL) ALL" > /etc/sudoers.d/rdt-device
    chmod 440 /etc/sudoers.d/rdt-device

    mkdir -p "$STATE" /run/sshd
    [ -f "$STATE/ssh_host_ed25519_key" ] || ssh-keygen -q -t ed25519 -N '' -f "$STATE/ssh_host_ed25519_key"
    # A client key for key-based login; PEM, which every SSH library reads.
    [ -f "$STATE/id_rsa" ] || ssh-keygen -q -t rsa -b 2048 -m PEM -N '' -f "$STATE/id_rsa"
    install -d -m 700 -o "$USER_NAME" -g "$USER_NAME" "/home/$USER_NAME/.ssh"
    install -m 600 -o "$USER_NAME" -g "$USER_NAME" "$STATE/id_rsa.pub" "/home/$USER_NAME/.ssh/authorized_keys"

    cat > "$STATE/sshd_config" <<CONF
ListenAddress 127.0.0.1
Port $PORT
HostKey $STATE/ssh_host_ed25519_key
PidFile $PIDFILE
PasswordAuthentication yes
KbdInteractiveAuthentication no
PubkeyAuthentication yes
PermitRootLogin yes
UsePAM no
SetEnv PATH=/usr/local/sbin:/usr/local/bin:/usr/sbin:/usr/bin:/sbin:/bin
Subsystem sftp internal-sftp
CONF
    chmod 755 "$HERE"/bin/*
    unshare -m --propagation private sh -c "mount --bind '$HERE/bin' /usr/local/sbin && exec /usr/sbin/sshd -f '$STATE/sshd_config'"
    for _ in $(seq 50); do [ -f "$PIDFILE" ] && break; sleep 0.1; done
    echo "device stand-in runs on 127.0.0.1:$PORT (user $USER_NAME, key $STATE/id_rsa)"
}

case "${1:-start}" in
    start) start ;;
    stop) stop ;;
    *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
