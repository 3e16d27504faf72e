#!/bin/bash
# Sets up the stand-ins the tests need on this machine (run as root; safe to run again):
# Debian's openssh-server, sudo and openssl; the test CA and a server certificate; the SSH users;
# sshd on 127.0.0.1:22. Names and passwords come from .ci/env.sh.
set -euo pipefail
root="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
source "$root/.ci/env.sh"

# packages
missing=()
[ -x /usr/sbin/sshd ] || missing+=(openssh-server)
command -v sudo >/dev/null || missing+=(sudo)
command -v openssl >/dev/null || missing+=(openssl)
[ -f /etc/ssl/certs/ca-certificates.crt ] || missing+=(ca-certificates)
command -v go >/dev/null || missing+=(golang-go)
[ -d /usr/share/gocode/src/github.com/vmware/govmomi ] || missing+=(golang-github-vmware-govmomi-dev)
command -v jq >/dev/null || missing+=(jq)
command -v dnsmasq >/dev/null || missing+=(dnsmasq-base)
if [ "${#missing[@]}" -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi

# the vCenter simulator (stubs/vcsim), built offline from Debian's govmomi sources
[ -x "$root/stubs/vcsim/vcsim" ] || (cd "$root/stubs/vcsim" && GO111MODULE=off GOPATH=/usr/share/gocode GOPROXY=off \
    GOCACHE="$root/.ci/tmp/gocache" go build -o vcsim .)

# test CA (made once) and a server certificate for 127.0.0.1/localhost signed by it
ca="$GARTATRO_TEST_CA_DIR"
mkdir -p "$ca"
if [ ! -s "$ca/ca.key" ] || [ ! -s "$ca/ca.crt" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=GartaTro Test CA" \
        -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" \
        -keyout "$ca/ca.key" -out "$ca/ca.crt" 2>/dev/null
    rm -f "$ca/server.crt"
fi
if [ ! -s "$ca/server.crt" ] || [ ! -s "$ca/server.key" ]; then
    openssl req -new -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout "$ca/server.key" -out "$ca/server.csr" 2>/dev/null
    printf 'basicConstraints=CA:FALSE\nkeyUsage=digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth\nsubjectAltName=IP:127.0.0.1,DNS:localhost\n' > "$ca/server.ext"
    openssl x509 -req -in "$ca/server.csr" -CA "$ca/ca.crt" -CAkey "$ca/ca.key" -CAcreateserial -days 825 \
        -extfile "$ca/server.ext" -out "$ca/server.crt" 2>/dev/null
    rm -f "$ca/server.csr" "$ca/server.ext"
fi
cat /etc/ssl/certs/ca-certificates.crt "$ca/ca.crt" > "$SSL_CERT_FILE"

# users: a password user with bash who may sudo with its password, and a device user
for user in "$GARTATRO_SSH_USER" "$GARTATRO_SSHDEV_USER"; do
    id -u "$user" >/dev/null 2>&1 || useradd -m -s /bin/bash "$user"
    [ "$(getent passwd "$user" | cut -d: -f7)" = /bin/bash ] || usermod -s /bin/bash "$user"
done
id -nG "$GARTATRO_SSH_USER" | grep -qw sudo || usermod -aG sudo "$GARTATRO_SSH_USER"
printf '%s:%s\n%s:%s\n' "$GARTATRO_SSH_USER" "$GARTATRO_SSH_PASSWORD" \
    "$GARTATRO_SSHDEV_USER" "$GARTATRO_SSHDEV_PASSWORD" | chpasswd
devhome="$(getent passwd "$GARTATRO_SSHDEV_USER" | cut -d: -f6)"
mkdir -p "$devhome/fixtures"
: > "$GARTATRO_SSHDEV_FIXTURES_FILE"   # no stale fixture folder from an earlier run

# the device's answer script runs as root through sudo, so fixtures anywhere (tests' own folders) can be read
lib=/usr/local/lib/gartatro-standins
install -D -m 755 "$root/stubs/ssh-device/answer" "$lib/answer"
cat > /etc/sudoers.d/gartatro-standins <<SUDO
Defaults:$GARTATRO_SSHDEV_USER env_keep += "SSH_ORIGINAL_COMMAND", !lecture
$GARTATRO_SSHDEV_USER ALL=(root) NOPASSWD: $lib/answer
SUDO
chmod 440 /etc/sudoers.d/gartatro-standins
visudo -cq

# sshd on 127.0.0.1:22 with password login (its own config; restarted when it runs already)
cat > /etc/ssh/gartatro_sshd_config <<SSHD
Port $GARTATRO_SSH_PORT
ListenAddress $GARTATRO_SSH_HOST
HostKey /etc/ssh/ssh_host_ed25519_key
HostKey /etc/ssh/ssh_host_ecdsa_key
HostKey /etc/ssh/ssh_host_rsa_key
PidFile /run/gartatro-sshd.pid
UsePAM no
PasswordAuthentication yes
KbdInteractiveAuthentication no
PermitRootLogin no
MaxStartups 100
MaxSessions 50
Subsystem sftp internal-sftp
Match User $GARTATRO_SSHDEV_USER
    ForceCommand sudo -n $lib/answer
    AllowTcpForwarding no
    X11Forwarding no
SSHD
ssh-keygen -A >/dev/null
mkdir -p /run/sshd && chmod 755 /run/sshd
/usr/sbin/sshd -t -f /etc/ssh/gartatro_sshd_config
if [ -s /run/gartatro-sshd.pid ] && kill -0 "$(cat /run/gartatro-sshd.pid)" 2>/dev/null; then
    kill "$(cat /run/gartatro-sshd.pid)"
    for _ in $(seq 50); do kill -0 "$(cat /run/gartatro-sshd.pid 2>/dev/null)" 2>/dev/null || break; sleep 0.1; done
fi
/usr/sbin/sshd -f /etc/ssh/gartatro_sshd_config
for _ in $(seq 50); do (exec 3<>/dev/tcp/$GARTATRO_SSH_HOST/$GARTATRO_SSH_PORT) 2>/dev/null && break; sleep 0.1; done
(exec 3<>/dev/tcp/$GARTATRO_SSH_HOST/$GARTATRO_SSH_PORT) 2>/dev/null
echo "stand-ins ready: sshd on $GARTATRO_SSH_HOST:$GARTATRO_SSH_PORT, test CA in $GARTATRO_TEST_CA_DIR"
