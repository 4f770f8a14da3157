using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;
using Mono.Security;
using MonoX509 = Mono.Security.X509;

namespace Cryptography2.CRLs
{
    /// <summary>
    /// Sposób wyszukiwania list CRL wystawcy certyfikatu
    /// </summary>
    public enum X509CRLFindBy
    {
        /// <summary>
        /// Podpis listy CRL sprawdzany kluczem wystawcy
        /// </summary>
        Signature,
        /// <summary>
        /// Nazwa wystawcy listy CRL
        /// </summary>
        IssuerName
    }

    /// <summary>
    /// Pozycja listy CRL - unieważniony certyfikat
    /// </summary>
    public class X509CRLEntry
    {
        private DateTime revocationDate;
        private X509ExtensionCollection extensions = new X509ExtensionCollection();

        internal X509CRLEntry(MonoX509.X509Crl.X509CrlEntry entry)
        {
            revocationDate = entry.RevocationDate;
            foreach (MonoX509.X509Extension extension in entry.Extensions)
                extensions.Add(new X509Extension(extension.Oid, extension.Value.Value, extension.Critical));
        }

        /// <summary>
        /// Data unieważnienia certyfikatu (UTC)
        /// </summary>
        public DateTime RevocationDate { get { return revocationDate; } }

        /// <summary>
        /// Rozszerzenia pozycji, m.in. powód unieważnienia (2.5.29.21)
        /// </summary>
        public X509ExtensionCollection Extensions { get { return extensions; } }
    }

    /// <summary>
    /// Lista unieważnionych certyfikatów (CRL) X.509
    /// </summary>
    public class CRL
    {
        private MonoX509.X509Crl crl;
        private X500DistinguishedName issuer;

        /// <summary>
        /// Konstruktor listy CRL z postaci DER
        /// </summary>
        /// <param name="der">Lista CRL kodowana DER</param>
        public CRL(byte[] der)
        {
            crl = new MonoX509.X509Crl(der);
            // TBSCertList: version (opcjonalnie), signature, issuer
            ASN1 tbsCertList = new ASN1(der)[0];
            issuer = new X500DistinguishedName(tbsCertList[(tbsCertList[0].Tag == 0x02) ? 2 : 1].GetBytes());
        }

        /// <summary>
        /// Konstruktor pobierający listę CRL z punktu dystrybucji (DER lub PEM/Base64)
        /// </summary>
        /// <param name="url">Adres punktu dystrybucji CRL</param>
        /// <param name="proxy">Serwer proxy HTTP</param>
        public CRL(string url, WebProxy proxy) : this(Download(url, proxy)) { }

        private static byte[] Download(string url, WebProxy proxy)
        {
            WebClient client = new WebClient();
            client.Proxy = proxy;
            byte[] data = client.DownloadData(url);
            if (data.Length > 0 && data[0] != 0x30)
                data = Convert.FromBase64String(Regex.Replace(Encoding.ASCII.GetString(data), "-----[^-]*-----", string.Empty));
            return data;
        }

        /// <summary>
        /// Lista CRL kodowana DER
        /// </summary>
        public byte[] RawData { get { return crl.RawData; } }

        /// <summary>
        /// Nazwa wystawcy listy CRL
        /// </summary>
        public X500DistinguishedName Issuer { get { return issuer; } }

        /// <summary>
        /// Metoda sprawdzająca, czy lista CRL jest aktualna w zadanej dacie (UTC)
        /// </summary>
        /// <param name="time">Data sprawdzenia</param>
        /// <returns>True - thisUpdate &lt;= time &lt;= nextUpdate</returns>
        public bool Valid(DateTime time)
        {
            return crl.WasCurrent(time);
        }

