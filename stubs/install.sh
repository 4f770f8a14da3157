#!/usr/bin/env bash
# Installs what the build, the tests and the start need from Debian, then builds the stand-ins of stubs/.
set -e
need=()
for pair in mono:mono-devel xvfb-run:xvfb openssl:openssl python3:python3 chronyd:chrony xmlsec1:xmlsec1 xdg-open:xdg-utils; do
  command -v "${pair%%:*}" >/dev/null || need+=("${pair#*:}")
done
# what the native stand-ins (stubs/*.c, built by the build) compile with and read
for pair in gcc:gcc /usr/include/openssl/evp.h:libssl-dev /etc/mime.types:media-types \
    /usr/share/mime/generic-icons:shared-mime-info /usr/share/icons/Adwaita/index.theme:adwaita-icon-theme; do
  command -v "${pair%%:*}" >/dev/null || [ -e "${pair%%:*}" ] || need+=("${pair#*:}")
done
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}"
fi
bash "$(dirname "$0")/timezones.sh"
