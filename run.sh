#!/usr/bin/env bash
# Builds, starts and tests the RTGS portal on this machine.
#   ./run.sh setup   install what is missing, start PostgreSQL, create the database, the certificate, run folders
#   ./run.sh start   setup, build, start the stand-ins, fastcgi-mono-server4 and nginx on http://127.0.0.1:8080/
#   ./run.sh stop    stop what start started
#   ./run.sh test    setup on a fresh database, build, start, run the tests, stop; exits with the tests' status
set -euo pipefail

ROOT="$(cd "$(dirname "$0")" && pwd)"
RUN=/tmp/rtgsweb                     # web.config's folders point here
PORT=8080
FCGI_PORT=9000
DB=rtgsweb
DB_USER=rtgsweb
DB_PASS=rtgsweb
CERT_CN="RTGS Portal Test"
CERT_EXPIRY=2030-12-31                # the seeded CertificateExpiry (31/12/2030)
export MONO_IOMAP=all

log() { echo "run.sh: $*"; }

install_packages() {
    local missing=()
    command -v mono >/dev/null || missing+=(mono-complete)
    command -v fastcgi-mono-server4 >/dev/null || missing+=(mono-fastcgi-server4)
    command -v nginx >/dev/null || missing+=(nginx-light)
    [ -d /usr/lib/postgresql ] && ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1 || missing+=(postgresql)
    /usr/bin/python3 -c 'import pyftpdlib' 2>/dev/null || missing+=(python3-pyftpdlib)
    /usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null || missing+=(python3-aiosmtpd)
    command -v openssl >/dev/null || missing+=(openssl)
    if [ ${#missing[@]} -gt 0 ]; then
        log "installing ${missing[*]}"
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
    fi
}

start_postgres() {
    local ver
    ver=$(ls /usr/lib/postgresql | sort -n | tail -1)
    if ! pg_lsclusters -h | grep -q .; then
        pg_createcluster "$ver" main >/dev/null
    fi
    if ! pg_lsclusters -h | awk '{print $4}' | grep -q online; then
        pg_ctlcluster "$ver" main start
    fi
    for _ in $(seq 1 30); do
        su postgres -c "psql -qtAc 'select 1'" >/dev/null 2>&1 && return 0
        sleep 1
    done
    log "PostgreSQL did not start"; return 1
}

psql_admin() { su postgres -c "psql -v ON_ERROR_STOP=1 -qtA $*"; }

create_database() {
    local fresh=${1:-no}
    if ! psql_admin "-c \"select 1 from pg_roles where rolname='$DB_USER'\"" | grep -q 1; then
        psql_admin "-c \"create role $DB_USER login password '$DB_PASS'\""
    fi
    if [ "$fresh" = yes ]; then
        rm -rf "$ROOT"/stubs/cbs/App_Data          # the core-banking stand-in's balances start again
        rm -rf "$RUN"/outward "$RUN"/ftp "$RUN"/mail "$ROOT"/src/Files "$ROOT"/src/file  # and the files the site wrote
        psql_admin "-c \"drop database if exists $DB with (force)\""
    fi
    if ! psql_admin "-c \"select 1 from pg_database where datname='$DB'\"" | grep -q 1; then
        psql_admin "-c \"create database $DB owner $DB_USER\""
        for f in "$ROOT"/db/schema.sql "$ROOT"/db/seed.sql; do
            [ -f "$f" ] || continue
            log "applying $(basename "$f")"
            PGPASSWORD=$DB_PASS psql -v ON_ERROR_STOP=1 -q -h 127.0.0.1 -U $DB_USER -d $DB -f "$f" >/dev/null
        done
    fi
}

make_folders() {
    mkdir -p "$RUN"/outward/complete "$RUN"/outward/Error "$RUN"/temp/media "$RUN"/log "$RUN"/ftp/in "$RUN"/mail/cur "$RUN"/mail/new "$RUN"/mail/tmp
    mkdir -p "$ROOT"/src/ImgTempFolder "$ROOT"/src/file/Inward
}

# The signing certificate: self-signed, exportable key, in Mono's CurrentUser/My store; CN and expiry match
# the seeded settings (CertificateCn, CertificateExpiry).
make_certificate() {
    if certmgr -list -c My 2>/dev/null | grep -A2 "CN=$CERT_CN" | grep -q "Valid Until: *${CERT_EXPIRY:5:2}/${CERT_EXPIRY:8:2}/${CERT_EXPIRY:0:4}"; then return 0; fi
    local dir="$RUN"/cert
    mkdir -p "$dir"
    local days=$(( ($(date -ud "$CERT_EXPIRY 23:59:59" +%s) - $(date -u +%s)) / 86400 ))
    openssl req -x509 -newkey rsa:2048 -sha256 -nodes -days "$days" -subj "/CN=$CERT_CN" \
        -keyout "$dir"/key.pem -out "$dir"/cert.pem >/dev/null 2>&1
    openssl pkcs12 -export -in "$dir"/cert.pem -inkey "$dir"/key.pem -out "$dir"/cert.pfx -passout pass:rtgs -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 >/dev/null 2>&1
    certmgr -importKey -c -p rtgs My "$dir"/cert.pfx >/dev/null
    openssl x509 -outform der -in "$dir"/cert.pem -out "$dir"/cert.cer
    certmgr -add -c My "$dir"/cert.cer >/dev/null
}

setup() {
    install_packages
    start_postgres
    create_database "${1:-no}"
    make_folders
    make_certificate
}

build() {
    log "building"
    dotnet build "$ROOT"/src/RtgsWeb.csproj -nologo -v q -clp:ErrorsOnly
}

start_standins() {
    cd "$RUN"
    nohup /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -u rtgs -P rtgs -d "$RUN"/ftp -w >"$RUN"/log/ftp.log 2>&1 &
    echo $! >"$RUN"/ftp.pid
    nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$RUN"/mail >"$RUN"/log/smtp.log 2>&1 &
    echo $! >"$RUN"/smtp.pid
    cd "$ROOT"
}

write_nginx_conf() {
    cat >"$RUN"/nginx.conf <<EOF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/log/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $RUN/log/nginx-access.log;
    client_body_temp_path $RUN/nginx-body;
    fastcgi_temp_path $RUN/nginx-fastcgi;
    proxy_temp_path $RUN/nginx-proxy;
    uwsgi_temp_path $RUN/nginx-uwsgi;
    scgi_temp_path $RUN/nginx-scgi;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/src;
        location ~* ^/(bin|obj|App_Data)/ { return 404; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_index Default.aspx;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
EOF
}

wait_for_site() {
    for _ in $(seq 1 120); do
        if curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/Default.aspx" | grep -q '^[23]'; then return 0; fi
        sleep 1
    done
    log "the site did not answer"; return 1
}

start() {
    stop >/dev/null 2>&1 || true
    setup "${1:-no}"
    build
    start_standins
    # Mono's config with the legacy unhandled-exception policy: an exception on the finalizer thread (the OleDb
    # connection of the .mdb import throws there, OleDb is not implemented) no longer ends the host and every session.
    sed 's#</configuration>#<legacyUnhandledExceptionPolicy enabled="1"/></configuration>#' /etc/mono/config >"$RUN"/mono.config
    MONO_OPTIONS="--config $RUN/mono.config" nohup fastcgi-mono-server4 "/applications=/:$ROOT/src/,/cbs:$ROOT/stubs/cbs/" "/socket=tcp:127.0.0.1:$FCGI_PORT" \
        /printlog=false /loglevels=Standard "/logfile=$RUN/log/fastcgi.log" >"$RUN"/log/fastcgi.out 2>&1 &
    echo $! >"$RUN"/fastcgi.pid
    write_nginx_conf
    nginx -c "$RUN"/nginx.conf -p "$RUN"
    wait_for_site
    log "the site runs at http://127.0.0.1:$PORT/  (sign in: see README.md)"
}

stop() {
    [ -f "$RUN"/nginx.pid ] && nginx -c "$RUN"/nginx.conf -p "$RUN" -s stop 2>/dev/null || true
    for p in fastcgi ftp smtp; do
        if [ -f "$RUN/$p.pid" ]; then
            kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true
            rm -f "$RUN/$p.pid"
        fi
    done
    rm -f "$RUN"/nginx.pid
    log "stopped"
}

run_tests() {
    start yes
    local status=0
    dotnet test "$ROOT"/tests/RtgsWeb.Tests -nologo || status=$?
    stop
    return $status
}

case "${1:-}" in
    setup) setup ;;
    start) start ;;
    stop) stop ;;
    test) run_tests ;;
    *) echo "usage: $0 setup|start|stop|test" >&2; exit 2 ;;
esac