        /// <summary>
        /// Metoda sprawdzająca podpis listy CRL kluczem publicznym wskazanego certyfikatu
        /// </summary>
        /// <param name="issuer">Certyfikat wystawcy listy CRL</param>
        /// <returns>True - lista CRL podpisana kluczem wystawcy</returns>
        public bool IssuedBy(X509Certificate2 issuer)
        {
            try
            {
                return crl.VerifySignature(issuer.PublicKey.Key);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Metoda zwracająca pozycję listy CRL dla certyfikatu
        /// </summary>
        /// <param name="certificate">Sprawdzany certyfikat</param>
        /// <returns>Pozycja listy CRL lub null, gdy certyfikatu nie ma na liście</returns>
        public X509CRLEntry X509CertificateRevoked(X509Certificate2 certificate)
        {
            if (!SameName(issuer, certificate.IssuerName))
                return null;
            MonoX509.X509Crl.X509CrlEntry entry = crl.GetCrlEntry(certificate.GetSerialNumber());
            return (entry == null) ? null : new X509CRLEntry(entry);
        }

        /// <summary>
        /// Metoda zapisująca listę CRL w magazynie (obok certyfikatów, jak certmgr -add -crl)
        /// </summary>
        /// <param name="storeName">Nazwa magazynu</param>
        /// <param name="storeLocation">Lokalizacja magazynu</param>
        public void Install(StoreName storeName, StoreLocation storeLocation)
        {
            OpenStore(storeName, storeLocation).Import(crl);
        }

        /// <summary>
        /// Metoda wyszukująca w magazynie listy CRL podpisane przez wystawcę certyfikatu
        /// </summary>
        /// <param name="storeName">Nazwa magazynu</param>
        /// <param name="storeLocation">Lokalizacja magazynu</param>
        /// <param name="issuer">Wystawca certyfikatu</param>
        /// <param name="subject">Sprawdzany certyfikat</param>
        /// <returns>Kolekcja list CRL</returns>
        public static CRLCollection FindInStore(StoreName storeName, StoreLocation storeLocation, X509Certificate2 issuer, X509Certificate2 subject)
        {
            CRLCollection crls = new CRLCollection();
            foreach (CRL crl in FindInStore(storeName, storeLocation, subject, X509CRLFindBy.IssuerName))
            {
                if (crl.IssuedBy(issuer))
                    crls.Add(crl);
            }
            return crls;
        }

        /// <summary>
        /// Metoda wyszukująca w magazynie listy CRL wystawcy certyfikatu
        /// </summary>
        /// <param name="storeName">Nazwa magazynu</param>
        /// <param name="storeLocation">Lokalizacja magazynu</param>
        /// <param name="subject">Sprawdzany certyfikat</param>
        /// <param name="findBy">Sposób wyszukiwania (w magazynie - po nazwie wystawcy certyfikatu)</param>
        /// <returns>Kolekcja list CRL</returns>
        public static CRLCollection FindInStore(StoreName storeName, StoreLocation storeLocation, X509Certificate2 subject, X509CRLFindBy findBy)
        {
            CRLCollection crls = new CRLCollection();
            foreach (MonoX509.X509Crl crl in OpenStore(storeName, storeLocation).Crls)
            {
                CRL item = new CRL(crl.RawData);
                if (SameName(item.Issuer, subject.IssuerName))
                    crls.Add(item);
            }
            return crls;
        }

        /// <summary>
        /// Metoda wyszukująca w kolekcji listy CRL wystawcy
        /// </summary>
        /// <param name="extraStore">Kolekcja list CRL</param>
        /// <param name="issuer">Wystawca certyfikatu</param>
        /// <param name="findBy">Po podpisie kluczem wystawcy lub po nazwie wystawcy</param>
        /// <returns>Kolekcja list CRL</returns>
        public static CRLCollection FindInExtraStore(CRLCollection extraStore, X509Certificate2 issuer, X509CRLFindBy findBy)
        {
            CRLCollection crls = new CRLCollection();
            foreach (CRL crl in extraStore)
            {
                if (SameName(crl.Issuer, issuer.SubjectName) && (findBy == X509CRLFindBy.IssuerName || crl.IssuedBy(issuer)))
                    crls.Add(crl);
            }
            return crls;
        }

        private static bool SameName(X500DistinguishedName name1, X500DistinguishedName name2)
        {
            return Convert.ToBase64String(name1.RawData) == Convert.ToBase64String(name2.RawData);
        }

        // Magazyny CurrentUser pod Mono to katalogi ~/.config/.mono/certs (CertificateAuthority -> CA, Root -> Trust)
        private static MonoX509.X509Store OpenStore(StoreName storeName, StoreLocation storeLocation)
        {
            string name = (storeName == StoreName.CertificateAuthority) ? MonoX509.X509Stores.Names.IntermediateCA :
                          (storeName == StoreName.Root) ? MonoX509.X509Stores.Names.TrustedRoot : storeName.ToString();
            return ((storeLocation == StoreLocation.CurrentUser) ? MonoX509.X509StoreManager.CurrentUser : MonoX509.X509StoreManager.LocalMachine).Open(name, true);
        }
    }

    /// <summary>
    /// Kolekcja list CRL
    /// </summary>
    public class CRLCollection : System.Collections.CollectionBase
    {
        public void Add(CRL crl) { List.Add(crl); }
    }
}
