using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

using Cryptography2.BigInteger;
using Cryptography2.ASN;
using Cryptography2.CRLs;
using Cryptography2.eIDAS;
using Cryptography2.TSL;

namespace Cryptography2.Certificates
{
    /// <summary>
    /// Klasa X509Certificate2 rozszerzona o obsługę elementów linii zaufania
    /// </summary>
    public class Certificate : X509Certificate2
    {
        #region Zmienne

        private string[] knownDistinguishedNames = new string[] {"2.5.4.3", "CN",
                                                                "2.5.4.6", "C",
                                                                "2.5.4.7", "L",
                                                                "2.5.4.8", "ST",
                                                                "2.5.4.10", "O",
                                                                "2.5.4.11", "OU",
                                                                "2.5.4.9", "STREET",
                                                                "0.9.2342.19200300.100.1.25", "DC",
                                                                "0.9.2342.19200300.100.1.1", "UID" };

        #endregion Zmienne

        #region Konstruktory

        /// <summary>
        /// Konstruktor wymagający resursowego rzutowania
        /// </summary>
        /// <param name="certificate">Obiekt klasy X509Certificate2 lub X509Certificate</param>
        public Certificate(X509Certificate2 certificate) :
            base(certificate) { }

        #endregion Konstruktory

        #region Właściwości i metody

        /// <summary>
        /// Właściwość zwracająca obiekt klasy X509Certificate2
        /// </summary>
        public X509Certificate2 X509Certificate2
        {
            // Builds a separate X509Certificate2 of the same certificate, so callers get the base
            // type without this class's overridden members.
            get { return new X509Certificate2(this); }
        }

        /// <summary>
        /// Metoda zwracająca łańcuch kodowany szesnastkowo numeru seryjnego ceryfikatu klucza publicznego w kolejności - MSB pierwszy
        /// </summary>
        /// <returns>Numer seryjny certyfikatu klucza publicznego</returns>
        public override string GetSerialNumberString()
        {
            string serialNumberString = string.Empty;
            byte[] serialNumber = this.GetSerialNumber();

            // GetSerialNumber returns the bytes least significant first, so iterating backwards
            // gives MSB-first output. Example: bytes {0x01, 0x02} give "02 01".
            for (int index = serialNumber.Length - 1; index >= 0; index--)
                serialNumberString = string.Format("{0} {1:x2}", serialNumberString, serialNumber[index]);

            return serialNumberString.Trim();
        }

        /// <summary>
        /// Właściwość zwracająca łańcuch kodowany szesnastkowo numeru seryjnego ceryfikatu klucza publicznego w kolejności - MSB pierwszy
        /// </summary>
        public string SerialNumber
        {
            get { return GetSerialNumberString(); }
        }

        /// <summary>
        /// Metoda zwracająca łańcuch kodowany dziesiętnie numeru seryjnego ceryfikatu klucza publicznego w kolejności - MSB pierwszy
        /// </summary>
        /// <returns>Numer seryjny certyfikatu klucza publicznego</returns>
        public string GetSerialNumberIntegerString()
        {
            byte[] serialNumber = this.GetSerialNumber();
            sbyte[] value = new sbyte[serialNumber.Length];
            // Reverses the bytes into big-endian order and passes sign 1, so the serial is always
            // read as positive even when its top bit is set. Example: bytes {0x01, 0x02} become
            // 0x0201, giving "513".
            for (int i = 0; i < serialNumber.Length; i++)
                value[serialNumber.Length - i - 1] = (sbyte)serialNumber[i];

            BigInteger.BigInteger bigInteger = new BigInteger.BigInteger(1, value);

            return bigInteger.ToString(10).Trim();
        }

        /// <summary>
        /// Właściwość zwracająca łańcuch kodowany dziesiętnie numeru seryjnego ceryfikatu klucza publicznego w kolejności - MSB pierwszy
        /// </summary>
        public string SerialNumberInteger
        {
            get { return GetSerialNumberIntegerString(); }
        }

        /// <summary>
        /// Właściwość zwracająca informację o algorytmie i wielkości klucza publicznego certyfikatu
        /// </summary>
        public string PublicKeyInfo
        {
            // The key size comes from PublicKey.Key, so the key must be loadable for this property
            // to return a value.
            get { return string.Format("{0} ({1} bity)", this.PublicKey.Oid.FriendlyName, this.PublicKey.Key.KeySize.ToString()); }
        }

        /// <summary>
        /// Metoda sprawdzająca ważność certyfikatu w zadanej dacie
        /// </summary>
        /// <param name="dateTime">Data sprawdzenia ważności certyfikatu</param>
        /// <returns>True - certyfikat poza okresem ważności, false - certyfikat w okresie ważności</returns>
        public bool Expired(DateTime dateTime)
        {
            // Both bounds are inclusive, so a date equal to NotBefore or NotAfter counts as valid.
            // The bounds are converted to UTC, so dateTime must be given in UTC for the comparison
            // to be meaningful.
            return (dateTime < this.NotBefore.ToUniversalTime()) || (this.NotAfter.ToUniversalTime() < dateTime);
        }

        /// <summary>
        /// Metoda zwracająca datę ważności certyfikatu
        /// </summary>
        /// <returns>Data ważności certyfikatu</returns>
        public override string GetEffectiveDateString()
        {
            return this.NotBefore.ToString("dd MMMM yyyy");
        }

        /// <summary>
        /// Metoda zwracająca datę i czas ważności certyfikatu
        /// </summary>
        /// <returns>Data i czas ważności certyfikatu</returns>
        public string GetEffectiveDateTimeString()
        {
            return String.Format("{0} {1}", this.NotBefore.ToString("dd MMMM yyyy"), this.NotBefore.ToLongTimeString());
        }

        /// <summary>
        /// Metoda zwracająca datę wygaśnięcia ceryfikatu
        /// </summary>
        /// <returns>Data ważności certyfikatu</returns>
        public override string GetExpirationDateString()
        {
            return this.NotAfter.ToString("dd MMMM yyyy");
        }

        /// <summary>
        /// Metoda zwracająca datę i czas wygaśnięcia certyfikatu
        /// </summary>
        /// <returns>Data i czas ważności certyfikatu</returns>
        public string GetExpirationDateTimeString()
        {
            return String.Format("{0} {1}", this.NotAfter.ToString("dd MMMM yyyy"), this.NotAfter.ToLongTimeString());
        }

