/*
 * Checks that GetRSACSP gives a provider only for a certificate whose key was imported into the
 * store: the imported signer gets a provider holding the certificate's public key, and a
 * certificate never imported gets null.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Cryptography2.CSP;
using Xunit;

namespace CyvoDor.Tests
{
    public class RSACSPTests
    {
        [Fact]
        public void OnlyACertificateWithItsKeyInTheStoreGetsAProvider()
        {
            X509Certificate2 signer = Pki.ImportSigner();

            RSACryptoServiceProvider provider = RSACSP.GetRSACSP(signer, IntPtr.Zero, null);

            Assert.Equal(signer.PublicKey.Key.ToXmlString(false), provider.ToXmlString(false));
            Assert.Null(RSACSP.GetRSACSP(Pki.Certificate("other"), IntPtr.Zero, null));
        }
    }
}
