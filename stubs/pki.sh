#!/usr/bin/env bash
# Stand-in for the outside PKI: makes with openssl a test PKI for the local services and the tests,
# into stubs/data (or $1): a root CA listed as a qualified CA service (ca), a qualified signer with
# its key (signer.pfx, password "test"), a TSA certificate (tsa), the trusted lists' signing
# certificate (tsl), a CA that no list names (other-ca) with a certificate of its own (other), and
# the CA's CRL, published at http://127.0.0.1:8180/ca.crl.
set -e
out=${1:-$(cd "$(dirname "$0")" && pwd)/data}
[ -f "$out/done" ] && exit 0
mkdir -p "$out" && cd "$out"
http=http://127.0.0.1:8180
cat > ext.cnf <<CNF
[ca]
basicConstraints = critical, CA:true
keyUsage = critical, keyCertSign, cRLSign
subjectKeyIdentifier = hash
[signer]
basicConstraints = CA:false
keyUsage = critical, nonRepudiation, digitalSignature
extendedKeyUsage = emailProtection, clientAuth
certificatePolicies = 1.2.616.1.113527.2.5.1.1, 0.4.0.194112.1.2
crlDistributionPoints = URI:$http/ca.crl
authorityInfoAccess = caIssuers;URI:$http/ca.crt, OCSP;URI:$http/ocsp
qcStatements = DER:30:0a:30:08:06:06:04:00:8e:46:01:01
authorityKeyIdentifier = keyid
[tsa]
basicConstraints = CA:false
keyUsage = critical, digitalSignature, nonRepudiation
extendedKeyUsage = critical, timeStamping
crlDistributionPoints = URI:$http/ca.crl
[tsl]
basicConstraints = CA:false
keyUsage = critical, digitalSignature, nonRepudiation
extendedKeyUsage = 0.4.0.2231.3.0
[crl]
authorityKeyIdentifier = keyid
CNF
cert() { # name subject extension issuer days
  openssl req -new -newkey rsa:2048 -nodes -keyout "$1.key" -subj "$2" -out "$1.csr" 2>/dev/null
  if [ "$4" = self ]; then
    openssl x509 -req -in "$1.csr" -signkey "$1.key" -days "$5" -sha256 -extfile ext.cnf -extensions "$3" -set_serial 0x$(openssl rand -hex 12) -out "$1.crt" 2>/dev/null
  else
    openssl x509 -req -in "$1.csr" -CA "$4.crt" -CAkey "$4.key" -days "$5" -sha256 -extfile ext.cnf -extensions "$3" -set_serial 0x$(openssl rand -hex 12) -out "$1.crt" 2>/dev/null
  fi
  openssl x509 -in "$1.crt" -outform DER -out "$1.cer"
}
cert ca "/C=PL/O=Test Trust Services/CN=Test Qualified CA" ca self 3650
# Mono keeps an imported key's D, DP, DQ and qInv padded to full length, and its native store then
# refuses a key where one of them begins with a zero byte: the signer's key is made until none does.
full() {
  openssl rsa -in "$1.key" -traditional -outform DER 2>/dev/null | openssl asn1parse -inform DER |
    awk -F: '/INTEGER/ { l[++i] = length($NF) } END { exit !(l[4] == l[2] && l[7] == l[5] && l[8] == l[5] && l[9] == l[5]) }'
}
until cert signer "/C=PL/O=Test Company/CN=Jan Kowalski/serialNumber=PNOPL-80010112345" signer ca 730 && full signer; do :; done
cert tsa "/C=PL/O=Test Trust Services/CN=Test TSA" tsa ca 730
cert tsl "/C=PL/O=Test Trust Services/CN=Test TSL Signer" tsl ca 730
cert other-ca "/C=PL/O=Other/CN=Other CA" ca self 3650
cert other "/C=PL/O=Other/CN=Anna Nowak" signer other-ca 730
openssl pkcs12 -export -in signer.crt -inkey signer.key -passout pass:test -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -out signer.pfx
# the CA's CRL (empty), a day old, valid for thirty days
mkdir -p ca-db && : > ca-db/index.txt && echo 01 > ca-db/crlnumber
cat > ca.cnf <<CNF
[ca]
default_ca = ca_default
[ca_default]
database = $out/ca-db/index.txt
crlnumber = $out/ca-db/crlnumber
default_md = sha256
default_crl_days = 30
crl_extensions = crl
[crl]
authorityKeyIdentifier = keyid
CNF
openssl ca -config ca.cnf -gencrl -keyfile ca.key -cert ca.crt -out ca.crl.pem 2>/dev/null
openssl crl -in ca.crl.pem -outform DER -out ca.crl
touch done