        /// <summary>
        /// Właściwość zwracająca LDAP-odpowiednik nazwy podmiotu wydającego certyfikat
        /// </summary>
        public string Issuer
        {
            get { return this.IssuerName.Name; }
        }

        /// <summary>
        /// Właściwość zwracająca obiekt klasy X500CertificateName reprezentujący nazwę podmiotu wydającego certyfikat
        /// </summary>
        public X500CertificateName IssuerName
        {
            // Wraps the base issuer name, which the Issuer property and IssuerCrls depend on.
            get { return new X500CertificateName(base.IssuerName); }
        }

        /// <summary>
        /// Właściwość zwracająca prostą nazwę podmiotu wydającego certyfikat
        /// </summary>
        public string IssuerSimpleName
        {
            get { return GetNameInfo(X509NameType.SimpleName, true).ToString(); }
        }

        /// <summary>
        /// Metoda zwracająca pojedynczą pozycję RDN
        /// </summary>
        /// <param name="oid">Kod oid Distinguished Name</param>
        /// <param name="value">Buffor z wartością</param>
        /// <returns>Łańcuch nazwy</returns>
        private string X509DistinguishedName(string oid, byte[] value)
        {
            // An empty or null OID, or a null value buffer, is rejected before lookup.
            if ((oid == string.Empty) || (oid == null) || (value == null))
                throw new ArgumentNullException();

            string x509DistinguishedName = String.Empty;
            int index = -1;
            // knownDistinguishedNames is a flat list of OID and short-name pairs, so the step is 2
            // and the matching short name is at i + 1.
            for (int i = 0; i < knownDistinguishedNames.Length; i += 2)
            {
                if (knownDistinguishedNames[i] == oid)
                {
                    index = i + 1;
                    break;
                }
            }

            if (index > -1)
            {
                x509DistinguishedName = string.Format("{0}={1}", knownDistinguishedNames[index], ASNProcessor.Utf8StringDecode(value));
            }
            else
            {
                x509DistinguishedName = string.Format("{0}=#", oid);

                for (int cindex = 0; cindex < value.Length; cindex++)
                    x509DistinguishedName += string.Format("{0:x2}", value[cindex]);
            }

            return x509DistinguishedName;
        }

        /// <summary>
        /// Metoda zwracająca nazwę wielordzennow Distinguished Name podmiotu wydającego certyfikat według rekomendacji RFC-2253
        /// </summary>
        /// <returns>Nazwa Distinguished Name podmiotu wydającego certyfikat</returns>
        private string GetRFC2253IssuerName(X500DistinguishedName issuerName)
        {
            if (issuerName == null)
               throw new ArgumentNullException();

            ArrayList x509DistinguishedNameList = new ArrayList();
            MemoryStream memoryStream = new MemoryStream();
            memoryStream.Write(issuerName.RawData, 0, issuerName.RawData.Length);
            memoryStream.Position = 0;

            long lengthSize = 0;
            int length = 0;
            byte[] value = null;

            // Expects the DER outer SEQUENCE (0x30). Each loop pass then reads one RDN: a set
            // header, an inner SEQUENCE, an OID (tag 0x06) and a value.
            byte tag = (byte)memoryStream.ReadByte();
            if (tag == 0x30)
                length = ASNProcessor.DataLengthDecode(memoryStream, ref lengthSize);

            string oid = String.Empty;
            tag = (byte)memoryStream.ReadByte();
            while (memoryStream.Position < memoryStream.Length)
            {
                length = ASNProcessor.DataLengthDecode(memoryStream, ref lengthSize);
                tag = (byte)memoryStream.ReadByte();
                
                if (tag == 0x30)
                    length = ASNProcessor.DataLengthDecode(memoryStream, ref lengthSize);
                
                tag = (byte)memoryStream.ReadByte();

                // Any attribute type not encoded as an OID closes the stream and throws
                // InvalidDataException.
                if (tag == 0x06)
                {
                    length = ASNProcessor.DataLengthDecode(memoryStream, ref lengthSize);
                    value = new byte[length + lengthSize + 1];
                    memoryStream.Position = (memoryStream.Position - lengthSize - 1);
                    memoryStream.Read(value, 0, value.Length);
                    oid = ASNProcessor.OidDecode(value);
                }
                else
                {
                    memoryStream.Close();
                    throw new InvalidDataException();
                }

                // The attribute value is read as a buffer without checking its tag, and
                // X509DistinguishedName decodes or hex-dumps it.
                tag = (byte)memoryStream.ReadByte();
                length = ASNProcessor.DataLengthDecode(memoryStream, ref lengthSize);
                value = new byte[length + lengthSize + 1];
                memoryStream.Position = (memoryStream.Position - lengthSize - 1);
                memoryStream.Read(value, 0, value.Length);
                x509DistinguishedNameList.Add(X509DistinguishedName(oid, value));
                tag = (byte)memoryStream.ReadByte();
            }

            StringBuilder rfc2253IssuerName = new StringBuilder();
            if (x509DistinguishedNameList.Count > 0)
            {
                // DER stores RDNs from the root downwards, while RFC 2253 writes them in reverse,
                // most specific first. Example: C=PL then O=X becomes "O=X,C=PL". An empty name
                // gives an empty string.
                for (int cindex = x509DistinguishedNameList.Count - 1; cindex >= 0; cindex--)
                {
                    rfc2253IssuerName.Append(x509DistinguishedNameList[cindex]);
                    if (cindex > 0) rfc2253IssuerName.Append(",");
                }
            }

            return rfc2253IssuerName.ToString();
        }

        /// <summary>
        /// Właściwość zwracająca nazwę wielordzennow Distinguished Name podmiotu wydającego certyfikat według rekomendacji RFC-2253
        /// </summary>
        public string RFC2253IssuerName
        {
            // Parses the raw DER of the base issuer name instead of using the Windows string form,
            // so the order and escaping follow this class's rules.
            get { return GetRFC2253IssuerName(base.IssuerName); }
        }

        /// <summary>
        /// Właściwość zwracająca łańcuch reprezentujący nazwę podmiotu
        /// </summary>
        public string Subject
        {
            get { return this.SubjectName.Name; }
        }

        /// <summary>
        /// Właściwość zwracająca prostą nazwę podmiotu wydającego certyfikat
        /// </summary>
        public string SubjectSimpleName
        {
            get { return GetNameInfo(X509NameType.SimpleName, false).ToString(); }
        }

