/*
 * Tests Certificate.Verify and the certificate and CRL stores against a hierarchy that the CrlPki
 * fixture builds once per test class by running a shell script, installing its root in the user's
 * Root store and undoing both in Dispose. Each test loads certificates and CRLs by file name from
 * the fixture's directory. The verify cases pass no trusted list, all six CA certificates as chain
 * candidates and a chosen set of CRLs, so each expected status rests on which CRLs are supplied,
 * the validity periods and the hierarchy itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Cryptography2.Certificates;
using Cryptography2.CRLs;
using Cryptography2.CertificatesStore;
using Cryptography2.eIDAS;
using Xunit;

namespace CyvoDor.Tests
{
    /// <summary>
    /// A CA hierarchy of the tests' own, made by crl-pki.sh with openssl (names unique to the run);
    /// its root is trusted while the tests run, as a user trusts one: in CurrentUser Root.
    /// </summary>
    public class CrlPki : IDisposable
    {
        /// <summary>
        /// GUID-named so concurrent runs work in separate directories; the script also receives the
        /// folder name.
        /// </summary>
        public readonly string Dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "crl-" + Guid.NewGuid().ToString("N"));

        public CrlPki()
        {
            // The script path is resolved relative to the test assembly's output folder.
            Pki.Run("bash", System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../crl-pki.sh")) + " " + Dir + " " + System.IO.Path.GetFileName(Dir));
            Roots(store => store.Add(Certificate("root")));
        }

        /// <summary>
        /// The root must be removed before the directory goes, because Certificate reads the root
        /// file from Dir.
        /// </summary>
        public void Dispose() { Roots(store => store.Remove(Certificate("root"))); Directory.Delete(Dir, true); }

        /// <summary>
        /// Open, change and Close in one place; every Root store change in these tests goes through
        /// here.
        /// </summary>
        public static void Roots(Action<X509Store> change)
        {
            X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            change(store);
            store.Close();
        }

        public X509Certificate2 Certificate(string name) { return new X509Certificate2(System.IO.Path.Combine(Dir, name + ".cer")); }

        public CRL Crl(string name) { return new CRL(File.ReadAllBytes(System.IO.Path.Combine(Dir, name + ".crl"))); }

        public X509Certificate2Collection CAs()
        {
            X509Certificate2Collection cas = new X509Certificate2Collection();
            // Every case gets the same six CA certificates, so the cases differ only in the
            // subject and the CRLs passed.
            foreach (string name in new[] { "root", "ca", "ca-revoked", "ca-hold", "ca-expired", "rogue" })
                cas.Add(Certificate(name));
            return cas;
        }
    }

    public class CertificateVerifyTests : IClassFixture<CrlPki>
    {
        private readonly CrlPki pki;

        public CertificateVerifyTests(CrlPki pki) { this.pki = pki; }

        private static eIDAS NoTrustedList() { return new eIDAS("PL", null, null); }

        /// <summary>
        /// crls is a space-separated list of CRL file names. For example, good with only root lacks
        /// its issuing CA's CRL and gives CrlNotFound, while good with only ca lacks the root's CRL
        /// covering the intermediate and gives ChainCrlNotFound; root against root-stale shows a
        /// root is checked against its own CRL too.
        /// </summary>
        [Theory]
        [InlineData("good", "ca root", X509CertificateStatus.Valid)]
        [InlineData("revoked", "ca root", X509CertificateStatus.Revoked)]
        [InlineData("unspecified", "ca root", X509CertificateStatus.Revoked)]
        [InlineData("hold", "ca root", X509CertificateStatus.Hold)]
        [InlineData("good", "root", X509CertificateStatus.CrlNotFound)]
        [InlineData("good", "ca-stale root", X509CertificateStatus.CrlTimeNotValid)]
        [InlineData("root", "root-stale", X509CertificateStatus.CrlTimeNotValid)]
        [InlineData("expired", "ca root", X509CertificateStatus.TimeNotValid)]
        [InlineData("ca-revoked-user", "root ca-revoked", X509CertificateStatus.ChainRevoked)]
        [InlineData("ca-hold-user", "root ca-hold", X509CertificateStatus.ChainHold)]
        [InlineData("good", "ca", X509CertificateStatus.ChainCrlNotFound)]
        [InlineData("good", "ca root-stale", X509CertificateStatus.ChainCrlTimeNotValid)]
        [InlineData("ca-expired-user", "root ca-expired", X509CertificateStatus.ChainTimeNotValid)]
        [InlineData("rogue-user", "rogue", X509CertificateStatus.ChainNotBuild)]
        public void VerifyWithTheSignaturesCertificatesAndCrls(string certificate, string crls, X509CertificateStatus expected)
        {
            CRLCollection crlStore = new CRLCollection();
            foreach (string crl in crls.Split(' '))
                crlStore.Add(pki.Crl(crl));

            Certificate subject = new Certificate(pki.Certificate(certificate));
            // The check time is the current UTC time, so the expired and stale cases depend on the
            // script's validity periods relative to now.
            Assert.Equal(expected, subject.Verify(NoTrustedList(), pki.CAs(), crlStore, DateTime.UtcNow));
        }

        [Fact]
        public void TheStoreListsItsExpiredCertificatesUnlessOnlyValidOnesAreAsked()
        {
            X509Certificate2 expired = pki.Certificate("expired");
            CrlPki.Roots(store => store.Add(expired));
            // The last argument of Store.Certificates filters: false lists the expired
            // certificate, true leaves it out.
            Assert.Contains(Store.Certificates(StoreName.Root, StoreLocation.CurrentUser, false).Cast<X509Certificate2>(), c => c.Thumbprint == expired.Thumbprint);
            Assert.DoesNotContain(Store.Certificates(StoreName.Root, StoreLocation.CurrentUser, true).Cast<X509Certificate2>(), c => c.Thumbprint == expired.Thumbprint);
            CrlPki.Roots(store => store.Remove(expired));
        }

        [Fact]
        public void CrlsInstalledInTheUsersStoreVerifyTheirCertificates()
        {
            // No CRL collection is passed below, so the results rest on these two CRLs installed
            // in the user's CertificateAuthority store; ca-hold's CRL is not installed, hence
            // CrlNotFound for its user.
            pki.Crl("ca").Install(StoreName.CertificateAuthority, StoreLocation.CurrentUser);
            pki.Crl("root").Install(StoreName.CertificateAuthority, StoreLocation.CurrentUser);

            Assert.Equal(X509CertificateStatus.Valid, new Certificate(pki.Certificate("good")).Verify(NoTrustedList(), pki.CAs(), null, DateTime.UtcNow));
            Assert.Equal(X509CertificateStatus.Revoked, new Certificate(pki.Certificate("revoked")).Verify(NoTrustedList(), pki.CAs(), null, DateTime.UtcNow));
            Assert.Equal(X509CertificateStatus.CrlNotFound, new Certificate(pki.Certificate("ca-hold-user")).Verify(NoTrustedList(), pki.CAs(), null, DateTime.UtcNow));
        }

        [Fact]
        public void ACrlDownloadedAsDerOrPemAndInstalledIsFoundInTheStore()
        {
            // Both fetch the same CRL from a local server the tests expect on port 8180, one as
            // DER and one as PEM; equal RawData shows PEM is decoded to the same bytes.
            CRL der = new CRL("http://127.0.0.1:8180/ca.crl", new WebProxy());
            CRL pem = new CRL("http://127.0.0.1:8180/ca.crl.pem", new WebProxy());
            Assert.Equal(der.RawData, pem.RawData);

            // what an earlier run left there goes first
            string store = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono/certs/CA");
            // Matching by content rather than file name removes earlier copies whatever they were
            // named, so the find below can only succeed through this Install; the path is Mono's
            // per-user CA store.
            foreach (string file in Directory.Exists(store) ? Directory.GetFiles(store, "*.crl") : new string[0])
                if (File.ReadAllBytes(file).SequenceEqual(der.RawData))
                    File.Delete(file);

            pem.Install(StoreName.CertificateAuthority, StoreLocation.CurrentUser);

            // Pki here is the shared fixture class, not CrlPki; the CRL must be found for ca and
            // signer, and nothing for other-ca.
            CRLCollection found = CRL.FindInStore(StoreName.CertificateAuthority, StoreLocation.CurrentUser, Pki.Certificate("ca"), Pki.Certificate("signer"));
            Assert.Contains(found.Cast<CRL>(), crl => crl.RawData.SequenceEqual(der.RawData));
            Assert.Empty(CRL.FindInStore(StoreName.CertificateAuthority, StoreLocation.CurrentUser, Pki.Certificate("other-ca"), Pki.Certificate("signer")));
        }
    }
}
