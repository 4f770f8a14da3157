/*
 * Checks certificates against EU trust lists kept in a local repository directory under the
 * application-data folder. The LOTL is stored there as Base64 text of TripleDES-encrypted UTF-8
 * XML, and each country's TSL is stored as plain XML named by its lowercased territory code plus
 * ".tmp". The constructor decrypts the LOTL, then loads each requested country's TSL and verifies
 * it against the pointers the LOTL lists for that territory, caching the verified ones.
 * GetX509CertificateType reads that cache and may add to it and to the country-code list. Most
 * methods turn any exception into a null, false, empty or fallback result instead of throwing.
 */
using System;
using System.Collections;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using Cryptography2.Certificates;
using Cryptography2.eIDAS;
using Cryptography2.Symetric;
using Cryptography2.TSL;
using CryptographicException = System.Security.Cryptography.CryptographicException;

namespace Cryptography2.eIDAS 
{
    /// <summary>
    /// Klasa do weryfikacji eIDAS
    /// </summary>
	public class eIDAS
	{
        //https://ec.europa.eu/information_society/policy/esignature/trusted-list/tl-mp.xml
        /// <summary>
        /// Adres URL EU LOTL
        /// </summary>
        public const string UrlLOTL = "https://ec.europa.eu/information_society/policy/esignature/trusted-list/tl-mp.xml";
        /// <summary>
        /// Lokalizacja TSL dla poszczególnych krajów
        /// </summary>
        public const string TSLRepositoryDirectory = "\\BRILADOR Katowice\\SYMERA Quavelio\\";
        /// <summary>
        /// Proxy HTTP 
        /// </summary>
        private WebProxy proxy = null;
        public  WebProxy Proxy
        {
            get {return proxy; }
            set { proxy = value; }
        }
        /// <summary>
        /// Stays null until the constructor loads the LOTL, and is reset to null if any loading
        /// step fails; the distribution-point and classification methods read it.
        /// </summary>
        private  TSL.TSL lotl = null;
        public  TSL.TSL LOTL
        {
            get { return lotl; }
            set { lotl = value; }
        }
        /// <summary>
        /// TSL objects that have already passed verification. GetX509CertificateType searches this
        /// list by SchemeTerritory before reading a file, and appends any TSL it newly loads and
        /// verifies.
        /// </summary>
        private ArrayList lastUsedTSLs = new ArrayList();
        public ArrayList LastUsedTSL
        {
            get { return lastUsedTSLs; }
        }
        /// <summary>
        /// Starts as "PL" and is replaced by the parsed constructor argument; AddTerritoryCode and
        /// GetX509CertificateType can grow it later.
        /// </summary>
        private ArrayList tslCountryCodes = new ArrayList(new string[] { "PL" });
        public ArrayList TSLCountryCodes
        {
            get { return tslCountryCodes; }
        }
        private ArrayList tslDistributionPoints = new ArrayList();

        /// <summary>
        /// Rebuilt from the LOTL and the current country codes on every read, so each access
        /// returns a new list.
        /// </summary>
        public ArrayList TSLDistributionPoints
        {
            get { return GetTSLDistributionPoints(); }
        }

