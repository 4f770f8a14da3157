/*
 * Tests the display texts the certificate dialog relies on: the serial number as a decimal string
 * and each extension's formatted text. Test certificates come from the shared Pki fixtures or from
 * Made, which writes an openssl config to the temp folder, has openssl sign a self-signed
 * certificate with the signer key, loads it and deletes both files. Shown then keys every
 * extension's Format output by its OID string, so each assertion picks the extension it checks,
 * such as key usage, certificate policies, CRL distribution points or qcStatements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Cryptography2.Certificates;
using Xunit;

namespace CyvoDor.Tests
{
    /// <summary>
    /// What the certificate dialog shows: the decimal serial and each extension's Format, as CertificateDialog takes them.
    /// </summary>
    public class CertificateDetailsTests
    {
        /// <summary>
        /// A certificate made by openssl with the signer's key, the given serial and the extensions of an openssl section.
        /// </summary>
        static Certificate Made(string serial, string extensions)
        {
            // A GUID in the name keeps parallel tests and repeated runs from sharing files.
            string file = Path.Combine(Path.GetTempPath(), "cyvodor-" + Guid.NewGuid().ToString("N"));
            // openssl req needs a [req] section naming a distinguished_name section even though
            // -subj gives the subject; the caller's text becomes section x, which -extensions x
            // applies.
            File.WriteAllText(file + ".cnf", "[req]\ndistinguished_name = dn\n[dn]\n[x]\n" + extensions);
            // -x509 makes req write a self-signed certificate instead of a request, and
            // -set_serial accepts a 0x hex value, which lets tests set serials longer than eight
            // bytes.
            Pki.Run("openssl", string.Format("req -new -x509 -key {0} -subj /CN=Test -set_serial {1} -config {2}.cnf -extensions x -outform DER -out {2}.cer", Pki.Path("signer.key"), serial, file));
            Certificate certificate = new Certificate(new X509Certificate2(file + ".cer"));
            File.Delete(file + ".cnf");
            File.Delete(file + ".cer");
            return certificate;
        }

        static Dictionary<string, string> Shown(Certificate certificate, bool multiLine)
        {
            Dictionary<string, string> shown = new Dictionary<string, string>();
            foreach (X509Extension extension in certificate.Extensions)
                shown[extension.Oid.Value] = new Extension(extension).Format(multiLine);
            return shown;
        }

        /// <summary>
        /// Twelve-byte serials exceed a 64-bit integer. The first one's top byte has its high bit
        /// set, so DER stores it with a leading zero byte to stay positive, and the expected text
        /// is that positive number.
        /// </summary>
        [Theory]
        [InlineData("0xFF00FF00FF00FF00FF00FF00", "78919881726271091143763623680")]
        [InlineData("0x0DE0B6B3A5143F920DE0B6B3", "4294967295833436710317897395")]
        public void SerialNumbersLongerThanEightBytesPrintInDecimal(string serial, string expected)
        {
            // Any extension line would do here; only SerialNumberInteger is asserted.
            Assert.Equal(expected, Made(serial, "subjectKeyIdentifier = hash\n").SerialNumberInteger);
        }

        [Fact]
        public void TheSignersExtensionsShowTheirValues()
        {
            Certificate signer = new Certificate(Pki.Certificate("signer"));
            // multiLine true gives the newline layout asserted below, indenting each nesting level
            // by three more spaces.
            Dictionary<string, string> shown = Shown(signer, true);

            // StartsWith leaves whatever Format writes after the usage names unchecked.
            Assert.StartsWith("Digital Signature, Non-Repudiation", shown["2.5.29.15"]);
            Assert.Contains("1.3.6.1.5.5.7.3.4", shown["2.5.29.37"]);
            Assert.Equal("[1] Zasady certyfikatu:\n   Identyfikator zasad=1.2.616.1.113527.2.5.1.1\n[2] Zasady certyfikatu:\n   Identyfikator zasad=0.4.0.194112.1.2", shown["2.5.29.32"]);
            Assert.Equal("Oświadczenie wydawcy=Certyfikat jest certyfikatem kwalifikowanym", shown["1.3.6.1.5.5.7.1.3"]);
            // Compared as an object array, so CRLDistributionPoints must yield the URL strings
            // themselves, in order.
            Assert.Equal(new object[] { "http://127.0.0.1:8180/ca.crl" }, signer.CRLDistributionPoints.ToArray());
            Assert.Equal("[1] Punkt dystrybucji listy CRL:\n   Nazwa punktu dystrybucji:\n      Pełna nazwa:\n         URL=http://127.0.0.1:8180/ca.crl", shown["2.5.29.31"]);
            Extension access = new Extension(signer.Extensions["1.3.6.1.5.5.7.1.1"]);
            // The extension's Oid.FriendlyName is expected in Polish, as the dialog shows it.
            Assert.Equal("Dostęp do informacji o urzędach", access.Oid.FriendlyName);
            // With multiLine false the same parts run on one line, numbered items separated by
            // spaces and each access method followed by its OID in brackets.
            Assert.Equal("[1] Dostęp do informacji o urzędach: Metoda dostępu=Wystawca urzędu certyfikacji (1.3.6.1.5.5.7.48.2), Nazwa alternatywna: URL=http://127.0.0.1:8180/ca.crt [2] Dostęp do informacji o urzędach: Metoda dostępu=Protokół stanu certyfikatów online (1.3.6.1.5.5.7.48.1), Nazwa alternatywna: URL=http://127.0.0.1:8180/ocsp", access.Format(false));
            // The issuer name reads from the most specific part to the country, joined by commas
            // without spaces.
            Assert.Equal("CN=Test Qualified CA,O=Test Trust Services,C=PL", signer.RFC2253IssuerName);
        }

        [Fact]
        public void EveryCrlDistributionPointAndAQcStatementOfAnotherKindAreRead()
        {
            // Two distribution points, and qcStatements whose first statement has an OID and
            // INTEGER the formatter has no text for, placed ahead of the compliance statement.
            Certificate certificate = Made("1", "crlDistributionPoints = a, b\nqcStatements = ASN1:SEQUENCE:statements\n[a]\nfullname = URI:http://127.0.0.1:8180/a.crl\n[b]\nfullname = URI:http://127.0.0.1:8180/b.crl\n" +
                "[statements]\na = SEQUENCE:other\nb = SEQUENCE:compliance\n[other]\no = OID:1.2.3.4\nv = INTEGER:5\n[compliance]\no = OID:0.4.0.1862.1.1\n");
            Assert.Equal(new object[] { "http://127.0.0.1:8180/a.crl", "http://127.0.0.1:8180/b.crl" }, certificate.CRLDistributionPoints.ToArray());
            // Format runs on a task with a ten-second wait, so a parser that never returns on the
            // unfamiliar statement fails the test instead of hanging it.
            System.Threading.Tasks.Task<string> shown = System.Threading.Tasks.Task.Run(() => new Extension(certificate.Extensions["1.3.6.1.5.5.7.1.3"]).Format(false));
            Assert.True(shown.Wait(10000));
            // The unfamiliar statement adds nothing to the text; only the compliance statement
            // shows.
            Assert.Equal("Oświadczenie wydawcy=Certyfikat jest certyfikatem kwalifikowanym", shown.Result);
        }

        [Fact]
        public void PolicyQualifiersQcStatementsAndDirectoryAttributesShowTheirValues()
        {
            // Polish diacritics and an en dash check that the UTF8 explicit text round-trips
            // intact.
            string notice = "Certyfikat kwalifikowany wydany zgodnie z rozporządzeniem eIDAS; zasady stosowania i ograniczenia odpowiedzialności opisuje polityka – zażółć";
            Dictionary<string, string> shown = Shown(Made("1", @"certificatePolicies = @policy
2.5.29.9 = ASN1:SEQUENCE:attributes
qcStatements = ASN1:SEQUENCE:statements
[policy]
policyIdentifier = 1.2.616.1.113527.2.5.1.1
CPS.1 = http://127.0.0.1:8180/cps
userNotice.1 = @notice
[notice]
explicitText = UTF8:" + notice + @"
[attributes]
a = SEQUENCE:birth
b = SEQUENCE:place
c = SEQUENCE:gender
[birth]
o = OID:1.3.6.1.5.5.7.9.1
v = SET:birthDate
[birthDate]
v = GENERALIZEDTIME:19800101120000Z
[place]
o = OID:1.3.6.1.5.5.7.9.2
v = SET:placeName
[placeName]
v = FORMAT:UTF8,UTF8:Łódź
[gender]
o = OID:1.3.6.1.5.5.7.9.3
v = SET:genderLetter
[genderLetter]
v = PRINTABLESTRING:F
[statements]
a = SEQUENCE:compliance
b = SEQUENCE:device
c = SEQUENCE:retention
d = SEQUENCE:limit
e = SEQUENCE:role
f = SEQUENCE:pds
g = SEQUENCE:type
[compliance]
o = OID:0.4.0.1862.1.1
[device]
o = OID:0.4.0.1862.1.4
[retention]
o = OID:0.4.0.1862.1.3
v = INTEGER:20
[limit]
o = OID:0.4.0.1862.1.2
v = SEQUENCE:money
[money]
c = PRINTABLESTRING:PLN
a = INTEGER:5
e = INTEGER:4
[role]
o = OID:1.2.616.1.101.3.1.1.2
v = ENUMERATED:2
[pds]
o = OID:0.4.0.1862.1.5
v = SEQUENCE:locations
[locations]
l = SEQUENCE:location
[location]
u = IA5STRING:http://127.0.0.1:8180/pds
l = PRINTABLESTRING:pl
[type]
o = OID:0.4.0.1862.1.6
v = SEQUENCE:types
[types]
t = OID:0.4.0.1862.1.6.1
"), false);

            // Qualifiers are numbered as policy,qualifier: [1,2] is the user notice, the second
            // qualifier of the first policy.
            Assert.Equal("[1] Zasady certyfikatu: Identyfikator zasad=1.2.616.1.113527.2.5.1.1 [1,1] Informacje o kwalifikatorze zasad: Identyfikator kwalifikatora zasad=CPS Kwalifikator: http://127.0.0.1:8180/cps [1,2] Informacje o kwalifikatorze zasad: Identyfikator kwalifikatora zasad=Powiadomienie użytkownika Kwalifikator: Tekst uwagi=" + notice, shown["2.5.29.32"]);
            // The expected date uses the current culture's day, full month name and year, so the
            // test holds under any culture; the time part of the GeneralizedTime is not shown, and
            // PrintableString F shows as Kobieta.
            Assert.Equal("Data urodzenia=" + new DateTime(1980, 1, 1).ToString("dd MMMM yyyy") + " Miejsce urodzenia=Łódź Płeć=Kobieta", shown["2.5.29.9"]);
            // The shown order differs from the extension's order: disclosure locations come first,
            // then compliance, type, device, retention, role and limit. Retention 20 shows as 20
            // lat, role ENUMERATED 2 as its Polish name, and the limit is amount times ten to the
            // exponent, 5 × 10^4 = 50000, written before the currency code.
            Assert.Equal("Treść oświadczenia= http://127.0.0.1:8180/pds (pl); , Oświadczenie wydawcy=Certyfikat jest certyfikatem kwalifikowanym, Rodzaj certyfikatu=Certyfikat podpisu elektronicznego, Klucz prywatny podmiotu przechowywany jest w bezpiecznym urządzeniu, Okres przechowywania danych certyfikatu=20 lat, Podmiot występuje jako=Upoważniony przedstawiciel, Limit transakcji=50000PLN", shown["1.3.6.1.5.5.7.1.3"]);
        }
    }
}
