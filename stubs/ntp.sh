#!/usr/bin/env bash
# Stands in for the NTP servers of the program's list: chronyd on 127.0.0.1 (chrony.conf, started by
# services.sh). Given the built CyvoDor.exe.config, points each server of its NtpServers setting at it,
# so the index of the server chosen on the settings tab keeps its place.
set -e
if [ -n "$1" ]; then
  sed -i "/name=\"NtpServers\"/,/<\/value>/ s#<string>.*</string>#<string>127.0.0.1</string>#" "$1"
fi
