#!/usr/bin/env bash
# Makes with openssl, in $1, a CA hierarchy for the certificate verification tests; $2 goes into
# every name, so that each run's CAs are its own. A root (root) issues a CA (ca) and the CAs
# ca-revoked, ca-hold (listed on root.crl) and ca-expired, each with a certificate (ca-*-user);
# ca issues good, revoked, unspecified (revoked with no reason) and hold (listed on ca.crl) and
# expired. A root of its own (rogue), which the tests do not trust, issues rogue-user. Each CA has
# a CRL (<ca>.crl); *-stale.crl are out of date.
set -e
mkdir -p "$1" && cd "$1"
tag=$2
cat > ca.cnf <<CNF
[root]
certificate = root.crt
private_key = root.key
database = root.txt
new_certs_dir = .
default_md = sha256
policy = any
unique_subject = no
rand_serial = yes
[ca]
certificate = ca.crt
private_key = ca.key
database = ca.txt
new_certs_dir = .
default_md = sha256
policy = any
unique_subject = no
rand_serial = yes
[any]
commonName = supplied
[ca_ext]
basicConstraints = critical, CA:true
keyUsage = critical, keyCertSign, cRLSign
subjectKeyIdentifier = hash
[user]
basicConstraints = CA:false
keyUsage = critical, digitalSignature, nonRepudiation
CNF
: > root.txt && : > ca.txt && : > rogue.txt
sed -n "/^\[root\]/,/^rand_serial/p" ca.cnf | sed "s/root/rogue/" >> ca.cnf
req() { openssl req -new -newkey rsa:2048 -nodes -keyout "$1.key" -subj "/CN=$1 $tag" -out "$1.csr" 2>/dev/null; }
issue() { # name issuer extension [from to]
  req "$1"
  openssl ca -batch -config ca.cnf -name "$2" -extensions "$3" -in "$1.csr" -out "$1.crt" -notext \
    -startdate "${4:-$(date -u -d '-1 day' +%Y%m%d%H%M%SZ)}" -enddate "${5:-$(date -u -d '+1 year' +%Y%m%d%H%M%SZ)}" 2>/dev/null
  openssl x509 -in "$1.crt" -outform DER -out "$1.cer"
}
crl() { # issuer file [from to]
  openssl ca -batch -config ca.cnf -name "$1" -gencrl -out "$2.pem" -crl_lastupdate "${3:-$(date -u -d '-1 hour' +%Y%m%d%H%M%SZ)}" \
    -crl_nextupdate "${4:-$(date -u -d '+30 days' +%Y%m%d%H%M%SZ)}" 2>/dev/null
  openssl crl -in "$2.pem" -outform DER -out "$2"
}
for r in root rogue; do
  req $r
  openssl x509 -req -in $r.csr -signkey $r.key -days 3650 -sha256 -extfile ca.cnf -extensions ca_ext -out $r.crt 2>/dev/null
  openssl x509 -in $r.crt -outform DER -out $r.cer
done
issue rogue-user rogue user
issue ca root ca_ext
issue ca-revoked root ca_ext
issue ca-hold root ca_ext
issue ca-expired root ca_ext 20200101000000Z 20210101000000Z
for c in revoked hold expired; do
  sed "s/^\[ca\]/[ca-$c]/; s/ca\.\(crt\|key\|txt\)/ca-$c.\1/" ca.cnf | sed -n "/^\[ca-$c\]/,/^rand_serial/p" >> ca.cnf
  : > "ca-$c.txt"
  issue "ca-$c-user" "ca-$c" user
done
issue good ca user
issue revoked ca user
issue hold ca user
issue unspecified ca user
issue expired ca user 20200101000000Z 20210101000000Z
openssl ca -config ca.cnf -name ca -revoke revoked.crt -crl_reason keyCompromise 2>/dev/null
openssl ca -config ca.cnf -name ca -revoke unspecified.crt 2>/dev/null
openssl ca -config ca.cnf -name ca -revoke hold.crt -crl_hold holdInstructionReject 2>/dev/null
openssl ca -config ca.cnf -name root -revoke ca-revoked.crt -crl_reason keyCompromise 2>/dev/null
openssl ca -config ca.cnf -name root -revoke ca-hold.crt -crl_hold holdInstructionReject 2>/dev/null
crl ca ca.crl
crl root root.crl
crl rogue rogue.crl
for c in revoked hold expired; do crl "ca-$c" "ca-$c.crl"; done
crl ca ca-stale.crl 20200101000000Z 20200201000000Z
crl root root-stale.crl 20200101000000Z 20200201000000Z
