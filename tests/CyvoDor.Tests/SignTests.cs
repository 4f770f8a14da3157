/*
 * Drives signing and verification end to end against the local services and the test PKI that Pki
 * exposes. Documents are signed as FormSign does, then reopened and verified as FormMain does. The
 * main window's private handlers are invoked by reflection while WinForms timers read or close the
 * modal windows they open. Each test writes its documents and referenced files in its own
 * temporary folder, which Dispose removes. The helpers rely on two orders: the signer is imported
 * into the store before its key is looked up, and a timer is started before any call that may show
 * a modal window, because such a call returns only once the window is closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml;
using Cryptography2.Certificates;
using Cryptography2.CertificatesStore;
using Cryptography2.CSP;
using Cryptography2.eIDAS;
using Cryptography2.NTP;
using Cryptography2.RFC3161;
using Cryptography2.TimeZone;
using XAdES;
using Xunit;

namespace CyvoDor.Tests
{
    public class SignTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder, named with
        /// a GUID in "N" form (32 hex digits, no hyphens).
        /// </summary>
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cyvodor-sign-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// Open moves the working directory into folder, so it is moved back to the temporary path
        /// first; otherwise the process's own current directory could block the recursive delete.
        /// </summary>
        public void Dispose() { Directory.SetCurrentDirectory(Path.GetTempPath()); Directory.Delete(folder, true); }

        /// <summary>
        /// While the returned timer runs, message boxes get closed as a user would close them.
        /// </summary>
        internal static Timer MessageBoxCloser()
        {
            // A WinForms timer ticks from the message loop, so it keeps firing inside the nested
            // loop of a modal window or message box and can close that window; disposing the timer
            // stops it.
            Timer closer = new Timer { Interval = 200, Enabled = true };
            // OpenForms is copied first because closing a form removes it from that collection
            // while the loop runs.
            closer.Tick += (sender, e) => { foreach (Form form in new ArrayList(Application.OpenForms)) if (form.Modal) form.Close(); };
            return closer;
        }

        static eIDAS Eidas()
        {
            // This runs on every Eidas() call, so every signing or verifying path has the
            // RSA-SHA256 signature description registered before it starts.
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

        /// <summary>
        /// The NTP servers as the window hands them to FormSign, with the NtpServers setting pointed at
        /// this machine as stubs/ntp.sh does.
        /// </summary>
        static readonly Lazy<ArrayList> NtpSerwers = new Lazy<ArrayList>(() =>
        {
            // The setting is changed before the window is created, so the list the window hands
            // out is built with it; Lazy does this once and shares the list among all tests.
            Properties.Settings.Default["NtpServers"] = new StringCollection { "127.0.0.1", "127.0.0.1" };
            // The private method is invoked by reflection on a throwaway window, and that window
            // is disposed once the list is returned.
            using (FormMain form = new FormMain())
                return (ArrayList)typeof(FormMain).GetMethod("NtpSerwers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, null);
        });

        static SignProcessStatus Sign(string document, bool newDocument, TSAConfig tsaConfig, params string[] files)
        {
            // The signer is imported again on every call, then fetched from the store by
            // thumbprint; a certificate loaded from its .cer file alone gets no provider from
            // GetRSACSP, as RSACSPTests checks.
            X509Certificate2 signer = Store.FindCertificate(StoreName.My, StoreLocation.CurrentUser, Pki.ImportSigner().Thumbprint);
            XAdESXmlDocument xml = newDocument ? new XAdESXmlDocument() : new XAdESXmlDocument(document);
            // If a listed file does not exist, this returns SignFailt, as
            // AChangedOrMissingFileFailsTheSignature shows.
            SignProcessStatus status = NetCryptoApi.CreateSignature(xml, Eidas(), signer, RSACSP.GetRSACSP(signer, IntPtr.Zero, null), new ArrayList(files), NtpSerwers.Value, tsaConfig, null);
            // Only a Valid result is saved, so a failed attempt leaves the document on disk
            // unchanged, and later tests count signatures on that basis.
            if (status == SignProcessStatus.Valid)
                xml.Save(document);
            return status;
        }

        /// <summary>
        /// Opens and verifies as FormMain does (DocumentOpen, VerifyDocument), in the document's folder.
        /// </summary>
        static List<FormMain.SignatureInfo> Open(string document)
        {
            // Verification runs from the document's folder, which is also where File wrote the
            // referenced files.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(document));
            XAdESXmlDocument xml = new XAdESXmlDocument(document);
            // Schema validation may show a message box; the closer dismisses it so the call can
            // return, and the using block stops the closer right after.
            using (MessageBoxCloser())
                Assert.Equal(XmlSchemaValidationStatus.Valid, XAdESXmlDocument.ValidateAgainstSchema(xml));
            List<FormMain.SignatureInfo> signatures = new List<FormMain.SignatureInfo>();
            foreach (XmlElement signature in xml.Signatures)
            {
                FormMain.SignatureInfo info = new FormMain.SignatureInfo();
                // The call fills info through ref, and its return value is written into
                // info.status after that, so the returned status is the one kept.
                info.status = NetCryptoApi.VerifySignature(Eidas(), new XAdESSignedXml(signature), ref info);
                signatures.Add(info);
            }
            return signatures;
        }

        /// <summary>
        /// Opens the document in the window, selects its first signature and clicks the button; the window
        /// it opens is read (the status of a certificate dialog, the text of the details) and closed, as are
        /// message boxes. Returns the signature's label.
        /// </summary>
        static string Window(string document, string button, out string shown)
        {
            // text stays null unless a details window or a certificate dialog is read.
            string label, text = null;
            // The timer is created before the window so it is already running when the handler
            // blocks in a modal window.
            using (Timer reader = new Timer { Interval = 200, Enabled = true })
            using (FormMain form = new FormMain(document))
            {
                reader.Tick += delegate
                {
                    foreach (Form open in new ArrayList(Application.OpenForms))
                        if (open.Modal)
                        {
                            // The text is read before Close, from controls found by name anywhere
                            // in the window; for a certificate dialog only the value column of the
                            // "Status weryfikacji" row is kept, and a later window overwrites an
                            // earlier reading.
                            if (open is FormSignDetails)
                                text = open.Controls.Find("richTextBoxSignDetails", true)[0].Text;
                            else if (open is Cryptography2.Certificates.CertificateDialog)
                                foreach (ListViewItem row in ((ListView)open.Controls.Find("listViewCertificateDetails", true)[0]).Items)
                                    if (row.Text == "Status weryfikacji")
                                        text = row.SubItems[1].Text;
                            // Every modal window is closed, including message boxes of neither
                            // kind, so the handler can return.
                            open.Close();
                        }
                };
                form.Show();
                // DoEvents runs the messages that Show queued, so the window opens the document
                // and fills its tree before the tree is read.
                Application.DoEvents();
                // treeViewSigns is private and reached by reflection; the label is read after the
                // first node is selected and before the click.
                TreeView signs = (TreeView)typeof(FormMain).GetField("treeViewSigns", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form);
                signs.SelectedNode = signs.Nodes[0];
                label = signs.SelectedNode.Text;
                // The handler is invoked with the window as sender, and it returns only after the
                // timer has closed the windows it opened; the using blocks then dispose the window
                // and the timer before the reading is handed back.
                typeof(FormMain).GetMethod(button, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
            }
            shown = text;
            return label;
        }

        /// <summary>
        /// GetField returns null for a field name that does not exist, so a renamed field shows up
        /// here as a NullReferenceException.
        /// </summary>
        static T Field<T>(FormMain form, string name)
        {
            return (T)typeof(FormMain).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>
        /// Runs FormSign as the window does: its message boxes get closed, and its "Zamknij" clicked once it offers it.
        /// </summary>
        static DialogResult SignDialog(string document, SignatureType type, params string[] files)
        {
            // The store's copy of the signer is fetched, as in Sign, so the dialog gets a
            // certificate that has its key.
            X509Certificate2 signer = Store.FindCertificate(StoreName.My, StoreLocation.CurrentUser, Pki.ImportSigner().Thumbprint);
            using (Timer closer = new Timer { Interval = 200, Enabled = true })
            using (FormSign dialog = new FormSign(Eidas(), signer, document, new ArrayList(files), type, NtpSerwers.Value, null, null))
            {
                Button close = (Button)dialog.Controls.Find("buttonCancel", true)[0];
                // The button is found before the dialog is shown; each tick closes every modal
                // window except the dialog itself, which is modal once ShowDialog runs, and then
                // checks the button's caption.
                closer.Tick += delegate
                {
                    foreach (Form form in new ArrayList(Application.OpenForms))
                        if (form != dialog && form.Modal)
                            form.Close();
                    if (close.Text == "Zamknij")
                        close.PerformClick();
                };
                // ShowDialog returns whatever result the dialog has set when the click on
                // "Zamknij" closes it.
                return dialog.ShowDialog();
            }
        }

        string File(string name, string text)
        {
            // An existing file is overwritten, which the tests use to change a referenced file in
            // place; the full path is returned so it can be passed as a reference.
            string path = Path.Combine(folder, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ASignedDocumentVerifiesAndTakesASecondSignature()
        {
            eIDAS eidas;
            // The trust list is loaded from eu-lotl.xml through TslTests.Update before any
            // signing, and what Update returns is closed at once.
            TslTests.Update("eu-lotl.xml", new ArrayList(), out eidas).Close();
            string document = Path.Combine(folder, "umowa.sxml");
            // Both File calls run before Sign, so both files exist when the new document is signed
            // over them.
            Assert.Equal(SignProcessStatus.Valid, Sign(document, true, File("umowa.txt", "Umowa"), File("aneks.txt", "Aneks")));

            FormMain.SignatureInfo signature = Assert.Single(Open(document));
            Assert.Equal(SignatureStatus.Valid, signature.status);
            Assert.Equal(Pki.Certificate("signer").Thumbprint, signature.x509.Thumbprint);
            // The signing time comes from the NTP server on this machine, so it must fall within
            // the last minute of the local UTC clock.
            Assert.InRange(signature.signingTimeUtc, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);

            // With newDocument false the saved file is loaded and a second signature is added; the
            // files are passed by path because they already exist.
            Assert.Equal(SignProcessStatus.Valid, Sign(document, false, Path.Combine(folder, "umowa.txt"), Path.Combine(folder, "aneks.txt")));
            List<FormMain.SignatureInfo> signatures = Open(document);
            Assert.Equal(2, signatures.Count);
            Assert.All(signatures, s => Assert.Equal(SignatureStatus.Valid, s.status));
        }

        /// <summary>
        /// The signing time's NTP server on this machine, asked twice and by an IPv6 form of its address;
        /// the server's time is Polish time, the local clock that of this machine.
        /// </summary>
        [Fact]
        public void TheNtpServerAnswersAgainAndByIPv6WithItsPrecisionDelayAndOffset()
        {
            NTP ntp = new NTP("127.0.0.1", 3, false);
            // Both calls must succeed, so the server has to answer a repeated query from the same
            // client.
            Assert.True(ntp.Synchronize() && ntp.Synchronize());
            Assert.InRange(ntp.Precision(), 0, 1);
            Assert.InRange(ntp.RoundTripDelay(), -1, 1000);
            // LocalClockOffset is compared with the gap between the converter's local time and
            // this machine's local time; if that gap is one hour, the offset must lie between
            // 3,599,000 and 3,601,000 ms.
            Assert.InRange(ntp.LocalClockOffset() - (new TimeZoneConverter().ToLocalTime(DateTime.UtcNow) - DateTime.Now).TotalMilliseconds, -1000, 1000);
            // The IPv4-mapped IPv6 form of the loopback address must reach the same server.
            Assert.True(new NTP("::ffff:127.0.0.1", 3, false).Synchronize());
        }

        [Fact]
        public void TheSignDialogEndsWithOkOnlyForASignatureItMade()
        {
            string document = Path.Combine(folder, "umowa.sxml"), file = File("umowa.txt", "Umowa");
            // The first dialog signs a new document over one file and must end with OK.
            Assert.Equal(DialogResult.OK, SignDialog(document, SignatureType.Signature, file));
            // a file gone before signing, and a countersignature, which the dialog does not make
            Assert.Equal(DialogResult.Cancel, SignDialog(document, SignatureType.Multisignature, file, Path.Combine(folder, "brak.txt")));
            Assert.Equal(DialogResult.Cancel, SignDialog(document, SignatureType.CounterSignature));
            // The two refused runs saved nothing, so the document still holds only the first
            // signature.
            Assert.Single(Open(document));
        }

        [Fact]
        public void CountersigningWithoutTheSignersCertificateIsRefused()
        {
            string authorizing = Pki.ImportSigner().Thumbprint;
            using (MessageBoxCloser())
            using (FormMain form = new FormMain(Path.Combine(folder, "nowy.sxml")))
            {
                form.Show();
                Application.DoEvents();
                // Both combo boxes are private and reached through Field, while listViewTSA is
                // used directly.
                ComboBox signers = Field<ComboBox>(form, "comboBoxSigners"), tsas = Field<ComboBox>(form, "comboBoxTSA");
                signers.Tag = true;
                // A signer entry whose thumbprint "00" matches no certificate in the store is
                // added and selected.
                signers.SelectedIndex = signers.Items.Add(new SignerComboBoxItem("Usunięty", "00"));
                // The TSA row uses authorization mode 2 and carries the imported signer's
                // thumbprint as its authorizing certificate.
                ListViewItem tsa = form.listViewTSA.Items.Add(SettingsTests.Tsa("TSA-other", "SHA-256", 2, "Certyfikatem uwierzytelniającym", authorizing, "Nie"));
                // The TSA combo entry refers to that row by its index in listViewTSA.
                tsas.SelectedIndex = tsas.Items.Add(new TsaComboBoxItem(tsa.Text, tsa.Index));
                // MessageBoxCloser closes the handler's message boxes; the test passes if the
                // handler returns without throwing.
                typeof(FormMain).GetMethod("buttonCountersign_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
            }
        }

        [Fact]
        public void ANewDocumentGivenUpInTheSaveDialogTakesNoReference()
        {
            // The timer is started before the window so it is already ticking while the handler's
            // modal windows are shown.
            using (Timer answer = new Timer { Interval = 200, Enabled = true })
            using (FormMain form = new FormMain(Path.Combine(folder, "nowy.sxml")))
            {
                // "Yes" to closing the current document, then the save dialog cancelled
                answer.Tick += delegate
                {
                    foreach (Form open in new ArrayList(Application.OpenForms))
                        if (open.Modal)
                        {
                            // Only the direct child controls are searched for the caption "Yes": a
                            // window with such a button gets it clicked, and any other modal
                            // window, such as the save dialog, is closed, which cancels it.
                            Control[] yes = open.Controls.Cast<Control>().Where(control => control.Text == "Yes").ToArray();
                            if (yes.Length > 0) ((Button)yes[0]).PerformClick(); else open.Close();
                        }
                };
                form.Show();
                Application.DoEvents();
                // With a new document path the window starts with reference adding enabled.
                Assert.True(Field<Button>(form, "buttonAddReference").Enabled);
                typeof(FormMain).GetMethod("buttonDocumentNew_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
                // Once the save dialog is given up, the document tree is empty and references can
                // no longer be added.
                Assert.Empty(Field<TreeView>(form, "treeViewDocument").Nodes);
                Assert.False(Field<Button>(form, "buttonAddReference").Enabled);
            }
        }

        [Fact]
        public void ASignatureTimeStampIsReadBackAndShownAndARefusalOrAForeignTokenFails()
        {
            eIDAS eidas;
            TslTests.Update("eu-lotl.xml", new ArrayList(), out eidas).Close();
            string document = Path.Combine(folder, "umowa.sxml"), file = File("umowa.txt", "Umowa");
            // The signature timestamp is requested from TimeStampTests.Tsa with an empty policy.
            Assert.Equal(SignProcessStatus.Valid, Sign(document, true, Tsa(TimeStampTests.Tsa, String.Empty), file));
            FormMain.SignatureInfo signature = Assert.Single(Open(document));
            Assert.Equal(SignatureAttributesStatus.Valid, signature.timeStampStatus);
            Assert.Equal(Pki.Certificate("tsa").Thumbprint, signature.x509TSA.Thumbprint);
            // The token's time may precede the signing time by at most 2 seconds and may not be
            // later than now.
            Assert.InRange(signature.timestampDateTimeUtc, signature.signingTimeUtc.AddSeconds(-2), DateTime.UtcNow);

            // the window labels the signature with its timestamp's time and checks the TSA's certificate at it
            string tsaStatus;
            // The first signature's label must contain the timestamp's time in long time format,
            // and Window reads the status shown in the TSA certificate's dialog.
            Assert.Contains(signature.timestampDateTimeUtc.ToLongTimeString(), Window(document, "buttonTSACertificate_Click", out tsaStatus));
            Assert.Equal("Certyfikat poprawny", tsaStatus);

            // the token of another hash before the signature's, then in its place
            TimeStamp other = new TimeStamp("2.16.840.1.101.3.4.2.1", new byte[32], String.Empty, 1, true);
            Assert.True(other.GetResponse(TimeStampTests.Tsa, null));
            // Whitespace is preserved so the signed content reloads and saves byte for byte.
            XmlDocument xml = new XmlDocument { PreserveWhitespace = true };
            xml.Load(document);
            XmlNode stamp = xml.GetElementsByTagName("EncapsulatedTimeStamp", "http://uri.etsi.org/01903/v1.3.2#")[0];
            // CloneNode(false) copies the element and its attributes but no children; the copy is
            // placed before the original and given the foreign token as its text.
            stamp.ParentNode.InsertBefore(stamp.CloneNode(false), stamp).InnerText = Convert.ToBase64String(other.Response.timeStampToken.Encode());
            xml.Save(document);
            // A foreign token placed ahead of the right one is enough to make the timestamp
            // NotValid.
            Assert.Equal(SignatureAttributesStatus.NotValid, Assert.Single(Open(document)).timeStampStatus);
            // The document in memory still holds the original node, so removing it leaves the
            // foreign token alone in its place.
            stamp.ParentNode.RemoveChild(stamp);
            xml.Save(document);
            signature = Assert.Single(Open(document));
            Assert.Equal(SignatureAttributesStatus.NotValid, signature.timeStampStatus);

            // a policy the TSA does not serve, and an answer to another nonce
            Assert.Equal(SignProcessStatus.ResponseBadStatus, Sign(document, true, Tsa(TimeStampTests.Tsa, "1.2.3.9"), file));
            // The next request sent through TimeStampTests.Relay has the lowest bit of its
            // fourth-last byte flipped before it is passed on.
            TimeStampTests.RelayOnce(request => { request[request.Length - 4] ^= 1; return request; });
            // Neither refusal returns Valid, so neither is saved over the document.
            Assert.Equal(SignProcessStatus.ResponseBadStatus, Sign(document, true, Tsa(TimeStampTests.Relay, String.Empty), file));
        }

        [Fact]
        public void AnArchiveFormVerifiesUntilAnArchivedValueChanges()
        {
            const string Xades = "http://uri.etsi.org/01903/v1.3.2#";
            eIDAS eidas;
            TslTests.Update("eu-lotl.xml", new ArrayList(), out eidas).Close();
            string document = Path.Combine(folder, "umowa.sxml");
            // The signature timestamp is made here, so among the EncapsulatedTimeStamp elements it
            // comes first and the archive's, appended later, is index 1.
            Assert.Equal(SignProcessStatus.Valid, Sign(document, true, Tsa(TimeStampTests.Tsa, String.Empty), File("umowa.txt", "Umowa")));

            // the CA, signer and TSA certificates, the CA's CRL and the local TSA's token over the archive imprint
            XAdESXmlDocument xml = new XAdESXmlDocument(document);
            // The validation values are appended before the imprint is computed because the
            // imprint covers them; the last step shows that changing one afterwards breaks the
            // archive form.
            XmlNode properties = xml.GetElementsByTagName("UnsignedSignatureProperties", Xades)[0];
            XmlNode certificates = properties.AppendChild(xml.CreateElement("xades", "CertificateValues", Xades));
            foreach (string name in new[] { "ca", "signer", "tsa" })
                certificates.AppendChild(xml.CreateElement("xades", "EncapsulatedX509Certificate", Xades)).InnerText = Convert.ToBase64String(Pki.Certificate(name).RawData);
            // The CA's CRL is wrapped with empty strings as its first two arguments, serialized by
            // the property and imported into this document.
            RevocationValuesProperty crls = new RevocationValuesProperty("xades", null);
            crls.AddEncapsulatedCRLValue(new EncapsulatedCRLValue(String.Empty, String.Empty, new Cryptography2.CRLs.CRL(System.IO.File.ReadAllBytes(Pki.Path("ca.crl")))));
            properties.AppendChild(xml.ImportNode(crls.GetXml(), true));
            // The imprint is taken over the document as it now stands, with the base folder ending
            // in a separator, a fresh ArchiveTimeStamp element and exclusive canonicalization.
            byte[] imprint = ArchiveTimeStampProperty.ArchiveTimeStampHash(folder + Path.DirectorySeparatorChar, xml, new XAdESSignedXml((XmlElement)xml.Signatures[0]), xml.CreateElement("xades", "ArchiveTimeStamp", Xades), new XmlDsigExcC14NTransform(), true);
            // The archive token uses a different hash identifier from Tsa(), with the imprint just
            // computed as its value.
            TimeStamp token = new TimeStamp("1.3.14.3.2.26", imprint, String.Empty, 1, true);
            Assert.True(token.GetResponse(TimeStampTests.Tsa, null));
            ArchiveTimeStampProperty archive = new ArchiveTimeStampProperty("xades", "ds");
            // The token is rebuilt from the response's raw bytes and wrapped in the archive
            // property, which is appended after the values it covers.
            archive.AddEncapsulatedTimeStamp(new EncapsulatedTimeStamp(String.Empty, String.Empty, new TimeStamp(token.Response.rawData)));
            properties.AppendChild(xml.ImportNode(archive.GetXml(), true));
            xml.Save(document);

            string details;
            // The details must name the archive form and contain no negative result.
            Window(document, "buttonSignDetails_Click", out details);
            Assert.Contains("Postać archiwalna podpisu:", details);
            Assert.DoesNotContain("Negatywnie", details);

            // the token of another hash before the archive's
            TimeStamp other = new TimeStamp("1.3.14.3.2.26", new byte[20], String.Empty, 1, true);
            Assert.True(other.GetResponse(TimeStampTests.Tsa, null));
            XmlDocument changed = new XmlDocument { PreserveWhitespace = true };
            changed.Load(document);
            // Index 1 is the archive's token; a foreign token over 20 zero bytes is inserted ahead
            // of it.
            XmlNode stamp = changed.GetElementsByTagName("EncapsulatedTimeStamp", Xades)[1];
            XmlNode foreign = stamp.ParentNode.InsertBefore(stamp.CloneNode(false), stamp);
            foreign.InnerText = Convert.ToBase64String(other.Response.timeStampToken.Encode());
            changed.Save(document);
            Window(document, "buttonSignDetails_Click", out details);
            Assert.Contains("powód: Niepoprawna postać archiwalna podpisu", details);

            // With the foreign token removed the archive is back as it was signed, so the Id added
            // to RevocationValues is the only change, and that alone must fail the archive form.
            stamp.ParentNode.RemoveChild(foreign);
            ((XmlElement)changed.GetElementsByTagName("RevocationValues", Xades)[0]).SetAttribute("Id", "rv");
            changed.Save(document);
            Window(document, "buttonSignDetails_Click", out details);
            Assert.Contains("powód: Niepoprawna postać archiwalna podpisu", details);
        }

        [Fact]
        public void AnEnvelopedSignatureOfTheWholeDocumentVerifiesAndItsArchiveImprintTakesTheDocument()
        {
            // The store's copy is fetched so that PrivateKey gives the signer's key.
            X509Certificate2 signer = Store.FindCertificate(StoreName.My, StoreLocation.CurrentUser, Pki.ImportSigner().Thumbprint);
            XmlDocument xml = new XmlDocument { PreserveWhitespace = true };
            xml.LoadXml("<Dokument><Tresc>Umowa</Tresc></Dokument>");
            SignedXml signed = new SignedXml(xml) { SigningKey = signer.PrivateKey, KeyInfo = new KeyInfo() };
            signed.KeyInfo.AddClause(new KeyInfoX509Data(signer));
            // An empty URI references the whole document, and the enveloped transform leaves the
            // signature element out of what is digested.
            Reference reference = new Reference(String.Empty);
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signed.AddReference(reference);
            signed.ComputeSignature();
            // The signature is computed first and then appended as the root's last child.
            XmlElement signature = (XmlElement)xml.DocumentElement.AppendChild(xml.ImportNode(signed.GetXml(), true));
            // XAdESSignedXml must accept a plain XML-DSig signature; true is passed as
            // verifySignatureOnly.
            Assert.True(new XAdESSignedXml(signature).CheckSignature(signer, true));

            // Here the base folder has no trailing separator and the element has no namespace.
            byte[] imprint = ArchiveTimeStampProperty.ArchiveTimeStampHash(folder, xml, new XAdESSignedXml(signature), xml.CreateElement("ArchiveTimeStamp"), new XmlDsigExcC14NTransform(), true);
            // FirstChild is Tresc because the markup was loaded with no whitespace between
            // elements.
            xml.DocumentElement.FirstChild.InnerText = "Aneks";
            // Changing the signed content changes the imprint, so the whole document goes into it.
            Assert.NotEqual(imprint, ArchiveTimeStampProperty.ArchiveTimeStampHash(folder, xml, new XAdESSignedXml(signature), xml.CreateElement("ArchiveTimeStamp"), new XmlDsigExcC14NTransform(), true));
        }

        [Fact]
        public void LoadedPropertiesReadTheirOwnValues()
        {
            // a signing certificate's digest cut to nothing matches no certificate
            SigningCertificateProperty written = new SigningCertificateProperty(), read = new SigningCertificateProperty();
            // The CertID is built from the signer's certificate and written out as XML.
            written.AddCertID(new CertID(new Certificate(Pki.Certificate("signer"))));
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(written.GetXml().OuterXml);
            // Only the digest is emptied on the reloaded copy, so read differs from written in
            // that one value.
            xml.GetElementsByTagName("DigestValue", SignedXml.XmlDsigNamespaceUrl)[0].InnerText = String.Empty;
            read.LoadXml(xml.DocumentElement);
            CertificateCollection certificates = new CertificateCollection();
            certificates.Add(new Certificate(Pki.Certificate("signer")));
            // Verify returns false even though the collection holds that very certificate.
            Assert.False(read.Verify(certificates));

            // the MIME type of a data object format among its other elements
            xml.LoadXml("<DataObjectFormat xmlns='http://uri.etsi.org/01903/v1.3.2#' ObjectReference='#r-id-1'><Description>Umowa</Description><MimeType>text/plain</MimeType><Encoding>UTF-8</Encoding></DataObjectFormat>");
            // MimeType is read from its own element, even though Description comes before it and
            // Encoding after it.
            Assert.Equal("text/plain", new DataObjectFormat(xml.DocumentElement).MimeType);
        }

        static TSAConfig Tsa(string uri, string policy)
        {
            // The TSA at uri is asked with the given policy, which is empty in the tests that
            // succeed, the same hash identifier as the foreign signature timestamp token, and no
            // authorization.
            return new TSAConfig(new Uri(uri), false, policy, "2.16.840.1.101.3.4.2.1", TSAAuthorizationMode.NotRequired, null);
        }

        [Fact]
        public void AChangedOrMissingFileFailsTheSignature()
        {
            string document = Path.Combine(folder, "umowa.sxml");
            // Both referenced files exist, so the first signature is Valid and gets saved.
            Assert.Equal(SignProcessStatus.Valid, Sign(document, true, File("umowa.txt", "Umowa"), File("aneks.txt", "Aneks")));
            // a file gone at signing fails it, and leaves the files read before it free to change
            Assert.Equal(SignProcessStatus.SignFailt, Sign(document, false, Path.Combine(folder, "umowa.txt"), Path.Combine(folder, "brak.txt")));
            // Rewriting umowa.txt after the failed run must succeed, and it keeps the content the
            // first signature digested.
            File("umowa.txt", "Umowa");

            // One changed letter in aneks.txt makes the saved signature NotValid.
            File("aneks.txt", "Anekd");
            Assert.Equal(SignatureStatus.NotValid, Open(document)[0].status);
            System.IO.File.Delete(Path.Combine(folder, "aneks.txt"));
            // Once the file is gone, the status becomes ReferenceFileNotFound.
            Assert.Equal(SignatureStatus.ReferenceFileNotFound, Open(document)[0].status);
        }

        [Fact]
        public void ADocumentThatIsNotASignedOneFailsTheSchema()
        {
            XAdESXmlDocument document = new XAdESXmlDocument();
            // A plain XML document with no signature in it.
            document.LoadXml("<Dokument><Tresc>Ala ma kota</Tresc></Dokument>");
            using (MessageBoxCloser())
                Assert.Equal(XmlSchemaValidationStatus.NotValid, XAdESXmlDocument.ValidateAgainstSchema(document));
        }

        [Fact]
        public void TheProgramStartedWithASignedDocumentOpensIt()
        {
            string document = Path.Combine(folder, "umowa.sxml");
            // The document is signed first, so the window has a signature to list when it starts.
            Assert.Equal(SignProcessStatus.Valid, Sign(document, true, File("umowa.txt", "Umowa")));
            using (MessageBoxCloser())
            using (FormMain form = new FormMain(document))
            {
                form.Show();
                Application.DoEvents();
                // Show and DoEvents let the window open the document passed to its constructor,
                // and that document's one signature must be the only node in the private tree.
                Assert.Single(((TreeView)typeof(FormMain).GetField("treeViewSigns", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form)).Nodes);
            }
        }
    }
}
