using System;
using System.Security.Cryptography.X509Certificates;

namespace Cryptography2.Certificates
{
    public class X500CertificateName
    {
        public X500CertificateName(X500DistinguishedName name) { throw new NotImplementedException(); }
        public string Name { get { throw new NotImplementedException(); } }
        public string Format(bool multiLine) { throw new NotImplementedException(); }
    }
}
