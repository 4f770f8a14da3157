#!/usr/bin/env bash
# Stands in for the update server: writes stubs/data/version.xml, the file the update check
# (setting checkUpdatesUri) reads the newest version from; served over HTTP on 127.0.0.1:8180.
# Usage: version.sh [VERSION]   (default 1.0.0.0, the program's own version)
set -e
here=$(cd "$(dirname "$0")" && pwd)
printf '<?xml version="1.0" encoding="utf-8"?>\n<application>\n  <version>%s</version>\n</application>\n' \
  "${1:-1.0.0.0}" > "$here/data/version.xml"