        /// <summary>
        /// Inicjowanie eIDAS, czytanie pliku LOTL, TSL i określenie miejsc dystrybuowania TSL doc. 
        /// </summary>
        /// <param name="countryCodes">Lista dwuliterowych kodów krajó dla których będą wygenerowane miejsca dystrybucji</param>
        /// <param name="tripleDESKey">Klucz wykorzystwany do odszyfrowania TSLRepository</param>
        /// <param name="tripleDESIV">Wektor wykorzystwany do odszyfrowania TSLRepository</param>
        public eIDAS(string countryCodes, byte[] tripleDESKey, byte[] tripleDESIV)
        {
            // The codes are parsed before the try block, so they are kept even when the LOTL or a
            // TSL later fails to load.
            tslCountryCodes = GetTSLCountryCodes(countryCodes);
            try
            {
            // Any failure in this block lands in the catch, including a missing LOTL, a territory
            // absent from the LOTL or a TSL that fails verification. The constructor then leaves
            // the object with no LOTL and an empty cache instead of throwing.
            lotl = ReadLOTLFromTSLRepository(tripleDESKey, tripleDESIV);
            if (LOTL == null)
                throw new CryptographicException("Brak LOTL");
            OtherTSLPointers tslPointers;
            TSL.TSL tsl;
            foreach (string code in tslCountryCodes)
            {
                tslPointers = lotl.GetOtherTSLPointersBySchemeTerritory(code);
                if (tslPointers.Count == 0)
                    throw new CryptographicException("Kraj podmiotu certyfikatu nie jest identyfkowany na LOTL");
                // For code "DE" this reads "de.tmp" from the repository directory, the same name
                // SaveTSLInTSLRepository writes.
                tsl = new TSL.TSL(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + TSLRepositoryDirectory + code.ToLower() + ".tmp");
                if (tsl == null)
                    throw new CryptographicException("Brak TSL");
                    // The TSL is checked at the current UTC time against the LOTL pointers for its
                    // territory. Any result other than Valid aborts the whole loop, and the catch
                    // also discards TSLs already cached for earlier codes.
                    if(tsl.Verify(DateTime.Now.ToUniversalTime(), tslPointers) != TSLVerificationStatus.Valid)
                        throw new CryptographicException("Niepoprawnie walidowany TSL");
                lastUsedTSLs.Add(tsl);
                }
            }
            catch
            {
                lotl = null;
                lastUsedTSLs = new ArrayList();
            }

        }
        /// <summary>
        /// Splits the string into consecutive two-character codes. "PLDECZ" gives PL, DE, CZ; "PLD"
        /// gives only PL, because a trailing odd character is dropped. An empty string gives an
        /// empty list, and a null string throws inside the try and falls back to PL alone.
        /// </summary>
        private ArrayList GetTSLCountryCodes(string tslCountryCodesStringList)
        {
            ArrayList codes = new ArrayList();
            try
            {
            for (int i = 0; i < (tslCountryCodesStringList.Length / 2); i++)
                codes.Add(tslCountryCodesStringList.Substring(i * 2, 2));
            }
            catch
            {
                codes = new ArrayList(new string[] { "PL" });
            }
            return codes;
    }
        /// <summary>
        /// Creates the parent and repository directories only when the repository is missing. The
        /// result is whether the repository exists afterwards, and any exception gives false.
        /// </summary>
        public static bool RebuildTSLRepository()
        {
            bool res = System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + TSLRepositoryDirectory);
           try
           {
            if (!res)
            {
                    System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\BRILADOR Katowice\\");
                    System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + TSLRepositoryDirectory);
            }
                res = System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + TSLRepositoryDirectory);
           }
           catch
           {
           res = false;
           }
            return res;
        }
       /// <summary>
       /// Returns true only when the code was not already present and has now been added;
       /// ArrayList.Contains compares strings case-sensitively, so "pl" and "PL" count as different
       /// codes.
       /// </summary>
       public bool AddTerritoryCode(string countryCode)
       {
           bool res = false;
            if(!tslCountryCodes.Contains(countryCode))
            {
              tslCountryCodes.Add(countryCode);
              res = true;
           }
           return res;
       }
       /// <summary>
       /// Removes only the first matching entry and reports whether one was found.
       /// </summary>
       public bool DeleteTerritoryCode(string countryCode)
       {
           bool res = false;
           int index= tslCountryCodes.IndexOf(countryCode);
           if(index > -1)
           {
              tslCountryCodes.RemoveAt(index);
               res = true;
           }
           return res;
       }
       /// <summary>
       /// Writes the LOTL as UTF-8 XML, TripleDES-encrypted and Base64-encoded, to "eu.tmp".
       /// ReadLOTLFromTSLRepository can only read it back with the same key and IV. A failed
       /// encryption yields null, which Convert.ToBase64String rejects with an exception, so the
       /// method then returns false.
       /// </summary>
       public static bool SaveLOTLInTSLRepository(TSL.TSL lotl, byte[] tripleDESKey, byte[] tripleDESIV)
       {
           try
           {
           System.Text.Encoding enc = new System.Text.UTF8Encoding();
           byte[] buffer = enc.GetBytes(lotl.XmlDocument.OuterXml);
           string strBuffer = Convert.ToBase64String(TripleDES.Encrypt(buffer, tripleDESKey, tripleDESIV));
           System.IO.File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + TSLRepositoryDirectory + "EU".ToLower()+".tmp", strBuffer);
           return true;
           }
           catch
           {
               return false;
           }
       }
       /// <summary>
       /// Reverses SaveLOTLInTSLRepository: reads the text, decodes Base64, decrypts, decodes UTF-8
       /// and parses. With a wrong key or IV, Decrypt returns null, GetString throws, and the
       /// method returns null.
       /// </summary>
       public static TSL.TSL ReadLOTLFromTSLRepository(byte[] tripleDESKey, byte[] tripleDESIV)
       {
           TSL.TSL tslLOTL=null;
           try
           {
           System.Text.Encoding enc = new System.Text.UTF8Encoding();
           string strBuffer = System.IO.File.ReadAllText(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + TSLRepositoryDirectory +   "eu" + ".tmp");
           byte[] buffer = Convert.FromBase64String(strBuffer);
           string xml = enc.GetString(TripleDES.Decrypt(buffer, tripleDESKey, tripleDESIV));
           System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
           // Keeps whitespace nodes so the parsed document holds the same text that was saved.
           doc.PreserveWhitespace = true;
           doc.LoadXml(xml);
           tslLOTL = new TSL.TSL(doc);
           }
           catch
           {
               tslLOTL = null;
           }
           return tslLOTL;
       }
        /// <summary>
        /// Zapisuje TSL  w repozytorium
        /// </summary>
        public static bool SaveTSLInTSLRepository(TSL.TSL tsl)
        {

            // The writer is created outside the try, so an invalid path or a missing directory
            // throws to the caller instead of returning false. The file is UTF-8 without a
            // byte-order mark and, unlike the LOTL file, is not encrypted.
            System.Xml.XmlTextWriter xtw = new System.Xml.XmlTextWriter(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + TSLRepositoryDirectory + tsl.SchemeInformation.SchemeTerritory.ToLower() + ".tmp", new System.Text.UTF8Encoding(false));
            try
            {
                tsl.XmlDocument.WriteTo(xtw);
                xtw.Close();
                return true;
            }
            catch
            {
                if (xtw != null)
                    xtw.Close();
                return false;
            }
        }
        /// <summary>
        /// Empties the repository but keeps the directory itself. DirectoryInfo.Delete without the
        /// recursive flag fails on a non-empty subdirectory, which returns false, and files already
        /// deleted stay deleted.
        /// </summary>
        public static bool ClearTSLRepository()
        {
            try
            {
                System.IO.DirectoryInfo parent = new System.IO.DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + TSLRepositoryDirectory);
                foreach (System.IO.FileInfo file in parent.GetFiles())
                    file.Delete();
                foreach (System.IO.DirectoryInfo directory in parent.GetDirectories())
                    directory.Delete();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns at most one location per country code: the first LOTL pointer whose additional
        /// information contains a string equal to TSL.TSLXmlMimeType. If the LOTL is null, or any
        /// step throws, the points gathered so far are discarded and an empty list is returned.
        /// </summary>
        public System.Collections.ArrayList GetTSLDistributionPoints()
        {
            System.Collections.ArrayList distributionPoints = new System.Collections.ArrayList();
            try
            {
                string code;
                Uri location;
                OtherTSLPointers tslPointers;
                foreach (System.Object codeObject in tslCountryCodes)
                {
                    code = (string)codeObject;
                    // Cleared for each code so the outer break below reacts only to a match for
                    // the current code.
                    location = null; // Poczatkowo null
                    tslPointers = lotl.GetOtherTSLPointersBySchemeTerritory(code);
                    if (tslPointers.Count > 0)
                    {
                        foreach (OtherTSLPointer tslPointer in tslPointers)
                        {
                            foreach (System.Object mime in tslPointer.AdditionalInformation)
                                if (mime.GetType().Equals(typeof(string)) && ((String)mime).Equals(TSL.TSL.TSLXmlMimeType))
                                {
                                    // Miejsce wygenerowania TSL
                                    location = tslPointer.TSLLocation.Uri;
                                    // Dodanie do listy miejsc publikacji TSL
                                    distributionPoints.Add(location);
                                    break;
                                }
                            // Leaves the pointer loop once this code has a location; the inner
                            // break leaves only the loop over the pointer's additional
                            // information.
                            if (location != null)
                                break;
                        }
                    }
                }
            }
            catch
            {
                distributionPoints = new ArrayList();
            }
            return distributionPoints;
        }
        /// <summary>
        /// Opens the store read-write and adds the certificate of every service digital identity
        /// that has one. When a list is supplied, it also gets entries whose name and text are the
        /// certificate's simple name, with a CRL address as sub-item. If a step fails the result is
        /// false, certificates already added stay in the store, and the finally block closes it.
        /// </summary>
        public static bool UpdateX509StoreAndCRLDistributionPointsRepository(StoreName storeName, StoreLocation storeLocation, TSPServicesList services, string countryCode,ArrayList serviceSupplyPoints) 
        {
            bool res = true;
            X509Store store = null;
            try 
            {
                    store = new X509Store(storeName, storeLocation);
                    store.Open(OpenFlags.ReadWrite);

                    foreach (TSPService service in services)
                        foreach (ServiceDigitalIdentity identity in service.ServiceInformation.ServiceDigitalIdentities)
                            if (identity.DigitalId.X509Certificate != null)
                            {
                                store.Add(identity.DigitalId.X509Certificate);
                                if (serviceSupplyPoints != null)
                                {
                                    foreach (Uri uri in service.ServiceInformation.ServiceSupplyPoints)
                                        if (uri.AbsoluteUri.ToUpper().EndsWith(".CRL"))
                                        {
                                            System.Windows.Forms.ListViewItem supplyPointItem = new System.Windows.Forms.ListViewItem(identity.DigitalId.X509Certificate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false).ToString());
                                            supplyPointItem.Name=supplyPointItem.Text;
                                            supplyPointItem.SubItems.Add(uri.AbsoluteUri);
                                            serviceSupplyPoints.Add(supplyPointItem);
                                            break;
                                        }
                                    foreach (string uri in new Certificate(identity.DigitalId.X509Certificate).CRLDistributionPoints)
                                    {
                                        System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(identity.DigitalId.X509Certificate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false).ToString());
                                        item.Name=item.Text;
                                        item.SubItems.Add(uri);

                                        serviceSupplyPoints.Add(item);
                                    }
                                }
                            }
            }
            catch 
            {
                res = false;
            }
            finally
            {
                if (store != null)
                    store.Close();
            }
            return res;
        }

        // Typy usług validujących certyfkaty
        public static readonly ArrayList TrustServices = new ArrayList(new TrustServiceType[] { TrustServiceType.NationalRootCAQC, TrustServiceType.QCCA, TrustServiceType.PCKCA, TrustServiceType.QCCRL, TrustServiceType.CRL });
        public TrustServiceType GetX509CertificateType(Certificate certificate)
        {
            // Domyślnie certyfikat niekwalifikowany
            TrustServiceType type = TrustServiceType.NotQualifiedCertificate;
            // Zmienna pomocnicza odwołuje się do certyfikatu
            Certificate cert = certificate;
            // The chain accepts an unknown root and skips revocation checks; it is built only to
            // reach the issuer at element 1, and the result of Build is not checked.
            System.Security.Cryptography.X509Certificates.X509Chain chain = new X509Chain();
            bool found = false;
            try
            {
                chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.AllowUnknownCertificateAuthority;
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.ChainPolicy.VerificationTime = DateTime.Now;
                chain.Build(certificate.X509Certificate2);
                // Określenie czy jest to certyfikat urzędu certyfikacji
                foreach (X509Extension extension in certificate.Extensions)
                {
                    // The loop stops at the first basic-constraints extension whichever way it is
                    // set, so only a CA flag of true marks the certificate as PCKCA.
                    if (extension.Oid.Value.Equals("2.5.29.19"))              // Basic constraints
                        if (((System.Security.Cryptography.X509Certificates.X509BasicConstraintsExtension)extension).CertificateAuthority == true)
                        {
                            type = TrustServiceType.PCKCA;
                            break;
                        }
                        else
                            break;
                }
                if (type == TrustServiceType.NotQualifiedCertificate)
                    foreach (X509Extension extension in cert.Extensions)
                    {

                        // Only the first extended-key-usage extension is examined; the certificate
                        // becomes TSA if any of its usages equals the listed value.
                        if (extension.Oid.Value.Equals("2.5.29.37"))          // Enhanced key usage
                        {
                            foreach (System.Security.Cryptography.Oid enhancedKeyUsage in ((System.Security.Cryptography.X509Certificates.X509EnhancedKeyUsageExtension)extension).EnhancedKeyUsages)
                                if (enhancedKeyUsage.Value.Equals("1.3.6.1.5.5.7.3.8"))
                                    type = TrustServiceType.TSA;
                            break;
                        }
                    }
                // A certificate that is neither a CA nor a TSA is looked up through its issuer.
                // With a one-element chain, the certificate itself is used.
                if (type == TrustServiceType.NotQualifiedCertificate)
                    if (chain.ChainElements.Count > 1)
                        cert = new Certificate(chain.ChainElements[1].Certificate);
                // Poszukiwanie URI do repozytrium TSL
                if (LOTL == null)
                    throw new CryptographicException("Brak LOTL");
                string countryCode = cert.SubjecteIDASCountryAlfa2Code;
                OtherTSLPointers tslPointers = LOTL.GetOtherTSLPointersBySchemeTerritory(countryCode);
                if (tslPointers.Count == 0)
                    // Nieobsługiwane kraje
                    throw new CryptographicException("Kraj podmiotu certyfikatu nie jest identyfkowany na LOTL");

                    // Records the territory, so later reads of TSLDistributionPoints also cover
                    // this country.
                    AddTerritoryCode(countryCode);

                TSL.TSL tsl = null;
                    // found stays true only after a match in the cache; otherwise the TSL is read
                    // from its file and, once verified, appended below.
                    foreach (TSL.TSL tslItem in lastUsedTSLs)
                    {
                        found = tslItem.SchemeInformation.SchemeTerritory.Equals(countryCode);
                        if (found)
                        {
                            tsl = tslItem;
                            break;
                        }
                    }
                if (tsl == null)
                    {
                    tsl = new TSL.TSL(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + TSLRepositoryDirectory + countryCode.ToLower() + ".tmp");
                    }
                if (tsl == null)
                    // Brak TSL z odpowiedniego kraju
                    throw new CryptographicException("Brak TSL");
                // Verification runs on every call, including for a TSL taken from the cache.
                if (tsl.Verify(DateTime.Now.ToUniversalTime(), tslPointers) != TSLVerificationStatus.Valid)
                    throw new CryptographicException("Niepoprawnie walidowany TSL");
                if(!found)
                    lastUsedTSLs.Add(tsl);
                // Weryfikacja wykorzystywanychh metod w publikowanych usługach
                TSPServicesList services = tsl.GetTSPServicesByDigitalId(cert.X509Certificate2);
                if (services.Count == 0)
                    // Certyfikat niezidentyfikowany na TSL
                    throw new CryptographicException("Brak usług identyfikowanych wskazanym certyfikatem");
                // Refines the first guess from the services the TSL lists for the certificate. An
                // end-entity certificate whose issuer has a QCCA service rated Qualified by
                // TrustService.GetType becomes QualifiedCertificate. A CA certificate (PCKCA)
                // takes the type of the first CA-type service. A TSA certificate takes the first
                // time-stamping service type, and later services no longer change it.
                foreach (TSPService service in services)
                    switch (service.ServiceInformation.ServiceTypeIdentifier)
                    {
                        case TrustServiceType.QTSTTSA:
                        case TrustServiceType.TSA:
                        case TrustServiceType.QCTSSTSA:
                            if (type == TrustServiceType.TSA)           
                                // Zmiana dla nadrzędnego TSA lub powtórze QTST to przyjmuje się typ nadany przez service
                                type = service.ServiceInformation.ServiceTypeIdentifier;
                            break;
                        case TrustServiceType.QCCA:
                        case TrustServiceType.PCKCA:
                        case TrustServiceType.NationalRootCAQC:
                            if (type == TrustServiceType.PCKCA)
                                // Zmiana na kwalifikowany certyfikat
                                type = service.ServiceInformation.ServiceTypeIdentifier;
                            else if (type == TrustServiceType.NotQualifiedCertificate)
                            {
                                ServiceType servType = TrustService.GetType(service.ServiceInformation.ServiceTypeIdentifier);
                                if (servType.Equals(ServiceType.Qualified))   // Dodatkowa weryfikacja na wypadek gdyby TSL był wygenerowany jeszcze w poprzednio
                                    type = TrustServiceType.QualifiedCertificate;
                            }
                            break;
                    }
            }
            catch
            {
                // A failure before any type was assigned means the certificate is untrusted. A
                // failure after it was classified as CA or TSA, for example when its country is
                // missing from the LOTL, reports an unrecognised service.
                if (type == TrustServiceType.NotQualifiedCertificate)
                    type = TrustServiceType.NotTrustedCertificate;
                else
                    type = TrustServiceType.UnreconizedService;
            }
            return type;
        }

	}
}
