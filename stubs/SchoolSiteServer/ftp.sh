#!/bin/sh
# Stand-in for the school site's FTP upload folder that the MAUI app of 007_StudentApp writes
# homework replies and teachers' files into (App.UpLoadUrl): Debian's python3-pyftpdlib, run by
# Debian's own /usr/bin/python3, on 127.0.0.1 with one writable user. SchoolSiteServer hands the
# same folder out over HTTP at /files/<folder>/<name>.
# Settings: SCHOOLSITE_FTP_URL (its port is used; default ftp://127.0.0.1:2121/),
# SCHOOLSITE_FTP_USER / SCHOOLSITE_FTP_PASSWORD (default schoolapp / schoolapp),
# SCHOOLSITE_FTP_DIR (default /tmp/schoolsite-ftp).
set -e
URL="${SCHOOLSITE_FTP_URL:-ftp://127.0.0.1:2121/}"
PORT=$(printf '%s' "$URL" | sed -n 's#^ftp://[^/:]*:\([0-9][0-9]*\).*#\1#p')
PORT="${PORT:-21}"
FTP_USER="${SCHOOLSITE_FTP_USER:-schoolapp}"
FTP_PASSWORD="${SCHOOLSITE_FTP_PASSWORD:-schoolapp}"
DIR="${SCHOOLSITE_FTP_DIR:-/tmp/schoolsite-ftp}"

if ! /usr/bin/python3 -c 'import pyftpdlib' 2>/dev/null; then
    if [ "$(id -u)" = 0 ]; then SUDO=; else SUDO=sudo; fi
    $SUDO apt-get update
    $SUDO apt-get install -y python3-pyftpdlib
fi

# The folders the pages upload into (App.UpLoadUrl + folder + "/" + file name).
for folder in Homework ClassActivity EducationContent OfficeShare Message Exam; do
    mkdir -p "$DIR/$folder"
done

exec /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p "$PORT" -u "$FTP_USER" -P "$FTP_PASSWORD" -d "$DIR" -w
