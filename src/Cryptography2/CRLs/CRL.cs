using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace Cryptography2.CRLs
{
    public enum X509CRLFindBy
    {
        Signature,
        IssuerName
    }

    public class X509CRLEntry
    {
        public DateTime RevocationDate { get { throw new NotImplementedException(); } }
        public X509ExtensionCollection Extensions { get { throw new NotImplementedException(); } }
    }

    public class CRL
    {
        public CRL(byte[] der) { throw new NotImplementedException(); }
        public CRL(string url, WebProxy proxy) { throw new NotImplementedException(); }
        public byte[] RawData { get { throw new NotImplementedException(); } }
        public X500DistinguishedName Issuer { get { throw new NotImplementedException(); } }
        public bool Valid(DateTime time) { throw new NotImplementedException(); }
        public bool IssuedBy(X509Certificate2 issuer) { throw new NotImplementedException(); }
        public X509CRLEntry X509CertificateRevoked(X509Certificate2 certificate) { throw new NotImplementedException(); }
        public void Install(StoreName storeName, StoreLocation storeLocation) { throw new NotImplementedException(); }
        public static CRLCollection FindInStore(StoreName storeName, StoreLocation storeLocation, X509Certificate2 issuer, X509Certificate2 subject) { throw new NotImplementedException(); }
        public static CRLCollection FindInStore(StoreName storeName, StoreLocation storeLocation, X509Certificate2 subject, X509CRLFindBy findBy) { throw new NotImplementedException(); }
        public static CRLCollection FindInExtraStore(CRLCollection extraStore, X509Certificate2 issuer, X509CRLFindBy findBy) { throw new NotImplementedException(); }
    }

    public class CRLCollection : System.Collections.CollectionBase
    {
        public void Add(CRL crl) { List.Add(crl); }
    }
}
