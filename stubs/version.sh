#!/usr/bin/env bash
# Stands in for the update server: writes stubs/data/version.xml, the file the update check reads the
# newest version from, served over HTTP on 127.0.0.1:8180; given the built CyvoDor.exe.config, points
# its UrlUpdates setting at it. VERSION=2.0.0.0 serves another version (default 1.0.0.0, the program's).
set -e
here=$(cd "$(dirname "$0")" && pwd)
printf '<?xml version="1.0" encoding="utf-8"?>\n<application>\n  <version>%s</version>\n</application>\n' \
  "${VERSION:-1.0.0.0}" > "$here/data/version.xml"
if [ -n "$1" ]; then
  sed -i "/name=\"UrlUpdates\"/,/<\/value>/ s#<value>.*</value>#<value>http://127.0.0.1:8180/version.xml</value>#" "$1"
fi