        /// <summary>
        /// Właściwość zwracająca dwuliterowy kod kraju podmiotu certyfikatu zgodny z ETSI 319 412-1
        /// </summary>
        public string SubjecteIDASCountryAlfa2Code
        {
            get
            {
                string value = string.Empty;

                try
                {
                    // Takes the first "C=" in the upper-cased subject name and reads the two
                    // characters after it. Any exception, such as a name too short after the
                    // match, yields an empty string.
                    int index = this.SubjectName.Name.ToUpper().IndexOf("C=");
                    if (index > -1)
                    {
                        value = this.SubjectName.Name.ToUpper().Substring(index + 2, 2).Trim();
                        // The mapping list holds pairs, with the ISO 3166 code followed by its
                        // ETSI 119 612 form. A matched code is replaced by the next item, and an
                        // unmatched code is returned unchanged.
                        index = TSL.TSL.CountryAlfa2CodeISO3166ToETSI119612.IndexOf(value);
                        if (index > -1)
                            value = (TSL.TSL.CountryAlfa2CodeISO3166ToETSI119612.ToArray(typeof(string)) as string[])[index + 1];
                    }
                }
                catch { value = string.Empty; }

                return value;
            }
        }

        /// <summary>
        /// Właściwość zwracająca listę z punktami dystrybucji CRL wyciągniętych z certyfikatu
        /// </summary>
        public ArrayList CRLDistributionPoints
        {
            get
            {
                X509Extension crlDistributionPointsExtension = null;
                foreach (X509Extension extension in this.Extensions)
                {
                    if (extension.Oid.Value.Equals("2.5.29.31"))
                        crlDistributionPointsExtension = extension;
                }

                // A certificate without the extension yields an empty list rather than null.
                if (crlDistributionPointsExtension == null)
                    return (new ArrayList());

                return Extension.GetCRLDistributionPoint(crlDistributionPointsExtension.RawData);
            }
        }

        /// <summary>
        /// Metoda zwracająca wartość skrótu certyfikatu (odcisk palca) kodowany szesnastkowo o długości 160 bitów
        /// </summary>
        /// <returns>Wartość skrótu certyfikatu</returns>
        public override string GetCertHashString()
        {
            SHA1 sha1 = SHA1.Create();

            AsnEncodedData asnEncodedCertHash = new AsnEncodedData(sha1.ComputeHash(this.RawData));

            // The hash is wrapped in AsnEncodedData only to format its bytes as text.
            return asnEncodedCertHash.Format(true);
        }

        /// <summary>
        /// Właściwość zwracająca wartość skrótu certyfikatu (odcisk palca) kodowany szesnastkowo o długości 160 bitów
        /// </summary>
        public string Thumbprint
        {
            get { return GetCertHashString(); }
        }

        /// <summary>
        /// Właściwość zwracająca informację o wykorzystanym algorytmie szyfrującym
        /// </summary>
        public string ThumbprintInfo
        {
            get { return "SHA-1"; }
        }

        /// <summary>
        /// Metoda zwracająca wartość skrótu certyfikatu (odcisk palca) kodowana szesnastkowo o długości 256 bitów
        /// </summary>
        /// <returns>Wartość skrótu certyfikatu</returns>
        public string GetCertSha256HashString()
        {
            SHA256 sha256 = new SHA256CryptoServiceProvider();

            AsnEncodedData asnEncodedCertHash = new AsnEncodedData(sha256.ComputeHash(this.RawData));

            return asnEncodedCertHash.Format(true);
        }

        /// <summary>
        /// Właściwość zwracająca wartość skrótu certyfikatu (odcisk palca) kodowany szesnastkowo o długości 256 bitów
        /// </summary>
        public string ThumbprintSha256
        {
            get { return GetCertSha256HashString(); }
        }

        /// <summary>
        /// Właściwość zwracająca informację o wykorzystanym algorytmie szyfrującym
        /// </summary>
        public string ThumbprintInfoSha256
        {
            get { return "SHA-256"; }
        }

        /// <summary>
        /// Metoda zwracająca wartość skrótu certyfikatu (odcisk palca) kodowany szesnastkowo o długości 512 bitów
        /// </summary>
        /// <returns>Wartość skrótu certyfikatu</returns>
        public string GetCertSha512HashString()
        {
            SHA512 sha512 = new SHA512CryptoServiceProvider();

            AsnEncodedData asnEncodedCertHash = new AsnEncodedData(sha512.ComputeHash(this.RawData));

            return asnEncodedCertHash.Format(true);
        }

        /// <summary>
        /// Właściwość zwracająca wartość skrótu certyfikatu (odcisk palca) kodowany szesnastkowo o długości 512 bitów
        /// </summary>
        public string ThumbprintSha512
        {
            get { return GetCertSha512HashString(); }
        }

        /// <summary>
        /// Właściwość zwracająca informację o wykorzystanym algorytmie szyfrującym
        /// </summary>
        public string ThumbprintInfoSha512
        {
            get { return "SHA-512"; }
        }

        /// <summary>
        /// Metoda budująca strukturę ścieżki ceryfikacji wykorzystując nowy otwarty magazyn ExtraStore
        /// </summary>
        /// <param name="certificate">Certyfikat dla którego należy zbudować łańcuch</param>
        /// <param name="certificates">Kolekcja certyfikatów do wykorzystania w celu zbudowania łańcucha</param>
        /// <param name="dateTime">Data weryfikacji</param>
        /// <returns>Objekt</returns>
        public X509Chain GetX509ChainFromExtraStore(X509Certificate2 certificate, X509Certificate2Collection certificates, DateTime dateTime)
        {
            X509Chain x509Chain = new X509Chain();
            // Same policy as in Verify: untrusted roots still produce a chain, and revocation is
            // not checked by Windows. Nothing is built when certificate is null, so the chain is
            // returned empty.
            x509Chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            x509Chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            x509Chain.ChainPolicy.VerificationTime = dateTime;

            X509Certificate x509Certificate = null;
            X509Certificate2Enumerator x509Certificate2Enumerator = certificates.GetEnumerator();
            while ((x509Certificate2Enumerator.MoveNext()))
            {
                x509Certificate = x509Certificate2Enumerator.Current;
                x509Chain.ChainPolicy.ExtraStore.Add(x509Certificate);
            }

            if (certificate != null)
                Chain.Build(ref x509Chain, certificate);

            return x509Chain;
        }

