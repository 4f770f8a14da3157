/*
 * Tests the trusted-list update against a local server. Update points the UrlLOTL setting at one
 * LOTL, clears the repository and hands FormCrlRefresh to Run, which shows the window, pumps
 * messages until its worker ends and dismisses any other form that opens. The checks then read the
 * window's label, the saved list files, the certificate and CRL stores, and a fresh eIDAS built
 * from what was saved. A theory feeds LOTLs that must fail, and a last test calls TSL.Verify
 * directly.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;
using Cryptography2.Certificates;
using Cryptography2.CRLs;
using Cryptography2.eIDAS;
using Cryptography2.TSL;
using Xunit;

namespace CyvoDor.Tests
{
    /// <summary>
    /// The trusted lists served by stubs/tsl.sh on 127.0.0.1:8180, fetched and checked as "Aktualizuj..." does.
    /// </summary>
    public class TslTests
    {
        const string Server = "http://127.0.0.1:8180/";
        /// <summary>
        /// File names are appended straight onto this string by plain concatenation, here and in
        /// the tests below.
        /// </summary>
        static readonly string Repository = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + eIDAS.TSLRepositoryDirectory;

        /// <summary>
        /// Runs the update window against the LOTL at lotl, from an empty repository, until its worker has
        /// finished, closing the message box a failed run shows; returns the window.
        /// </summary>
        internal static FormCrlRefresh Update(string lotl, ArrayList crlItems, out eIDAS eidas)
        {
            Properties.Settings.Default["UrlLOTL"] = Server + lotl;
            eIDAS.RebuildTSLRepository();
            // Removing the saved lists first means any eu.tmp or pl.tmp found afterwards was
            // written by this run.
            File.Delete(Repository + "eu.tmp");
            File.Delete(Repository + "pl.tmp");
            bool closeAfter = false;
            eidas = new eIDAS("PL", ApplicationRegistry.TripleDESKey, ApplicationRegistry.TripleDESIV);
            // crlItems is passed on by ref; the successful test finds its CRL entry in the
            // caller's list, so the window fills that same list.
            return Run(new FormCrlRefresh(eidas, ref crlItems, true, ref closeAfter, null));
        }

        static FormCrlRefresh Run(FormCrlRefresh form)
        {
            Timer closer = new Timer { Interval = 100 };
            closer.Tick += delegate
            {
                // Closes one form per tick that is not the update window, which dismisses a
                // failure message box; the break stops the foreach once the collection has
                // changed.
                foreach (Form open in Application.OpenForms)
                    if (open != form) { open.Close(); break; }
            };
            closer.Start();
            // the window may be shown well after it is made (as ShowDialog can be); its worker posts to it
            System.Threading.Thread.Sleep(2000);
            form.Show();
            // Pumps the message loop until Canceled turns false; after sixty seconds the window is
            // returned anyway and the assertions decide.
            for (DateTime end = DateTime.Now.AddSeconds(60); form.Canceled && DateTime.Now < end; )
                Application.DoEvents();
            closer.Stop();
            return form;
        }

        [Fact]
        public void UpdateSavesTheListsInstallsTheCaAndItsCrlAndMakesTheSignerQualified()
        {
            X509Certificate2 ca = Pki.Certificate("ca");
            X509Store store = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            // The CA certificate and any copy of its CRL in the Mono CA folder are removed first,
            // so finding them afterwards proves the update installed them.
            store.Remove(ca);
            store.Close();
            byte[] caCrl = File.ReadAllBytes(Pki.Path("ca.crl"));
            foreach (string file in Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono/certs/CA"), "*.crl"))
                if (File.ReadAllBytes(file).SequenceEqual(caCrl))
                    File.Delete(file);
            ArrayList crlItems = new ArrayList();

            eIDAS eidas;
            FormCrlRefresh form = Update("eu-lotl.xml", crlItems, out eidas);

            Assert.Equal("Aktualizacja TSL i CRL zakończona pomyślnie", form.Controls.Find("labelFriendlyName", true)[0].Text);
            Assert.True(File.Exists(Repository + "eu.tmp") && File.Exists(Repository + "pl.tmp"));
            store.Open(OpenFlags.ReadOnly);
            Assert.NotEmpty(store.Certificates.Find(X509FindType.FindByThumbprint, ca.Thumbprint, false));
            // Exactly one CRL entry: its text names the list and the CA, its second column the
            // address it was fetched from.
            ListViewItem crl = Assert.Single(crlItems.Cast<ListViewItem>());
            Assert.Equal("[TSL-PL] Test Qualified CA", crl.Text);
            Assert.Equal(Server + "ca.crl", crl.SubItems[1].Text);
            Assert.Contains(CRL.FindInStore(StoreName.CertificateAuthority, StoreLocation.CurrentUser, ca, Pki.Certificate("signer")).Cast<CRL>(), installed => installed.RawData.SequenceEqual(caCrl));
            form.Close();

            // A new eIDAS reads the lists just saved, independent of the window's instance.
            eidas = new eIDAS("PL", ApplicationRegistry.TripleDESKey, ApplicationRegistry.TripleDESIV);
            Assert.Equal(TrustServiceType.QualifiedCertificate, eidas.GetX509CertificateType(new Certificate(Pki.Certificate("signer"))));
            Assert.Equal(TrustServiceType.NotTrustedCertificate, eidas.GetX509CertificateType(new Certificate(Pki.Certificate("other"))));

            // the listed CA vouches for its chain; its CRL is in the CA store, not in another one
            Certificate signer = new Certificate(Pki.Certificate("signer"));
            Assert.Equal(X509CertificateStatus.Valid, signer.Verify(eidas, StoreName.CertificateAuthority, StoreLocation.CurrentUser, DateTime.UtcNow));
            Assert.Equal(X509CertificateStatus.CrlNotFound, signer.Verify(eidas, StoreName.AddressBook, StoreLocation.CurrentUser, DateTime.UtcNow));
        }

        [Theory]
        [InlineData("eu-lotl-forged.xml")]
        [InlineData("eu-lotl-expired.xml")]
        public void ALotlThatDoesNotVerifyIsReportedAndNotSaved(string lotl)
        {
            eIDAS eidas;
            FormCrlRefresh form = Update(lotl, new ArrayList(), out eidas);

            // notRefreshedCrl is private and read by reflection, so renaming it breaks this test
            // at run time, not at compile time.
            ArrayList failures = (ArrayList)typeof(FormCrlRefresh).GetField("notRefreshedCrl", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
            Assert.Contains("EU (TSL)", failures.Cast<string>());
            // A failed LOTL leaves eidas.LOTL null, and since Update cleared the repository,
            // neither list file exists.
            Assert.Null(eidas.LOTL);
            Assert.False(File.Exists(Repository + "eu.tmp") || File.Exists(Repository + "pl.tmp"));
        }

        [Fact]
        public void AWindowForGivenCrlPointsRefreshesThem()
        {
            bool closeAfter = false;
            FormCrlRefresh form = Run(new FormCrlRefresh(new[] { Server + "ca.crl" }, ref closeAfter, null));

            Assert.Equal("Aktualizacja TSL i CRL zakończona pomyślnie", form.Controls.Find("labelFriendlyName", true)[0].Text);
            form.Close();
        }

        [Fact]
        public void VerifyNamesAnUnknownSignerAListNotYetIssuedAndOneWithoutItsSignersCertificate()
        {
            TSL lotl = new TSL(new Uri(Server + "eu-lotl.xml"), null);
            OtherTSLPointers pointers = lotl.GetOtherTSLPointersBySchemeTerritory("EU");

            // With the EU pointers Verify reports Valid; with an empty set, UnknownSchemeOperator;
            // at a time two days back, NotYetValid.
            Assert.Equal(TSLVerificationStatus.Valid, lotl.Verify(DateTime.Now, pointers));
            Assert.Equal(TSLVerificationStatus.UnknownSchemeOperator, lotl.Verify(DateTime.Now, new OtherTSLPointers()));
            Assert.Equal(TSLVerificationStatus.NotYetValid, lotl.Verify(DateTime.Now.AddDays(-2), pointers));

            // Removing the first X509Data element in the XML-DSig namespace and rebuilding the TSL
            // from the edited document leaves its signature without the signer's certificate.
            XmlNode certificate = lotl.XmlDocument.GetElementsByTagName("X509Data", "http://www.w3.org/2000/09/xmldsig#")[0];
            certificate.ParentNode.RemoveChild(certificate);
            lotl = new TSL(lotl.XmlDocument);
            // Any message box shown during these checks is closed by this scope, so the test
            // cannot hang on one.
            using (SignTests.MessageBoxCloser())
            {
                Assert.Equal(TSLVerificationStatus.Incomplete, lotl.Verify(DateTime.Now, pointers));
                Assert.Equal(TSLVerificationStatus.Incomplete, lotl.Verify(DateTime.Now));
            }
        }
    }
}
