#!/usr/bin/env bash
# Stands in for the Windows registry's time-zone data that TimeZoneConverter reads: writes into
# Mono's registry (HKLM lives in ${MONO_REGISTRY_PATH:-/etc/mono/registry}) the TZI value of
# HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Time Zones\Central European Standard Time, as
# Windows holds it: bias -60 min, standard bias 0, daylight bias -60 min, standard time from the
# last Sunday of October 03:00, daylight time from the last Sunday of March 02:00 (the EU rule).
set -e
key="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/microsoft/windows nt/currentversion/time zones/central european standard time"
grep -qs '"TZI"' "$key/values.xml" && exit 0
# bias, standardBias, daylightBias (int32), standardDate, daylightDate (SYSTEMTIME: year, month,
# day of week, week of month (5 = last), hour, minute, second, milliseconds), little-endian
tzi=$(printf '\xc4\xff\xff\xff\x00\x00\x00\x00\xc4\xff\xff\xff\x00\x00\x0a\x00\x00\x00\x05\x00\x03\x00\x00\x00\x00\x00\x00\x00\x00\x00\x03\x00\x00\x00\x05\x00\x02\x00\x00\x00\x00\x00\x00\x00' | base64 -w0)
mkdir -p "$key"
printf '<values>\n<value name="TZI"\ntype="bytearray">%s</value>\n</values>\n' "$tzi" > "$key/values.xml"