        /// <summary>
        /// Metoda sprawdzająca wykorzystanie skompromitowanych algorytmów
        /// </summary>
        /// <returns>True - podpisany skompromitowanym algorytmem, false - podpisany poprawnym algorytmem</returns>
        public bool CryptographyValid()
        {
            bool cryptographyValid = true;

            // 1.2.840.113549.1.1.5 is sha1WithRSAEncryption. Such certificates stay acceptable
            // only if NotBefore, in UTC, falls strictly before the cutoff date below. All other
            // algorithms are always accepted.
            if (this.SignatureAlgorithm.Value.Equals("1.2.840.113549.1.1.5"))
                cryptographyValid = (DateTime.Compare(this.NotBefore.ToUniversalTime(), new DateTime(2018, 7, 2, 0, 0, 0, DateTimeKind.Utc)) <= -1);

            return cryptographyValid;
        }

        /// <summary>
        /// Metoda odpowiada na pytanie, czy budowa struktury ścieżki ceryfikacji
        /// zakończona została sukcesem
        /// </summary>
        /// <param name="eidas">Obiekt listy zaufania kwalifikowanych usługodawców</param>
        /// <param name="x509Chain">Struktura ścieżki certyfikacji</param>
        /// <returns>True - budowa struktury ścieżki ceryfikacji zakończona sukcesem, false - budowa struktury ścieżki ceryfikacji - błąd</returns>
        private bool FullChain(eIDAS.eIDAS eidas, X509Chain x509Chain)
        {
            bool fullChain = true;

            foreach (X509ChainStatus x509ChainStatus in x509Chain.ChainStatus)
            {
                // PartialChain makes the chain incomplete, and so do an issuer that is no CA by
                // its basic constraints or key usage, and a root that is neither in the Root
                // store nor a service on the trust list. Other chain flags are checked
                // separately or ignored.
                if ((x509ChainStatus.Status == X509ChainStatusFlags.PartialChain) ||
                    (x509ChainStatus.Status == X509ChainStatusFlags.InvalidBasicConstraints) ||
                    (x509ChainStatus.Status == X509ChainStatusFlags.NotValidForUsage) ||
                    ((x509ChainStatus.Status == X509ChainStatusFlags.UntrustedRoot) &&
                     !eIDAS.eIDAS.TrustServices.Contains(eidas.GetX509CertificateType(new Certificate(x509Chain.ChainElements[x509Chain.ChainElements.Count - 1].Certificate)))))
                {
                    fullChain = false;
                    break;
                }
            }

            return fullChain;
        }

        /// <summary>
        /// Metoda odpowiada na pytanie, czy weryfikacja podpisu certyfikatu 
        /// w strukturze ścieżki ceryfikacji zakończona została sukcesem
        /// </summary>
        /// <param name="x509Chain">Struktura ścieżki certyfikacji</param>
        /// <returns>True - weryfikacja podpisu certyfikatu w strukturze ścieżki ceryfikacji poprawna, false - niepoporawny podpis</returns>
        private bool IntegralChain(X509Chain x509Chain)
        {
            bool integralChain = true;

            foreach (X509ChainStatus x509ChainStatus in x509Chain.ChainStatus)
            {
                // Only NotSignatureValid counts here. Expiry and algorithm checks are done by the
                // methods below.
                if (x509ChainStatus.Status == X509ChainStatusFlags.NotSignatureValid)
                {
                    integralChain = false;
                    break;
                }
            }
            return integralChain;
        }

        /// <summary>
        /// Metoda odpowiada na pytanie, czy certyfikaty w strukturze ścieżki ceryfikacji 
        /// poprawne ze względu na informacje ich ważności
        /// </summary>
        /// <param name="x509Chain">Struktura ścieżki certyfikacji</param>
        /// <returns>True - informacje o ważności certyfikatów w strukturze ścieżki certyfikacji poprawne, 
        /// false - informacje o ważności certyfikatów w strukturze ścieżki certyfikacji niepoprawne</returns>
        private bool TimeValidChain(X509Chain x509Chain)
        {
            bool timeValidChain = true;

            foreach (X509ChainElement x509ChainElement in x509Chain.ChainElements)
            {
                Certificate cert = new Certificate(x509ChainElement.Certificate);
                // Every element, including the root, is checked against the chain's verification
                // time using the same inclusive UTC bounds as Expired.
                if ((cert.Expired(x509Chain.ChainPolicy.VerificationTime)))
                {
                    timeValidChain = false;
                    break;
                }
            }
            
            return timeValidChain;
        }

        /// <summary>
        /// Metoda odpowiada na pytanie, czy certyfikaty w strukturze ścieżki ceryfikacji 
        /// nie korzystają ze skompromitowanych algorytmów
        /// </summary>
        /// <param name="x509Chain">Struktura ścieżki certyfikacji</param>
        /// <returns>True - certyfikaty w strukturze ścieżki certyfikacji podpisane bez próby skompromitowania algorytmu, 
        /// false - certyfikaty w strukturze ścieżki certyfikacji podpisane przy próbie skompromitowania algorytmu</returns>
        private bool CryptographyValidChain(X509Chain x509Chain)
        {
            bool cryptographyValidChain = true;

            try
            {
                foreach (X509ChainElement x509ChainElement in x509Chain.ChainElements)
                {
                    Certificate cert = new Certificate(x509ChainElement.Certificate);

                    // The exception only ends the loop early. Any exception, including one from
                    // reading a certificate, marks the chain as using weak cryptography.
                    if (!cert.CryptographyValid())
                        throw new Exception("CryptographyNotValid");
                }
            }
            catch { cryptographyValidChain = false; }

            return cryptographyValidChain;
        }

        /// <summary>
        /// Metoda zwracająca tylko poprawne listy CRL ze względu na weryfikowane daty
        /// </summary>
        /// <param name="crls">Kolekcja list CRL do weryfikacji</param>
        /// <param name="dateTime">Data weryfikacji</param>
        /// <returns>Poprawna ze względu na daty kolekcja list CRL</returns>
        private CRLCollection TimeValidCrls(CRLCollection crls, DateTime dateTime)
        {
            CRLCollection timeValidCrls = new CRLCollection();
            
            foreach (CRL crl in crls)
            {
                // Keeps only CRLs for which CRL.Valid holds at dateTime. An empty input gives an
                // empty collection.
                if (crl.Valid(dateTime))
                    timeValidCrls.Add(crl);
            }

            return timeValidCrls;
        }

