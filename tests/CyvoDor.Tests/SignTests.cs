using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;
using Cryptography2.CertificatesStore;
using Cryptography2.CSP;
using Cryptography2.eIDAS;
using XAdES;
using Xunit;

namespace CyvoDor.Tests
{
    public class SignTests : IDisposable
    {
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cyvodor-sign-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() { Directory.SetCurrentDirectory(Path.GetTempPath()); Directory.Delete(folder, true); }

        /// <summary>
        /// While the returned timer runs, message boxes get closed as a user would close them.
        /// </summary>
        static Timer MessageBoxCloser()
        {
            Timer closer = new Timer { Interval = 200, Enabled = true };
            closer.Tick += (sender, e) => { foreach (Form form in new ArrayList(Application.OpenForms)) if (form.Modal) form.Close(); };
            return closer;
        }

        static eIDAS Eidas()
        {
            RSAPKCS1SHA256SignatureDescription.Register();
            return new eIDAS("PL", ApplicationRegistry.TripleDESKey, ApplicationRegistry.TripleDESIV);
        }

        /// <summary>
        /// Signs as FormSign does: the key of the signer's certificate in the store, a new document or
        /// the opened one, the signing time from NTP on this machine; a signed document is saved.
        /// </summary>
        static SignProcessStatus Sign(string document, bool newDocument, params string[] files)
        {
            X509Certificate2 signer = Store.FindCertificate(StoreName.My, StoreLocation.CurrentUser, Pki.ImportSigner().Thumbprint);
            XAdESXmlDocument xml = newDocument ? new XAdESXmlDocument() : new XAdESXmlDocument(document);
            SignProcessStatus status = NetCryptoApi.CreateSignature(xml, Eidas(), signer, RSACSP.GetRSACSP(signer, IntPtr.Zero, null), new ArrayList(files), new ArrayList { "127.0.0.1" }, null, null);
            if (status == SignProcessStatus.Valid)
                xml.Save(document);
            return status;
        }

        /// <summary>
        /// Opens and verifies as FormMain does (DocumentOpen, VerifyDocument), in the document's folder.
        /// </summary>
        static List<FormMain.SignatureInfo> Open(string document)
        {
            Directory.SetCurrentDirectory(Path.GetDirectoryName(document));
            XAdESXmlDocument xml = new XAdESXmlDocument(document);
            using (MessageBoxCloser())
                Assert.Equal(XmlSchemaValidationStatus.Valid, XAdESXmlDocument.ValidateAgainstSchema(xml));
            List<FormMain.SignatureInfo> signatures = new List<FormMain.SignatureInfo>();
            foreach (XmlElement signature in xml.Signatures)
            {
                FormMain.SignatureInfo info = new FormMain.SignatureInfo();
                info.status = NetCryptoApi.VerifySignature(Eidas(), new XAdESSignedXml(signature), ref info);
                signatures.Add(info);
            }
            return signatures;
        }

        string File(string name, string text)
        {
            string path = Path.Combine(folder, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ASignedDocumentVerifiesAndTakesASecondSignature()
        {
            eIDAS eidas;
            TslTests.Update("eu-lotl.xml", new ArrayList(), out eidas).Close();
            string document = Path.Combine(folder, "umowa.sxml");
            Assert.Equal(SignProcessStatus.Valid, Sign(document, true, File("umowa.txt", "Umowa"), File("aneks.txt", "Aneks")));

            FormMain.SignatureInfo signature = Assert.Single(Open(document));
            Assert.Equal(SignatureStatus.Valid, signature.status);
            Assert.Equal(Pki.Certificate("signer").Thumbprint, signature.x509.Thumbprint);
            Assert.InRange(signature.signingTimeUtc, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);

            Assert.Equal(SignProcessStatus.Valid, Sign(document, false, Path.Combine(folder, "umowa.txt"), Path.Combine(folder, "aneks.txt")));
            List<FormMain.SignatureInfo> signatures = Open(document);
            Assert.Equal(2, signatures.Count);
            Assert.All(signatures, s => Assert.Equal(SignatureStatus.Valid, s.status));
        }

        [Fact]
        public void AChangedOrMissingFileFailsTheSignature()
        {
            string document = Path.Combine(folder, "umowa.sxml");
            Assert.Equal(SignProcessStatus.Valid, Sign(document, true, File("umowa.txt", "Umowa"), File("aneks.txt", "Aneks")));

            File("aneks.txt", "Anekd");
            Assert.Equal(SignatureStatus.NotValid, Open(document)[0].status);
            System.IO.File.Delete(Path.Combine(folder, "aneks.txt"));
            Assert.Equal(SignatureStatus.ReferenceFileNotFound, Open(document)[0].status);
        }

        [Fact]
        public void ADocumentThatIsNotASignedOneFailsTheSchema()
        {
            XAdESXmlDocument document = new XAdESXmlDocument();
            document.LoadXml("<Dokument><Tresc>Ala ma kota</Tresc></Dokument>");
            using (MessageBoxCloser())
                Assert.Equal(XmlSchemaValidationStatus.NotValid, XAdESXmlDocument.ValidateAgainstSchema(document));
        }

        [Fact]
        public void TheProgramStartedWithASignedDocumentOpensIt()
        {
            string document = Path.Combine(folder, "umowa.sxml");
            Assert.Equal(SignProcessStatus.Valid, Sign(document, true, File("umowa.txt", "Umowa")));
            using (MessageBoxCloser())
            using (FormMain form = new FormMain(document))
            {
                form.Show();
                Application.DoEvents();
                Assert.Single(((TreeView)typeof(FormMain).GetField("treeViewSigns", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form)).Nodes);
            }
        }
    }
}
