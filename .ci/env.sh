# Source this file (`source .ci/env.sh`) to get the environment the tests read: the test CA made by
# .ci/standins.sh and the SSH stand-in's host, users and passwords. .ci/run sources it before `dotnet test`.
# It only sets variables; run `bash .ci/standins.sh` as root once first to make the CA and start sshd.
_gartatro_root="$(cd "$(dirname "${BASH_SOURCE[0]:-$0}")/.." && pwd)"

# Test CA (openssl): ca.crt/ca.key sign the stand-ins' server certificates; server.crt/server.key name
# 127.0.0.1 and localhost; bundle.crt = the system bundle + ca.crt. .NET on Linux reads SSL_CERT_FILE
# when a process starts, so clients with no option to skip certificate checks trust the stand-ins.
export GARTATRO_TEST_CA_DIR="$_gartatro_root/.ci/tmp/ca"
export GARTATRO_TEST_CA_CERT="$GARTATRO_TEST_CA_DIR/ca.crt"
export GARTATRO_TEST_CA_KEY="$GARTATRO_TEST_CA_DIR/ca.key"
export GARTATRO_TEST_SERVER_CERT="$GARTATRO_TEST_CA_DIR/server.crt"
export GARTATRO_TEST_SERVER_KEY="$GARTATRO_TEST_CA_DIR/server.key"
export SSL_CERT_FILE="$GARTATRO_TEST_CA_DIR/bundle.crt"

# SSH stand-ins: Debian's openssh-server on 127.0.0.1:22.
# GARTATRO_SSH_USER: password login, bash, may sudo with its password.
# GARTATRO_SSHDEV_USER: a device whose every command is answered by stubs/ssh-device/answer from the
# fixture folder whose path is written in GARTATRO_SSHDEV_FIXTURES_FILE.
export GARTATRO_SSH_HOST=127.0.0.1
export GARTATRO_SSH_PORT=22
export GARTATRO_SSH_USER=gartatro
export GARTATRO_SSH_PASSWORD=GartaTro-Test-1
export GARTATRO_SSHDEV_USER=gartatro-dev
export GARTATRO_SSHDEV_PASSWORD=GartaTro-Dev-1
export GARTATRO_SSHDEV_FIXTURES_FILE=/home/gartatro-dev/fixtures-dir
unset _gartatro_root
