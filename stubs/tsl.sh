#!/usr/bin/env bash
# Stand-in for the EU trusted lists server: writes into stubs/data (made by pki.sh) the EU list of
# trusted lists (eu-lotl.xml) pointing at itself and at the Polish list (pl-tsl.xml), which lists the
# test CA as a granted qualified CA service (with its CRL at http://127.0.0.1:8180/ca.crl) and the
# test TSA as a qualified time-stamping service; both are ETSI TS 119 612 lists signed with
# xmlsec1 under tsl.key/tsl.crt. eu-lotl-expired.xml is the same LOTL, correctly signed, whose
# NextUpdate has passed; eu-lotl-forged.xml is the LOTL altered after signing. Run again, it writes
# the lists anew with fresh dates.
# With a program config file as argument (CyvoDor.exe.config), it also points that config's LOTL
# address (the setting UrlLOTL) at the stand-in.
set -e
here=$(cd "$(dirname "$0")" && pwd)
config=${1:+$(realpath "$1")}
cd "$here/data"
http=http://127.0.0.1:8180
ns=http://uri.etsi.org/TrstSvc
b64() { sed '1d;$d' "$1" | tr -d '\n'; }
when() { date -u -d "$1" +%Y-%m-%dT%H:%M:%SZ; }
address() { # element
  echo "<$1><PostalAddresses><PostalAddress xml:lang=\"en\"><StreetAddress>ul. Testowa 1</StreetAddress><Locality>Katowice</Locality><PostalCode>40-001</PostalCode><CountryName>PL</CountryName></PostalAddress></PostalAddresses><ElectronicAddress><URI xml:lang=\"en\">mailto:tsl@example.test</URI></ElectronicAddress></$1>"
}
pointer() { # location tsltype territory
  echo "<OtherTSLPointer><ServiceDigitalIdentities><ServiceDigitalIdentity><DigitalId><X509Certificate>$(b64 tsl.crt)</X509Certificate></DigitalId></ServiceDigitalIdentity></ServiceDigitalIdentities><TSLLocation>$1</TSLLocation><AdditionalInformation><OtherInformation><TSLType>$ns/TrustedList/TSLType/$2</TSLType></OtherInformation><OtherInformation><SchemeOperatorName><Name xml:lang=\"en\">Test $3 scheme operator</Name></SchemeOperatorName></OtherInformation><OtherInformation><SchemeTerritory>$3</SchemeTerritory></OtherInformation><OtherInformation><ns3:MimeType>application/vnd.etsi.tsl+xml</ns3:MimeType></OtherInformation></AdditionalInformation></OtherTSLPointer>"
}
service() { # type name cert supply-points
  echo "<TSPService><ServiceInformation><ServiceTypeIdentifier>$ns/Svctype/$1</ServiceTypeIdentifier><ServiceName><Name xml:lang=\"en\">$2</Name></ServiceName><ServiceDigitalIdentity><DigitalId><X509Certificate>$(b64 "$3")</X509Certificate></DigitalId></ServiceDigitalIdentity><ServiceStatus>$ns/TrustedList/Svcstatus/granted</ServiceStatus><StatusStartingTime>2016-07-01T00:00:00Z</StatusStartingTime>$4</ServiceInformation></TSPService>"
}
list() { # out tsltype territory issued next-update pointers providers
  cat > "$1.in" <<XML
<?xml version="1.0" encoding="UTF-8"?>
<TrustServiceStatusList xmlns="http://uri.etsi.org/02231/v2#" xmlns:ns3="http://uri.etsi.org/02231/v2/additionaltypes#" Id="TrustServiceStatusList" TSLTag="http://uri.etsi.org/19612/TSLTag">
<SchemeInformation>
<TSLVersionIdentifier>5</TSLVersionIdentifier>
<TSLSequenceNumber>1</TSLSequenceNumber>
<TSLType>$ns/TrustedList/TSLType/$2</TSLType>
<SchemeOperatorName><Name xml:lang="en">Test $3 scheme operator</Name></SchemeOperatorName>
$(address SchemeOperatorAddress)
<SchemeName><Name xml:lang="en">$3: test trusted list</Name></SchemeName>
<SchemeInformationURI><URI xml:lang="en">$http/</URI></SchemeInformationURI>
<StatusDeterminationApproach>$ns/TrustedList/StatusDetn/$([ $3 = EU ] && echo EUlistofthelists || echo EUappropriate)</StatusDeterminationApproach>
<SchemeTypeCommunityRules><URI xml:lang="en">$ns/TrustedList/schemerules/EUcommon</URI></SchemeTypeCommunityRules>
<SchemeTerritory>$3</SchemeTerritory>
<PolicyOrLegalNotice><TSLLegalNotice xml:lang="en">A test list, trusted by nothing but the tests.</TSLLegalNotice></PolicyOrLegalNotice>
<HistoricalInformationPeriod>65535</HistoricalInformationPeriod>
<PointersToOtherTSL>$6</PointersToOtherTSL>
<ListIssueDateTime>$(when "$4")</ListIssueDateTime>
<NextUpdate><dateTime>$(when "$5")</dateTime></NextUpdate>
<DistributionPoints><URI>$http/$1</URI></DistributionPoints>
</SchemeInformation>$7
<ds:Signature xmlns:ds="http://www.w3.org/2000/09/xmldsig#" Id="signature"><ds:SignedInfo><ds:CanonicalizationMethod Algorithm="http://www.w3.org/2001/10/xml-exc-c14n#"/><ds:SignatureMethod Algorithm="http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"/><ds:Reference URI=""><ds:Transforms><ds:Transform Algorithm="http://www.w3.org/2000/09/xmldsig#enveloped-signature"/><ds:Transform Algorithm="http://www.w3.org/2001/10/xml-exc-c14n#"/></ds:Transforms><ds:DigestMethod Algorithm="http://www.w3.org/2001/04/xmlenc#sha256"/><ds:DigestValue/></ds:Reference></ds:SignedInfo><ds:SignatureValue/><ds:KeyInfo><ds:X509Data><ds:X509Certificate/></ds:X509Data></ds:KeyInfo></ds:Signature>
</TrustServiceStatusList>
XML
  xmlsec1 --sign --privkey-pem tsl.key,tsl.crt --output "$1.new" "$1.in"
  rm "$1.in" && mv "$1.new" "$1"
}
pointers="$(pointer $http/eu-lotl.xml EUlistofthelists EU)$(pointer $http/pl-tsl.xml EUgeneric PL)"
list eu-lotl.xml EUlistofthelists EU "-1 day" "+180 days" "$pointers"
list eu-lotl-expired.xml EUlistofthelists EU "-200 days" "-20 days" "$pointers"
sed "s/Test EU scheme operator/Forged EU scheme operator/" eu-lotl.xml > eu-lotl-forged.new && mv eu-lotl-forged.new eu-lotl-forged.xml
list pl-tsl.xml EUgeneric PL "-1 day" "+180 days" "$(pointer $http/eu-lotl.xml EUlistofthelists EU)" \
  "<TrustServiceProviderList><TrustServiceProvider><TSPInformation><TSPName><Name xml:lang=\"en\">Test Trust Services</Name></TSPName>$(address TSPAddress)<TSPInformationURI><URI xml:lang=\"en\">$http/</URI></TSPInformationURI></TSPInformation><TSPServices>$(service CA/QC 'Test Qualified CA' ca.crt "<ServiceSupplyPoints><ServiceSupplyPoint>$http/ca.crl</ServiceSupplyPoint></ServiceSupplyPoints>")$(service TSA/QTST 'Test TSA' tsa.crt)</TSPServices></TrustServiceProvider></TrustServiceProviderList>"
if [ -n "$config" ]; then
  sed -i "/name=\"UrlLOTL\"/,/<\/value>/ s#<value>.*</value>#<value>$http/eu-lotl.xml</value>#" "$config"
fi
