#!/usr/bin/env bash
# Starts, in the background, the local services that stand in for the outside ones, each unless its
# port already answers: the files of stubs/data over HTTP on 127.0.0.1:8180; NTP on 127.0.0.1:123 (chronyd);
# the RFC 3161 TSA on 127.0.0.1:8318.
set -e
here=$(cd "$(dirname "$0")" && pwd)
bash "$here/pki.sh"
bash "$here/version.sh"
bash "$here/tsl.sh"
listening() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
if ! listening 8180; then
  nohup python3 -m http.server --bind 127.0.0.1 --directory "$here/data" 8180 >/dev/null 2>&1 &
fi
if ! listening 8318; then
  nohup python3 "$here/tsa.py" 8318 >/dev/null 2>&1 &
fi
for i in $(seq 50); do listening 8180 && break; sleep 0.1; done
if ! kill -0 "$(cat /tmp/cyvodor-chrony/chronyd.pid 2>/dev/null)" 2>/dev/null; then
  mkdir -p /tmp/cyvodor-chrony && chronyd -x -u root -f "$here/chrony.conf"
fi
for i in $(seq 50); do listening 8318 && break; sleep 0.1; done
