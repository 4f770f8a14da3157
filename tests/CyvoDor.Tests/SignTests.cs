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
using Cryptography2.RFC3161;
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
        internal static Timer MessageBoxCloser()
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
            return Sign(document, newDocument, null, files);
        }

        static SignProcessStatus Sign(string document, bool newDocument, TSAConfig tsaConfig, params string[] files)
        {
            X509Certificate2 signer = Store.FindCertificate(StoreName.My, StoreLocation.CurrentUser, Pki.ImportSigner().Thumbprint);
            XAdESXmlDocument xml = newDocument ? new XAdESXmlDocument() : new XAdESXmlDocument(document);
            SignProcessStatus status = NetCryptoApi.CreateSignature(xml, Eidas(), signer, RSACSP.GetRSACSP(signer, IntPtr.Zero, null), new ArrayList(files), new ArrayList { "127.0.0.1" }, tsaConfig, null);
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
        public void ASignatureTimeStampIsReadBackAndARefusalOrAForeignTokenFails()
        {
            eIDAS eidas;
            TslTests.Update("eu-lotl.xml", new ArrayList(), out eidas).Close();
            string document = Path.Combine(folder, "umowa.sxml"), file = File("umowa.txt", "Umowa");
            Assert.Equal(SignProcessStatus.Valid, Sign(document, true, Tsa(TimeStampTests.Tsa, String.Empty), file));
            FormMain.SignatureInfo signature = Assert.Single(Open(document));
            Assert.Equal(SignatureAttributesStatus.Valid, signature.timeStampStatus);
            Assert.Equal(Pki.Certificate("tsa").Thumbprint, signature.x509TSA.Thumbprint);
            Assert.InRange(signature.timestampDateTimeUtc, signature.signingTimeUtc.AddSeconds(-2), DateTime.UtcNow);

            // the token of another hash in place of the signature's
            TimeStamp other = new TimeStamp("2.16.840.1.101.3.4.2.1", new byte[32], String.Empty, 1, true);
            Assert.True(other.GetResponse(TimeStampTests.Tsa, null));
            XmlDocument xml = new XmlDocument { PreserveWhitespace = true };
            xml.Load(document);
            xml.GetElementsByTagName("EncapsulatedTimeStamp", "http://uri.etsi.org/01903/v1.3.2#")[0].InnerText = Convert.ToBase64String(other.Response.timeStampToken.Encode());
            xml.Save(document);
            signature = Assert.Single(Open(document));
            Assert.Equal(SignatureAttributesStatus.NotValid, signature.timeStampStatus);

            // a policy the TSA does not serve, and an answer to another nonce
            Assert.Equal(SignProcessStatus.ResponseBadStatus, Sign(document, true, Tsa(TimeStampTests.Tsa, "1.2.3.9"), file));
            TimeStampTests.RelayOnce(request => { request[request.Length - 4] ^= 1; return request; });
            Assert.Equal(SignProcessStatus.ResponseBadStatus, Sign(document, true, Tsa(TimeStampTests.Relay, String.Empty), file));
        }

        static TSAConfig Tsa(string uri, string policy)
        {
            return new TSAConfig(new Uri(uri), false, policy, "2.16.840.1.101.3.4.2.1", TSAAuthorizationMode.NotRequired, null);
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
