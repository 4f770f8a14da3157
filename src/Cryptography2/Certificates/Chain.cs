using System;
using System.Security.Cryptography.X509Certificates;

namespace Cryptography2.Certificates
{
    public class Chain
    {
        public static bool Build(ref X509Chain chain, X509Certificate2 certificate) { throw new NotImplementedException(); }
    }
}