        /// <summary>
        /// Metoda zwracająca tylko te listy CRL, które wyemitowane zostały przez wskazany certyfikat
        /// </summary>
        /// <param name="eidas">Obiekt listy zaufania kwalifikowanych usługodawców</param>
        /// <param name="crls">Kolekcja do weryfikacji list CRL</param>
        /// <param name="dateTime">Data weryfikacji</param>
        /// <param name="issuer">Objekt wystawcy certyfikatu, któremu wyemitował list CRL</param>
        /// <param name="subject">Objekt certyfikatu sprawdzany na liście CRL</param>
        /// <param name="qualified">True - zwracane tylko ważne i wystawione przez certyfikat kwalifikowany listy CRL, 
        /// false - zwracane tylko listy CRL, które dla, których wystawca nie został jeszcze znaleziony</param>
        /// <returns>Kolekcja tylko tych list CRL, które wyemitowane zostały przez wskazany certyfikat</returns>
        private CRLCollection IssuerCrls(eIDAS.eIDAS eidas,
                                         CRLCollection crls,
                                         DateTime dateTime,
                                         X509Certificate2 issuer,
                                         X509Certificate2 subject,
                                         bool qualified)
        {
            CRLCollection issuerCrls = new CRLCollection();
            X509Certificate2 caCert = null;

            // Looks for the subject's issuer by name in the intermediate CA store first and
            // switches to the Root store when nothing is found. The variable then refers to
            // whichever store was opened last, and that is the one closed at the end.
            X509Store certificateStore = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser);
            certificateStore.Open(OpenFlags.OpenExistingOnly);
            X509Certificate2Collection x509Certificate2Collection;
            foreach (CRL crl in crls)
            {
                x509Certificate2Collection = certificateStore.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, subject.IssuerName.Name, false);
                if (x509Certificate2Collection.Count == 0)
                {
                    certificateStore.Close();
                    certificateStore = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                    certificateStore.Open(OpenFlags.OpenExistingOnly);
                    x509Certificate2Collection = certificateStore.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, subject.IssuerName.Name, false);
                }

                X509Certificate2Enumerator enumerator = x509Certificate2Collection.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    caCert = enumerator.Current;
                    // Candidates must be certificates other than the chain issuer (checking the
                    // issuer itself again would recurse without end). The CRL must be signed by the
                    // candidate, and the candidate must itself verify as Valid; this recursive
                    // Verify call uses the current user's stores.
                    if (!caCert.Equals(issuer))
                    {
                       if (crl.IssuedBy(caCert))
                        {
                            Certificate caCertificate = new Certificate(caCert);
                            if (caCertificate.Verify(eidas, StoreName.CertificateAuthority, StoreLocation.CurrentUser, dateTime) == X509CertificateStatus.Valid)
                            {
                                // When qualified is true, a CRL signer is accepted only if the
                                // trust list classifies it as a qualified service. Without that
                                // flag, any valid signer is enough.
                                if (qualified)
                                {
                                    if (TrustService.GetType(eidas.GetX509CertificateType(caCertificate)).Equals(ServiceType.Qualified))
                                    {
                                        issuerCrls.Add(crl);
                                        break;
                                    }
                                }
                                else
                                {
                                    issuerCrls.Add(crl);
                                    break;
                                }
                            }
                        }
                    }
                }
                // Stops after the first CRL that finds an accepted signer. At most one CRL is
                // returned.
                if (issuerCrls.Count > 0)
                    break;
            }
            certificateStore.Close();

            return issuerCrls;
        }

        /// <summary>
        /// Metoda zwracająca tylko te listy CRL, które wyemitowane zostały przez wskazany certyfikat, 
        /// używając zamiast standardowej listy root magazynu certyfikatów podanej jako parametr kolekcji
        /// </summary>
        /// <param name="eidas">Obiekt listy zaufania kwalifikowanych usługodawców</param>
        /// <param name="crls">Kolekcja do weryfikacji list CRL</param>
        /// <param name="dateTime">Data weryfikacji</param>
        /// <param name="certificates">Kolekcja certyfikatów która zastępuje listtę root</param>
        /// <param name="issuer">Objekt wystawcy certyfikatu, któremu wyemitował list CRL</param>
        /// <param name="subject">Objekt certyfikatu sprawdzany na liście CRL</param>
        /// <param name="qualified">True - zwracane tylko ważne i wystawione przez certyfikat kwalifikowany listy CRL, 
        /// false - zwracane tylko listy CRL, które dla, których wystawca nie został jeszcze znaleziony</param>
        /// <returns>Kolekcja tylko tych list CRL, które wyemitowane zostały przez wskazany certyfikat</returns>
        private CRLCollection IssuerCrls(eIDAS.eIDAS eidas,
                                         CRLCollection crls,
                                         DateTime dateTime,
                                         X509Certificate2Collection certificates,
                                         X509Certificate2 issuer,
                                         X509Certificate2 subject,
                                         bool qualified)
        {
            CRLCollection issuerCrls = new CRLCollection();
            X509Certificate2 caCert;
            bool equalDistinguishedName;

            foreach (CRL crl in crls)
            {
                X509Certificate2Enumerator x509Certificate2Enumerator = certificates.GetEnumerator();
                while (x509Certificate2Enumerator.MoveNext())
                {
                    caCert = x509Certificate2Enumerator.Current;
                    // Candidates are limited to certificates with the same subject name as the
                    // issuer, excluding the issuer certificate itself. Their raw subject DN must
                    // then match the CRL issuer byte for byte.
                    if (!caCert.Equals(issuer) && issuer.SubjectName.Name == caCert.SubjectName.Name)
                    {
                        equalDistinguishedName = (crl.Issuer.RawData.Length == caCert.SubjectName.RawData.Length);
                        if (equalDistinguishedName)
                        {
                            for (int dindex = 0; dindex < crl.Issuer.RawData.Length; dindex++)
                            {
                                equalDistinguishedName = crl.Issuer.RawData[dindex] == caCert.SubjectName.RawData[dindex];
                                if (!equalDistinguishedName)
                                    break;
                            }
                        }

                        if (equalDistinguishedName)
                        {
                            if (crl.IssuedBy(caCert))
                            {
                                Certificate caCertificate = new Certificate(caCert);
                                // The candidate is verified against the same in-memory
                                // certificates and CRLs, so a CRL signer goes through the full
                                // chain and revocation checks of its own.
                                if (caCertificate.Verify(eidas, certificates, crls, dateTime) == X509CertificateStatus.Valid)
                                {
                                    if (qualified)
                                    {
                                        if (TrustService.GetType(eidas.GetX509CertificateType(caCertificate)).Equals(ServiceType.Qualified))
                                        {
                                            issuerCrls.Add(crl);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        issuerCrls.Add(crl);
                                        break;
                                    }
                                }
                                // One accepted CRL is enough; the loop over candidates stops. The
                                // outer loop over CRLs still continues, so each matching CRL may
                                // add one entry.
                                if (issuerCrls.Count > 0)
                                    break;
                            }
                        }
                    }
                }
            }

            return issuerCrls;
        }

        /// <summary>
        /// Metoda zwracająca status korzystając z otwartej listy CRL i certyfikatu
        /// </summary>
        /// <param name="crl">Lista CRL używana do sprawdzenia certyfikatu</param>
        /// <param name="x509">Certyfikat poddawany weryfikacji</param>
        /// <param name="dateTime">Data weryfikacji</param>
        /// <returns>Status weryfikowanego certyfikatu</returns>
        private X509CertificateStatus RevocationStatus(CRL crl, X509Certificate2 x509, DateTime dateTime)
        {
            X509CertificateStatus revocationStatus = X509CertificateStatus.Valid;
            X509CRLEntry x509CRLEntry = crl.X509CertificateRevoked(x509);

            if (x509CRLEntry != null)
            {
                // An entry counts only if its revocation date is on or before dateTime. A
                // certificate revoked after the checked date is still Valid for that date. An entry
                // without a reason code counts as Revoked; only the reason certificateHold gives Hold.
                if (DateTime.Compare(x509CRLEntry.RevocationDate, dateTime) <= 0)
                {
                    revocationStatus = X509CertificateStatus.Revoked;
                    foreach (X509Extension extension in x509CRLEntry.Extensions)
                    {
                        if (extension.Oid.Value == "2.5.29.21")
                        {
                            if (ASNProcessor.IntegerDecode(extension.RawData) == 6)
                                revocationStatus = X509CertificateStatus.Hold;
                            else
                                revocationStatus = X509CertificateStatus.Revoked;
                            break;
                        }
                    }
                }
            }

            return revocationStatus;
        }

        /// <summary>
        /// Metoda zwracająca status weryfikowanego certyfikatu na podstawie certyfikatów
        /// i list CRL zawartych w pamięci
        /// </summary>
        /// <param name="eidas">Obiekt listy zaufania kwalifikowanych usługodawców</param>
        /// <param name="chain">Objekt zawierający certyfikaty do budowy ścieżki certyfikacji</param>
        /// <param name="certificateExtraStore">Kolekcja certyfikatów do zbudowania ścieżki certyfikacji</param>
        /// <param name="crlExtraStore">Kolekcja list CRL do sprawdzenie certyfikatu i ścieżki certyfikacji</param>
        /// <param name="storeName">Nazwa magazynu zawierającego wydawców certyfikatów i list CRL</param>
        /// <param name="storeLocation">Lokalizacja magazynu wydawców certyfikatów i list CRL</param>
        /// <param name="issuer">Wydawca weryfikowanego certyfikatu</param>
        /// <param name="subject">Certyfikat poddawany weryfikacji</param>
        /// <param name="dateTime">Data za którą sprawdzany jest status certyfikatu</param>
        /// <returns>Wynik weryfikacji certyfikatu w postaci kodu statusu</returns>
        private X509CertificateStatus Verify(eIDAS.eIDAS eidas,
                                             X509Chain chain,
                                             X509Certificate2Collection certificateExtraStore,
                                             CRLCollection crlExtraStore,
                                             StoreName storeName,
                                             StoreLocation storeLocation,
                                             X509Certificate2 issuer,
                                             X509Certificate2 subject,
                                             DateTime dateTime)
        {
            // Checks run in order and each one applies only while the status is still Valid. The
            // first failure therefore decides the result, and the subject's own expiry takes
            // precedence over weak crypto, chain and CRL problems.
            X509CertificateStatus status = Expired(dateTime) ? X509CertificateStatus.TimeNotValid : X509CertificateStatus.Valid;

            if ((status == X509CertificateStatus.Valid) && (!CryptographyValid()))
                status = X509CertificateStatus.CryptographyNotValid;
            
            // The chain is built only on the first call, when it is still empty. The per-element
            // calls pass the already built chain, so they skip straight to the CRL checks for
            // their own subject and issuer.
            if ((chain.ChainElements.Count == 0) && (status == X509CertificateStatus.Valid))
            {
                if (certificateExtraStore != null)
                {
                    X509Certificate x509Certificate = null;
                    X509Certificate2Enumerator x509Certificate2Enumerator = certificateExtraStore.GetEnumerator();
                    while ((x509Certificate2Enumerator.MoveNext()))
                    {
                        x509Certificate = x509Certificate2Enumerator.Current;
                        chain.ChainPolicy.ExtraStore.Add(x509Certificate);
                    }
                }

                // Unknown roots are allowed so that a chain to a root outside the trusted store
                // still builds; FullChain then accepts such a root only from the trust list.
                // Revocation is left to the CRL logic below, and the verification time is fixed
                // so that Windows checks the chain as of the requested date.
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.ChainPolicy.VerificationTime = dateTime;

                Chain.Build(ref chain, subject);

                if (!FullChain(eidas, chain))
                    status = X509CertificateStatus.ChainNotBuild;

                if ((status == X509CertificateStatus.Valid) && (!IntegralChain(chain)))
                    status = X509CertificateStatus.SignatureNotValid;

                if ((status == X509CertificateStatus.Valid) && (!CryptographyValidChain(chain)))
                    status = X509CertificateStatus.ChaintCryptographyNotValid;

                if ((status == X509CertificateStatus.Valid) && (!TimeValidChain(chain)))
                    status = X509CertificateStatus.ChainTimeNotValid;

                if (status == X509CertificateStatus.Valid)
                    issuer = chain.ChainElements[(chain.ChainElements.Count == 1) ? 0 : 1].Certificate;
            }

            CRLCollection issuerCrls = new CRLCollection();
            if (status == X509CertificateStatus.Valid)
            {
                // The first search matches CRLs by issuer certificate, using the store or the
                // supplied collection. Any CRL found must also be current at dateTime; otherwise
                // the status becomes CrlNotFound or CrlTimeNotValid.
                issuerCrls = (crlExtraStore == null) ?
                                CRL.FindInStore(storeName, storeLocation, issuer, subject) :
                                CRL.FindInExtraStore(crlExtraStore, issuer, X509CRLFindBy.Signature);

                if (issuerCrls.Count == 0)
                {
                    status = X509CertificateStatus.CrlNotFound;
                }
                else
                {
                    issuerCrls = TimeValidCrls(issuerCrls, dateTime);
                    if (issuerCrls.Count == 0)
                        status = X509CertificateStatus.CrlTimeNotValid;
                }
            }

            // Fallback for a missing or stale CRL: search by issuer name instead. A CRL found this
            // way is accepted only if it was signed by a different certificate with the same name,
            // and that certificate must itself verify as Valid. The last argument requires that
            // certificate to be qualified when the subject's issuer is qualified on the trust
            // list.
            if ((status == X509CertificateStatus.CrlNotFound) || (status == X509CertificateStatus.CrlTimeNotValid))
            {
                issuerCrls = (crlExtraStore == null) ?
                                CRL.FindInStore(storeName, storeLocation, subject, X509CRLFindBy.IssuerName) :
                                CRL.FindInExtraStore(crlExtraStore, issuer, X509CRLFindBy.IssuerName);

                if (issuerCrls.Count > 0)
                {
                    issuerCrls = (crlExtraStore == null) ?
                                    IssuerCrls(eidas,
                                                issuerCrls,
                                                dateTime,
                                                issuer,
                                                subject,
                                                TrustService.GetType(eidas.GetX509CertificateType(new Certificate(issuer))).Equals(ServiceType.Qualified)) :
                                    IssuerCrls(eidas,
                                                crlExtraStore,
                                                dateTime,
                                                certificateExtraStore,
                                                issuer,
                                                subject,
                                                TrustService.GetType(eidas.GetX509CertificateType(new Certificate(issuer))).Equals(ServiceType.Qualified));

                    if (issuerCrls.Count > 0)
                    {
                        issuerCrls = TimeValidCrls(issuerCrls, dateTime);
                        // Success here resets the status to Valid. An empty result from IssuerCrls
                        // leaves the earlier CrlNotFound or CrlTimeNotValid in place.
                        status = (issuerCrls.Count == 0) ? X509CertificateStatus.CrlTimeNotValid : X509CertificateStatus.Valid;
                    }
                }
            }

            if (status == X509CertificateStatus.Valid)
            {
                // Every accepted CRL is consulted. Hold does not stop the loop, so a later Revoked
                // entry still overrides it, while Revoked ends the loop.
                foreach (CRL crl in issuerCrls)
                {
                    X509CertificateStatus crlStatus = RevocationStatus(crl, subject, dateTime);
                    
                    if (crlStatus != X509CertificateStatus.Valid)
                        status = crlStatus;

                    if (status == X509CertificateStatus.Revoked)
                        break;
                }
            }
            
            return status;
        }
        
        /// <summary>
        /// Metoda używająca otwartych magazynów certyfikatów i list CRL 
        /// do weryfikacji certyfikatu
        /// </summary>
        /// <param name="eidas">Obiekt listy zaufania kwalifikowanych usługodawców</param>
        /// <param name="storeName">Nazwa magazynu zawierającego wydawców certyfikatów i list CRL</param>
        /// <param name="storeLocation">Lokalizacja magazynu wydawców certyfikatów i list CRL</param>
        /// <param name="dateTime">Data za którą sprawdzany jest status certyfikatu</param>
        /// <returns>Wynik weryfikacji certyfikatu w postaci kodu statusu</returns>
        public X509CertificateStatus Verify(eIDAS.eIDAS eidas,
                                            StoreName storeName,
                                            StoreLocation storeLocation,
                                            DateTime dateTime)
        {
            X509Chain chain = new X509Chain();
            CRLCollection issuerCrls = new CRLCollection();
            X509CertificateStatus status;

            // The store-based check requires a loaded list of trusted lists and at least one used
            // TSL. Otherwise it returns TSLNotFound before any certificate work. The in-memory
            // overload below makes no such check.
            if (eidas.LOTL == null || eidas.LastUsedTSL.Count == 0)
                status = X509CertificateStatus.TSLNotFound;
            else
                status = X509CertificateStatus.Valid;

            if (status == X509CertificateStatus.Valid)
                status = Verify(eidas, chain, null, null, storeName, storeLocation, null, X509Certificate2, dateTime);

            if (status == X509CertificateStatus.Valid)
            {
                ArrayList chainStatus = new ArrayList();
                // Starts at 1 because element 0 is this certificate, which the first Verify call
                // has already checked. Each element's issuer is the next element in the chain. The
                // last element counts as its own issuer, so a self-signed root is checked against
                // its own CRLs.
                for (int index = 1; index < chain.ChainElements.Count; index++)
                {
                    X509CertificateStatus elementStatus = 
                        Verify(eidas,
                               chain,
                               null,
                               null,
                               storeName,
                               storeLocation,
                               chain.ChainElements[((chain.ChainElements.Count - 1) == index) ? index : (index + 1)].Certificate, 
                               chain.ChainElements[index].Certificate, 
                               dateTime);

                    // Maps a per-certificate status to its chain-level counterpart. TimeNotValid
                    // maps explicitly to ChainTimeNotValid, and every other failure adds 5. This
                    // relies on each chain status sitting five places above its single-certificate
                    // status in X509CertificateStatus, so reordering that enum changes the meaning
                    // of these results.
                    elementStatus = ((elementStatus == X509CertificateStatus.Valid) ?
                                        X509CertificateStatus.Valid :
                                        (elementStatus == X509CertificateStatus.TimeNotValid) ?
                                            X509CertificateStatus.ChainTimeNotValid :
                                            elementStatus + 5);
                    chainStatus.Add(elementStatus);
                }

                foreach (X509CertificateStatus x509CertificateStatus in chainStatus)
                {
                    if ((x509CertificateStatus == X509CertificateStatus.ChainTimeNotValid) ||
                        (x509CertificateStatus == X509CertificateStatus.ChainRevoked))
                    {
                        status = x509CertificateStatus;
                        break;
                    }
                    else
                    {
                        // Keeps the numerically highest status, so the enum order also acts as a
                        // severity order. A ChainTimeNotValid or ChainRevoked entry stops the scan
                        // immediately, whatever else follows.
                        status = (status < x509CertificateStatus) ? x509CertificateStatus : status;
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Metoda używająca magazynu certyfikatów i list CRL jako kolekcji znajdującej się pamięci RAM 
        /// do weryfikacji certyfikatu
        /// </summary>
        /// <param name="eidas">Obiekt listy zaufania kwalifikowanych usługodawców</param>
        /// <param name="certificateStore">Magazyn certyfikatów do weryfikacji</param>
        /// <param name="crlStore">Magazyn list CRL do weryfikacji</param>
        /// <param name="dateTime">Data za którą sprawdzany jest status certyfikatu</param>
        /// <returns>Wynik weryfikacji certyfikatu w postaci kodu statusu</returns>
        public X509CertificateStatus Verify(eIDAS.eIDAS eidas,
                                            X509Certificate2Collection certificateStore,
                                            CRLCollection crlStore,
                                            DateTime dateTime)
        {
            X509Chain chain = new X509Chain();
            CRLCollection issuerCrls = new CRLCollection();
            // The store name and location passed here are used only when crlStore is null. With a
            // collection supplied, chain building and CRL lookup both use the in-memory sets.
            X509CertificateStatus status = Verify(eidas, chain, certificateStore, crlStore, StoreName.CertificateAuthority, StoreLocation.CurrentUser, null, X509Certificate2, dateTime);

            if (status == X509CertificateStatus.Valid)
            {
                ArrayList chainStatus = new ArrayList();
                // Element 0 was verified by the call above. Each later element is checked against
                // the next one, and the last one against itself.
                for (int index = 1; index < chain.ChainElements.Count; index++)
                {
                    X509CertificateStatus elementStatus =
                        Verify(eidas,
                               chain,
                               certificateStore,
                               crlStore,
                               StoreName.CertificateAuthority,
                               StoreLocation.CurrentUser,
                               chain.ChainElements[((chain.ChainElements.Count - 1) == index) ? index : (index + 1)].Certificate,
                               chain.ChainElements[index].Certificate,
                               dateTime);

                    // Same mapping as in the store-based overload: TimeNotValid becomes
                    // ChainTimeNotValid, and other failures are shifted by 5 into the chain range
                    // of the enum.
                    elementStatus = ((elementStatus == X509CertificateStatus.Valid) ?
                                        X509CertificateStatus.Valid :
                                        (elementStatus == X509CertificateStatus.TimeNotValid) ?
                                            X509CertificateStatus.ChainTimeNotValid :
                                            elementStatus + 5);
                    chainStatus.Add(elementStatus);
                }

                foreach (X509CertificateStatus x509CertificateStatus in chainStatus)
                {
                    if ((x509CertificateStatus == X509CertificateStatus.ChainTimeNotValid) ||
                        (x509CertificateStatus == X509CertificateStatus.ChainRevoked))
                    {
                        status = x509CertificateStatus;
                        break;
                    }
                    else
                    {
                        // The highest enum value wins, except that ChainTimeNotValid or
                        // ChainRevoked ends the scan at once.
                        status = (status < x509CertificateStatus) ? x509CertificateStatus : status;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Metoda zwracająca tekstową informację w języku polskim dla kodu statusu wyniku weryfikacji certyfikatu
        /// </summary>
        /// <param name="status">Status wyniku weryfikacji certyfikatu</param>
        /// <returns>Opis statusu wyniku weryfikacji certyfikatu w języku polskim</returns>
        public static string StatusFriendlyName(X509CertificateStatus status)
        {
            // A status with no case below yields an empty string.
            string statusFriendlyName = string.Empty;

            switch (status)
            {
                case X509CertificateStatus.Valid:
                    statusFriendlyName = "Certyfikat poprawny";
                    break;
                case X509CertificateStatus.SignatureNotValid:
                    statusFriendlyName = "Ścieżka certyfikacji zawiera certyfikaty z niepoprawnie zweryfikowanym podpisem";
                    break;
                case X509CertificateStatus.TimeNotValid:
                    statusFriendlyName = "Certyfikat poza okresem ważności";
                    break;
                case X509CertificateStatus.ChainNotBuild:
                    statusFriendlyName = "Brak elementów ścieżki certyfikacji certyfikatu";
                    break;
                case X509CertificateStatus.CrlNotFound:
                    statusFriendlyName = "Brak poprawnej listy CRL wydawcy certyfikatu";
                    break;
                case X509CertificateStatus.CrlTimeNotValid:
                    statusFriendlyName = "Nieaktualna lista CRL wydawcy certyfikatu";
                    break;
                case X509CertificateStatus.Revoked:
                    statusFriendlyName = "Certyfikat unieważniony";
                    break;
                case X509CertificateStatus.Hold:
                    statusFriendlyName = "Certyfikat zawieszony";
                    break;
                case X509CertificateStatus.CryptographyNotValid:
                    statusFriendlyName = "Certyfikat podpisany skompromitowanym algorytmem";
                    break;
                case X509CertificateStatus.ChainTimeNotValid:
                    statusFriendlyName = "Ścieżka certyfikacji zawiera co najmniej jeden certyfikat poza okresem ważności";
                    break;
                case X509CertificateStatus.ChainCrlNotFound:
                    statusFriendlyName = "Brak poprawnej listy CRL wydawcy jednego z certyfikatów ścieżki certyfikacji";
                    break;
                case X509CertificateStatus.ChainCrlTimeNotValid:
                    statusFriendlyName = "Nieaktualny CRL wydawcy jednego z certyfikatów ścieżki certyfikacji";
                    break;
                case X509CertificateStatus.ChainRevoked:
                    statusFriendlyName = "Ścieżka certyfikacji zawiera co najmniej jeden unieważniony certyfikat";
                    break;
                case X509CertificateStatus.ChainHold:
                    statusFriendlyName = "Ścieżka certyfikacji zawiera co najmniej jeden zawieszony certyfikat";
                    break;
                case X509CertificateStatus.ChaintCryptographyNotValid:
                    statusFriendlyName = "Ścieżka certyfikacji zawiera co najmniej jeden certyfikat podpisany skompromitowanym algorytmem";
                    break;
                case X509CertificateStatus.TSLNotFound:
                    // TSLNotFound is produced only by the store-based Verify overload.
                    statusFriendlyName = "Brak poprawnej listy TSL kraju wydawcy certyfikatu";
                    break;
            };

            return statusFriendlyName;

        }
        #endregion Właściowci i metody
    }
}
