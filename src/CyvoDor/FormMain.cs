/*
 * Runs the main window of a desktop tool that creates, signs and checks signed XML documents. The
 * signs tab shows the open document's referenced files and a tree of its signatures. The settings
 * tab edits CRL distribution points, time-stamping authorities (TSAs), the proxy and the TSL
 * options. Opening a file goes through DocumentOpen to build the reference tree, then
 * VerifyDocument to verify every signature and build the signature tree, then
 * SetDocumentStatusIcon to show the combined result on the root. InitializeApplication reads
 * eidas, the signer list, the CRL and TSA lists and the options from the registry, and
 * FormMain_FormClosing writes them back.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;

using System.Xml;
using Cryptography2.eIDAS;
using Cryptography2.RFC3161;

using XAdES;

namespace CyvoDor
{
    public partial class FormMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Wartosci elementu zakladki drzewa galezi referencji nowego dokumentu
        /// (TreeView)
        /// </summary>
        public struct TreeViewDocumentTag
        {
            /// <summary>
            /// Nazwa pliku
            /// </summary>
            public string name;

            /// <summary>
            /// Nazwa pliku bez rozszerzenia
            /// </summary>
            public string nameWithoutExtension;

            /// <summary>
            /// Sciezka do pliku bez nazwy pliku oraz znaku (\) na koncu ciagu znakow.
            /// np. c:\Program Files\SYMERA.Quavelio
            /// </summary>
            public string path;

            /// <summary>
            /// Sciezka oraz pelna nazwa pliku łacznie z rozszerzeniem.
            /// </summary>
            public string fullName;

            /// <summary>
            /// Flaga definiuje czy plik w drzewie galezi referencji jest podpisany.
            /// </summary>
            public bool signed;

            /// <summary>
            /// Flaga definiuje czy plik nalezy do nowego dokumentu.
            /// </summary>
            public bool newDocument;

            /// <summary>
            /// Flaga definiuje czy plik w drzewie galezi referencji mozna wyczytac i wyswietlic.
            /// </summary>
            public bool toOpen;

            /// <summary> 
            /// Flaga definiuje czy dokument jest dokumentem 
            /// podpisywanym (flaga ustawiona w wypadku kontrasygnowania) 
            /// o zawierajacym plik referencji.
            /// </summary>
            public bool reference;
        }

        /// <summary>
        /// Wartosci elementu zakladki drzewa galezi stanu sygnatur dokumentu
        /// (TreeView)
        /// </summary>
        public struct SignatureInfo
        {
            /// <summary>
            /// Id of the Signature element, taken from signedXml.Signature.Id. VerifyDocument
            /// compares these ids to tell one signature from another while it looks for
            /// countersignatures.
            /// </summary>
            public string id;

            /// <summary>
            /// Id of the SignatureValue element. A countersignature points at a signature through a
            /// reference URI of the form #&lt;signatureValueId&gt;. VerifyDocument and
            /// CountersignatureNode match on that form, ignoring case, and
            /// CountersignatureReferences hands these ids on for countersigning.
            /// </summary>
            public string signatureValueId;

            /// <summary>
            /// Signature method URI, read from signedXml.SignatureMethod when the signature is
            /// loaded in VerifyDocument.
            /// </summary>
            public string signatureAlgorithm;

            /// <summary>
            /// Flaga definiuje, czy sygnatura jest Kontr-sygnatura.
            /// </summary>
            public bool countersignature;

            /// <summary>
            /// Flaga definiuje czy sygnatura jest sygnowana Kontr-sygnatura.
            /// </summary>
            public bool countersigned;

            /// <summary>
            /// Flaga definiuje czy sygnatura jest najwyzej sygnowaną Kontr-sygnatura.
            /// </summary>
            public bool topCountersignature;

            /// <summary>
            /// Referencje sygnatury.
            /// </summary>
            public System.Collections.ArrayList references;

            /// <summary>
            /// Certyfikat podpisującego.
            /// </summary>
            public System.Security.Cryptography.X509Certificates.X509Certificate2 x509;

            /// <summary>
            /// Status sygnatury
            /// </summary>
            public SignatureStatus status;
            /// <summary>
            /// Status of the signer's certificate. The struct goes by ref to
            /// NetCryptoApi.VerifySignature, and the whole struct is later passed to
            /// FormSignDetails.
            /// </summary>
            public Cryptography2.Certificates.X509CertificateStatus x509Status;

            /// <summary>
            /// Czas podpisania wg. podpisującego.
            /// </summary>
            public DateTime signingTimeUtc;

            /// <summary>
            /// Czas znakowania.
            /// </summary>
            public DateTime timestampDateTime;
            /// <summary>
            /// UTC time of the signature timestamp. SignatureNode shows it in local time, and the
            /// certificate dialogs use it as the check time unless verificationOnSigningTime is
            /// set. DateTime.MinValue leaves the time out of the node label.
            /// </summary>
            public DateTime timestampDateTimeUtc;

            /// <summary>
            /// Chooses the time the form works with. True picks signingTimeUtc and false picks
            /// timestampDateTimeUtc, both for the node label in SignatureNode and for the date
            /// given to the signer and TSA certificate dialogs.
            /// </summary>
            public bool verificationOnSigningTime;

            /// <summary>
            /// Certyfikat urzędu znakowania określonego czasem.
            /// </summary>
            public System.Security.Cryptography.X509Certificates.X509Certificate2 x509TSA;
            /// <summary>
            /// Chain for the TSA certificate. For XAdES-A signatures, buttonTSACertificate_Click
            /// copies certificates from its ChainPolicy.ExtraStore into the dialog.
            /// </summary>
            public System.Security.Cryptography.X509Certificates.X509Chain x509ChainTSA;

            /// <summary>
            /// Status elementu sygnatury: Object.
            /// </summary>
            public SignatureAttributesStatus objectStatus;

            /// <summary>
            /// Status elementu sygnatury: SigningTime.
            /// </summary>
            public SignatureAttributesStatus signingTimeStatus;

            /// <summary>
            /// Status elementu sygnatury: SignatureTimeStamp.
            /// </summary>
            public SignatureAttributesStatus timeStampStatus;
            /// <summary>
            /// Status of the TSA certificate. It travels with the struct into FormSignDetails
            /// together with x509TSA.
            /// </summary>
            public Cryptography2.Certificates.X509CertificateStatus x509TSAStatus;

            /// <summary>
            /// Algorytm skrótu certyfikatu podpisującego.
            /// </summary>
            public string signingCertificateHashAlgorithm;
            /// <summary>
            /// Skrót certyfikatu podpisującego.
            /// </summary>
            public byte[] signingCertificateHash;

            /// <summary>
            /// Set in VerifyDocument when signedXml.Format is XAdESA. The certificate dialogs then
            /// use the chain certificates and CRLs carried with the signature instead of the
            /// current user's intermediate CA store.
            /// </summary>
            public bool isXAdESA;

            /// <summary>
            /// Signer chain. For XAdES-A its ChainPolicy.ExtraStore supplies the certificates for
            /// the signer certificate dialog. VerifyDocument sets it to null for other formats.
            /// </summary>
            public System.Security.Cryptography.X509Certificates.X509Chain x509Chain;
            /// <summary>
            /// CRLs handed to the certificate dialogs for XAdES-A signatures. VerifyDocument sets
            /// this to null for other formats.
            /// </summary>
            public Cryptography2.CRLs.CRLCollection crlStore;

            /// <summary>
            /// Archive timestamp data of the signature: times, status, TSA certificate and its
            /// status. The whole struct, these fields included, is handed to FormSignDetails.
            /// </summary>
            public System.DateTime archiveTimeStampDateTime;
            public System.DateTime archiveTimeStampDateTimeUtc;
            public SignatureAttributesStatus archiveTimeStampStatus;
            public System.Security.Cryptography.X509Certificates.X509Certificate2 x509ArchiveTimeStampTSA;
            public Cryptography2.Certificates.X509CertificateStatus x509ArchiveTimeStampTSAStatus;
        }

        /// <summary>
        /// Proxy shared by the update check, the TSL/CRL refresh and signing. InitializeApplication
        /// loads it from the registry, buttonLanSettings_Click replaces it, and
        /// FormMain_FormClosing saves it.
        /// </summary>
        private System.Net.WebProxy proxy;
        /// <summary>
        /// Combined status of the open document, last set by VerifyDocument.
        /// buttonSignDetails_Click passes it to the details window as an int.
        /// </summary>
        private DocumentStatus documentStatus;
        /// <summary>
        /// TSL-based evaluator used to classify certificates and verify signatures.
        /// RefreshDocumentStatus replaces it with a new instance, and buttonTSLClear_Click resets
        /// it to the default country list. A reference to it kept elsewhere therefore goes stale
        /// after those calls.
        /// </summary>
        public eIDAS eidas;
        /// <summary>
        /// Path given at start-up. An empty string means there is no file to handle.
        /// </summary>
        private string startupFile = string.Empty;

        /// <summary>
        /// Builds the window and then handles a start-up path. An existing file is opened and
        /// verified. A missing file ending in .sxml becomes the root of a new document to be
        /// created at that path.
        /// </summary>
        public FormMain(string startupFile)
        {
            // InitializeComponent must run first, because InitializeApplication fills the controls
            // it creates.
            InitializeComponent();
            InitializeApplication();
            
            this.startupFile = startupFile;
            if (this.startupFile != string.Empty)
            {
                // Shows the wait cursor. DoEvents lets the change paint before the slow open and
                // verification.
                Application.UseWaitCursor = true;
                Application.DoEvents();

                // Default failure text. It is handed to DocumentOpen by ref and shown if opening
                // fails.
                string str = string.Format("Wskazany dokument {0} \r\nnie zawiera podpisów lub jest niepoprawny.\r\n\r\n" +
                    "Dokument nie zostanie otwarty.", startupFile);

                // A bare name such as doc.sxml has an empty directory part. It is then made
                // absolute with the current folder, which InitializeApplication has just set to
                // the last working folder. For example, C:\work and doc.sxml give
                // C:\work\doc.sxml.
                string dirName = System.IO.Path.GetDirectoryName(this.startupFile);
                if (dirName.Equals(string.Empty))
                {
                    dirName = System.IO.Directory.GetCurrentDirectory();
                    this.startupFile = string.Format("{0}\\{1}", dirName, this.startupFile);
                }
                // The file's folder becomes the working folder and is remembered in the settings
                // for the next start.
                System.IO.Directory.SetCurrentDirectory(dirName);
                Properties.Settings.Default.lastWorkingPath = dirName;
                saveFileDialog.FileName = this.startupFile;
                if (System.IO.File.Exists(this.startupFile))
                {
                    // DocumentOpen builds the reference tree. Verification runs only when that
                    // succeeds.
                    if (DocumentOpen(this.startupFile, ref str))
                    {
                        // VerifyDocument gets the argument as passed. A relative name still
                        // resolves, because the working folder was just set to the file's folder.
                        documentStatus = VerifyDocument(startupFile);

                        // Bad format - document or signature cannot be parse...
                        if (documentStatus != DocumentStatus.BadFormat)
                        {
                            SetDocumentStatusIcon(documentStatus);
                        }
                        else
                        {
                            // On BadFormat, everything DocumentOpen and VerifyDocument put on
                            // screen is discarded, so no half-read document stays visible.
                            treeViewDocument.Nodes.Clear();
                            imageListDocument.Images.Clear();

                            treeViewSigns.Nodes.Clear();
                            buttonSignerCertificate.Enabled = false;
                            buttonTSACertificate.Enabled = false;
                            buttonSignDetails.Enabled = false;

                            treeViewSigns.Refresh();
                            
                            str = string.Format("Wskazany dokument {0} \r\nnie zawiera podpisów lub jest niepoprawny." +
                                                "\r\n\r\nDokument nie zostanie otwarty.", startupFile);
                            MessageBox.Show(str, "Otwieranie dokumentu", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    else
                    {
                        MessageBox.Show(str, "Otwieranie dokumentu", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    // File not found: only a name ending in .sxml (compared in lower case) starts
                    // a new document. Any other missing name leaves the window empty.
                    string ext = System.IO.Path.GetExtension(this.startupFile).ToLower();
                    if (ext.Equals(".sxml"))
                    {
                        saveFileDialog.FileName = this.startupFile;
                        if (FileIO.ValidFileName(FileIO.FileName(saveFileDialog.FileName)))
                        {
                            // This is the same root tag buttonDocumentNew_Click builds. signed is
                            // true and newDocument is true, so the root can be neither deleted nor
                            // opened, while references can be added under it.
                            TreeViewDocumentTag tag = default(TreeViewDocumentTag);

                            tag.name = FileIO.FileNameWithoutExtension(saveFileDialog.FileName);
                            tag.nameWithoutExtension = FileIO.FileNameWithoutExtension(saveFileDialog.FileName);
                            tag.path = FileIO.FilePath(saveFileDialog.FileName);
                            tag.fullName = saveFileDialog.FileName;
                            tag.signed = true;
                            tag.toOpen = false;
                            tag.newDocument = true;

                            TreeNode node = new TreeNode();
                            node.Text = tag.nameWithoutExtension;
                            imageListDocument.Images.Add(FileIO.FileIcon(ext, false));
                            // ImageIndex -1 makes the node fall back to the tree's ImageIndex 0.
                            // That is the icon just added, because the image list starts empty
                            // here.
                            node.ImageIndex = -1;
                            node.SelectedImageIndex = node.ImageIndex;
                            node.Tag = tag;
                            treeViewDocument.Nodes.Add(node);

                            buttonAddReference.Enabled = true;
                        }
                    }
                }
                Application.UseWaitCursor = false;
                Application.DoEvents();
            }

            // Signing needs a signer in the list, a root node and at least one reference under the
            // root. For a new document the root has no children yet, so signing stays off until
            // files are added.
            buttonSign.Enabled = (comboBoxSigners.Items.Count > 0) &&
                                (treeViewDocument.Nodes.Count > 0) &&
                                (treeViewDocument.Nodes[0].Nodes.Count > 0);

            buttonCountersign.Enabled = false;
        }

        /// <summary>
        /// Start without a file: only the shared set-up runs.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();
            InitializeApplication();
        }

        /// <summary>
        /// Reloads the signer combo from the registry, with entries labelled through the current
        /// eidas, and reselects the remembered signer.
        /// </summary>
        private void RefreshSigners()
        {
            int signerIndex = -1;

            // Tag true makes comboBoxSigners_DrawItem skip drawing while the list is cleared and
            // refilled. It is set back to false below.
            comboBoxSigners.Tag = true;

            comboBoxSigners.Items.Clear();
            // The saved index is read first and then given by ref to GetSigners, which may change
            // it while filling the list.
            ApplicationRegistry.GetSignerIndex(out signerIndex);
            ApplicationRegistry.GetSigners(eidas, comboBoxSigners.Items, ref signerIndex);

            comboBoxSigners.Enabled = comboBoxSigners.Items.Count > 0;
            if (comboBoxSigners.Enabled)
            {
                // A missing (-1) or too large saved index falls back to the first entry. For
                // example, a saved 7 with 3 entries gives 0.
                if ((signerIndex == -1) || (signerIndex > comboBoxSigners.Items.Count))
                {
                    signerIndex = 0;
                }

                if ((signerIndex > -1) && (signerIndex < comboBoxSigners.Items.Count))
                {
                    // The entry is selected by setting Text to its Content. A DropDownList combo
                    // selects the item whose displayed text matches.
                    comboBoxSigners.Text = ((SignerComboBoxItem)comboBoxSigners.Items[signerIndex]).Content;
                }
                else
                {
                    comboBoxSigners.Text = ((SignerComboBoxItem)comboBoxSigners.Items[0]).Content;
                }
            }

            comboBoxSigners.Tag = false;

            // Repaints now that Tag is false, so the selected signer is drawn.
            comboBoxSigners.Refresh();
        }

        /// <summary>
        /// Shared set-up run by both constructors. The order matters: eidas must exist before
        /// RefreshSigners labels the signers, and comboBoxTSA must be filled before its first entry
        /// is read.
        /// </summary>
        private void InitializeApplication()
        {
            // Rejestracja dodatkowych algorytmów obliczania 
            // sygnatur składników kryptograficznych dokumentu...
            Cryptography2.CSP.RSAPKCS1SHA256SignatureDescription.Register();

            // Odbudowa repozytorium TSL...
            eIDAS.RebuildTSLRepository();

            // The licence text is loaded as RTF from the embedded resources into the read-only box
            // on the about tab.
            richTextBoxLicence.Rtf = Properties.Resources.Licence;
            
            // The working folder is the remembered one, or the user's documents folder when none
            // is stored or the stored folder no longer exists.
            string lastWorkingPath = Properties.Settings.Default.lastWorkingPath;
            if (lastWorkingPath.Equals(string.Empty) || !System.IO.Directory.Exists(lastWorkingPath))
            {
                lastWorkingPath = System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.Personal);
            }
            System.IO.Directory.SetCurrentDirectory(lastWorkingPath);

            // eidas is built from the registry list of TSL country codes plus the key and IV
            // properties of ApplicationRegistry. RefreshDocumentStatus later rebuilds it the same
            // way.
            string tslList = string.Empty;
            ApplicationRegistry.GetTSLList(out tslList);
            eidas = new eIDAS(tslList,
                                ApplicationRegistry.TripleDESKey,
                                ApplicationRegistry.TripleDESIV);

            // Serwery czasu z ustawienia NtpServers pliku konfiguracyjnego programu...
            foreach (string ntpSerwer in Properties.Settings.Default.NtpServers)
            {
                // Each entry of the NtpServers setting becomes one choice. The order of the list
                // fixes the index that is stored in the registry on closing.
                comboBoxNtpSerwer.Items.Add(ntpSerwer);
            }

            int index = 0;
            ApplicationRegistry.GetNtpIndex(out index);
            // The stored NTP index must lie in 0..Items.Count-1 of the NtpServers entries.
            // Otherwise setting SelectedIndex throws.
            comboBoxNtpSerwer.SelectedIndex = index;
            
            // Ostatnio uzywane certyfikaty odczytane z rejestru...
            RefreshSigners();

            // Odczyt z rejestru punktow dystrybucji CRLs...
            ApplicationRegistry.GetRepositoryCRL(listViewCRL.Items);
            // An empty CRL list is disabled. Otherwise it is sorted and its first row selected,
            // which enables edit and delete through listViewCRL_ItemSelectionChanged.
            listViewCRL.Enabled = listViewCRL.Items.Count > 0;
            if (listViewCRL.Enabled)
            {
                listViewCRL.Sort();
                listViewCRL.Items[0].Selected = true;
            }

            //
            // Odczyt z rejestru urzędów znakowania czasem...
            ApplicationRegistry.GetRepositoryTSA(listViewTSA.Items, (comboBoxTSA.Items));
            // Same treatment for the TSA rows. The add, edit and delete handlers below rebuild
            // comboBoxTSA so that each entry's Tag is a listViewTSA row index.
            listViewTSA.Enabled = listViewTSA.Items.Count > 0;
            if (listViewTSA.Enabled)
            {
                listViewTSA.Items[0].Selected = true;
            }

            //
            // Odczyt parametrów ustawień aplikacji
            bool crlRefreshAtStart = false;
            // The three refresh options are read through out parameters and shown as check boxes.
            // FormMain_FormClosing writes them back.
            ApplicationRegistry.GetCrlRefreshAtStart(out crlRefreshAtStart);
            checkBoxCrlRefreshAtStart.Checked = crlRefreshAtStart;

            bool tslRefreshCRL = false;
            ApplicationRegistry.GetTSLRefreshCRL(out tslRefreshCRL);
            checkBoxTSLRefreshCRL.Checked = tslRefreshCRL;

            bool crlRefreshCloseAfter = false;
            ApplicationRegistry.GetCrlRefreshCloseAfter(out crlRefreshCloseAfter);
            checkBoxCloseAfterCrl.Checked = crlRefreshCloseAfter;

            // The TSA combo stays disabled and shows its first entry. Items[0] must exist here, or
            // the cast throws. The handlers below always put the no-timestamp entry, Tag -1,
            // first.
            comboBoxTSA.Enabled = false;
            comboBoxTSA.Text = ((TsaComboBoxItem)comboBoxTSA.Items[0]).Content;

            // proxy goes by ref so the registry reader can replace the instance.
            ApplicationRegistry.GetLanSettings(ref proxy);

            // Przepisanie numerów wersji aplikacji oraz platformy .NET Framework...
            labelApplicationVersion.Text = string.Format("Wersja {0}", Application.ProductVersion);
            labelFrameworkVersion.Text = string.Format("Wersja {0}", System.Environment.Version);
        }
        
        
        /// <summary>
        /// Runs after the window appears: offers the update check, then runs the TSL/CRL refresh if
        /// that is set to happen at start.
        /// </summary>
        private void FormMain_Shown(object sender, EventArgs e)
        {
            FormCheckUpdates fcu = new FormCheckUpdates(proxy, true);
            // The update form is always created, but shown only when its showCheckUpdates flag
            // asks for it. Otherwise it is closed unseen.
            if (fcu.showCheckUpdates)
            {
                fcu.ShowDialog();
            }
            else 
            {
                fcu.Close();
            }

            // Start-up refresh goes through the same handler as the settings button, including the
            // rebuild of the TSL repository.
            if (checkBoxCrlRefreshAtStart.Checked)
            {
                buttonCRLRefresh_Click(sender, e);
            }
        }

        /// <summary>
        /// Saves the settings file, then writes every registry-backed option: signer index and
        /// list, CRL rows, TSL refresh options, TSL country list, TSA rows, proxy and NTP index.
        /// CRL and TSA edits are written to the registry only here.
        /// </summary>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Save stores lastWorkingPath and the other settings changed during the session.
            // Reload then re-reads them from disk.
            Properties.Settings.Default.Save();
            Properties.Settings.Default.Reload();

            ApplicationRegistry.SetSignerIndex(comboBoxSigners.SelectedIndex);
            ApplicationRegistry.SetSigners(comboBoxSigners.Items);
            ApplicationRegistry.SetRepositoryCRL(listViewCRL.Items);
            ApplicationRegistry.SetTSLRefreshCRL(checkBoxTSLRefreshCRL.Checked);
            ApplicationRegistry.SetCrlRefreshAtStart(checkBoxCrlRefreshAtStart.Checked);
            ApplicationRegistry.SetCrlRefreshCloseAfter(checkBoxCloseAfterCrl.Checked);
            ApplicationRegistry.SetTSLList(eidas.TSLCountryCodes);
            ApplicationRegistry.SetRepositoryTSA(listViewTSA.Items);
            ApplicationRegistry.SetLanSettings(proxy);
            ApplicationRegistry.SetNtpIndex(comboBoxNtpSerwer.SelectedIndex);
        }

        #region tabPageSigns

        /// <summary>
        /// Copies the state of the matching buttons, so the context menu offers the same actions as
        /// the buttons below the tree.
        /// </summary>
        private void contextMenuListViewDocuments_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            toolStripMenuItemAddReference.Enabled = buttonAddReference.Enabled;
            toolStripMenuItemDeleteReference.Enabled = buttonReferenceDelete.Enabled;
            toolStripMenuItemDocumentsOpen.Enabled = buttonReferenceOpen.Enabled;
            toolStripMenuItemDeleteReference.Enabled = buttonReferenceDelete.Enabled;
        }

        /// <summary>
        /// Menu items forward to the button handlers, so each action has a single implementation.
        /// </summary>
        private void nowyToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            buttonDocumentNew_Click(sender, e);
        }
        private void toolStripMenuItemAddReference_Click(object sender, System.EventArgs e)
        {
            buttonAddReference_Click(sender, e);
        }
        private void toolStripMenuItemDeleteReference_Click(object sender, System.EventArgs e)
        {
            buttonReferenceDelete_Click(sender, e);
        }
        private void toolStripMenuItemDocumentOpen_Click(object sender, System.EventArgs e)
        {
            buttonDocumentOpen_Click(sender, e);
        }
        private void toolStripMenuItemDocumentsOpen_Click(object sender, System.EventArgs e)
        {
            buttonReferenceOpen_Click(sender, e);
        }

        /// <summary>
        /// Items 0 to 2 of contextMenuStripSigns take the state of the signer, TSA and details
        /// buttons. The order of items in the menu fixes these indexes.
        /// </summary>
        private void contextMenuStripSigns_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            contextMenuStripSigns.Items[0].Enabled = buttonSignerCertificate.Enabled;
            contextMenuStripSigns.Items[1].Enabled = buttonTSACertificate.Enabled;
            contextMenuStripSigns.Items[2].Enabled = buttonSignDetails.Enabled;

            buttonSignDetails.Enabled = !(treeViewSigns.SelectedNode == null);
        }

        private void toolStripMenuItemSigner_Click(object sender, System.EventArgs e)
        {
            buttonSignerCertificate_Click(sender, e);
        }
        private void toolStripMenuItemTSA_Click(object sender, System.EventArgs e)
        {
            buttonTSACertificate_Click(sender, e);
        }
        private void toolStripMenuItemSignDetails_Click(object sender, System.EventArgs e)
        {
            buttonSignDetails_Click(sender, e);
        }
        /// <summary>
        /// The refresh rebuilt the signature tree, so the button states are recomputed from
        /// whatever node is selected now.
        /// </summary>
        private void toolStripMenuItemCrlRefresh_Click(object sender, System.EventArgs e)
        {
            buttonCRLRefresh_Click(sender, e);

            buttonSignerCertificate.Enabled = !(treeViewSigns.SelectedNode == null);
            // The TSA button needs a selected signature whose x509TSA is set. A signature without
            // a timestamp has none.
            buttonTSACertificate.Enabled = (treeViewSigns.SelectedNode == null) ? false
            : ((SignatureInfo)(treeViewSigns.SelectedNode.Tag)).x509TSA != null;
            buttonSignDetails.Enabled = !(treeViewSigns.SelectedNode == null);
        }

        /// <summary>
        /// The settings and about tabs switch signing off. Coming back rebuilds the states from the
        /// current selection and the check marks.
        /// </summary>
        private void tabPageSigns_Enter(object sender, System.EventArgs e)
        {
            buttonSignerCertificate.Enabled = !(treeViewSigns.SelectedNode == null);
            buttonTSACertificate.Enabled = (treeViewSigns.SelectedNode == null) ? false
                : ((SignatureInfo)(treeViewSigns.SelectedNode.Tag)).x509TSA != null;
            buttonSignDetails.Enabled = !(treeViewSigns.SelectedNode == null);

            // @checked ends true at the first checked root and false when none is checked. Only
            // root nodes are looked at. For example, roots unchecked, checked, unchecked stop at
            // the second with true.
            bool @checked = false;
            foreach (TreeNode node in treeViewSigns.Nodes)
            {
                if ((@checked = node.Checked) == true) break;
            }

            // Signing and countersigning exclude each other: any checked root means countersign,
            // and no checked root means plain sign.
            buttonSign.Enabled = (!@checked) &&
                                (comboBoxSigners.Items.Count > 0) &&
                                (treeViewDocument.Nodes.Count > 0) &&
                                (treeViewDocument.Nodes[0].Nodes.Count > 0);

            buttonCountersign.Enabled = @checked && (comboBoxSigners.Items.Count > 0);
        }

        #endregion

        #region treeViewDocument

        /// <summary>
        /// A collapse is undone at once. Together with the hidden plus/minus this keeps the
        /// reference tree always expanded.
        /// </summary>
        private void treeViewDocument_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            treeViewDocument.ExpandAll();
        }

        /// <summary>
        /// Whenever mouse capture changes, the node under the pointer (in client coordinates)
        /// becomes the selection. A point over no node leaves the selection as it was. The open
        /// button then follows the selection's toOpen.
        /// </summary>
        private void treeViewDocument_MouseCaptureChanged(object sender, System.EventArgs e)
        {
            System.Drawing.Point point = ((TreeView)sender).PointToClient(Cursor.Position);
            if (treeViewDocument.GetNodeAt(point.X, point.Y) != null)
            {
                treeViewDocument.SelectedNode = treeViewDocument.GetNodeAt(point.X, point.Y);
            }

            buttonReferenceOpen.Enabled = (treeViewDocument.SelectedNode == null) ? false
                : ((TreeViewDocumentTag)(treeViewDocument.SelectedNode.Tag)).toOpen;
        }
        /// <summary>
        /// Double-click goes through the same checks as the open button.
        /// </summary>
        private void treeViewDocument_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            buttonReferenceOpen_Click(sender, e);
        }
        /// <summary>
        /// Delete is allowed only for references of a new document that are not themselves signed.
        /// The root of a new document carries signed=true, so it cannot be deleted. Open depends on
        /// toOpen alone.
        /// </summary>
        private void treeViewDocument_AfterSelect(object sender, TreeViewEventArgs e)
        {
            buttonReferenceDelete.Enabled = (treeViewDocument.SelectedNode == null) ? false
                : ((TreeViewDocumentTag)(treeViewDocument.SelectedNode.Tag)).newDocument &&
                !((TreeViewDocumentTag)(treeViewDocument.SelectedNode.Tag)).signed;

            buttonReferenceOpen.Enabled = (treeViewDocument.SelectedNode == null) ? false
                : ((TreeViewDocumentTag)(treeViewDocument.SelectedNode.Tag)).toOpen;
        }

        #endregion

        #region buttons tabPageSign

        /// <summary>
        /// Starts a new document. After confirmation it closes the current one, then asks for a
        /// file name until a valid one is given or the dialog is cancelled.
        /// </summary>
        private void buttonDocumentNew_Click(object sender, System.EventArgs e)
        {
            if ((treeViewDocument.Nodes).Count > 0)
            {
                string str = "Czy zamknąć bieżący dokument i rozpocząć tworzenie nowego dokumentu?";
                if (MessageBox.Show(str, "Tworzenie nowego dokumentu",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Clearing imageListDocument as well leaves image 0 free for the new root's
                    // icon.
                    treeViewDocument.Nodes.Clear();
                    imageListDocument.Images.Clear();
                    treeViewSigns.Nodes.Clear();
                    treeViewSigns.Refresh();

                    buttonSignerCertificate.Enabled = false;
                    buttonTSACertificate.Enabled = false;
                    buttonSignDetails.Enabled = false;

                    buttonAddReference.Enabled = false;
                    buttonReferenceDelete.Enabled = false;
                    
                    buttonSign.Enabled = false;
                    buttonCountersign.Enabled = false;
                }
                else
                {
                    // Nie wykonywaj operacji tworzenia nowego dokumentu...
                    return;
                }
            }
            // Default name offered in the dialog. DefaultExt set in the designer adds .sxml when
            // no extension is typed.
            saveFileDialog.FileName = "Dokument";

            // The loop reopens the dialog after an invalid name is reported. OK with a valid name,
            // or Cancel, ends it.
            while (true)
            {
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    if (FileIO.ValidFileName(FileIO.FileName(saveFileDialog.FileName)))
                    {
                        // The root only plans the file: it need not exist yet. newDocument=true
                        // makes SignatureType return Signature when it is signed.
                        TreeViewDocumentTag tag = default(TreeViewDocumentTag);
                        tag.name = FileIO.FileNameWithoutExtension(saveFileDialog.FileName);
                        tag.nameWithoutExtension = FileIO.FileNameWithoutExtension(saveFileDialog.FileName);
                        tag.path = FileIO.FilePath(saveFileDialog.FileName);
                        tag.fullName = saveFileDialog.FileName;
                        tag.signed = true;
                        tag.toOpen = false;
                        tag.newDocument = true;

                        TreeNode node = new TreeNode();
                        node.Text = tag.nameWithoutExtension;
                        imageListDocument.Images.Add(FileIO.FileIcon(".sxml", false));
                        // With -1 the node uses the tree's ImageIndex 0, which is the icon just
                        // added.
                        node.ImageIndex = -1;
                        node.StateImageIndex = node.ImageIndex;
                        node.SelectedImageIndex = node.ImageIndex;
                        node.Tag = tag;
                        treeViewDocument.Nodes.Add(node);

                        buttonAddReference.Enabled = true;
                        // The chosen folder becomes the working and remembered folder.
                        // buttonAddReference_Click then accepts only files from the root's folder.
                        Properties.Settings.Default.lastWorkingPath = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);
                        System.IO.Directory.SetCurrentDirectory(Properties.Settings.Default.lastWorkingPath);
                        break;
                    }
                    else
                    {
                        string str = string.Format("Podana nazwa dokumentu:\n{0},\n" +
                                                    "jest nieprawidłowa.\r\n\r\nUsuń niestandardowe znaki z nazwy dokumentu.",
                                            FileIO.FileName(saveFileDialog.FileName));
                        MessageBox.Show(str, "Tworzenie dokumentu", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Opens an existing document. After confirmation it closes any current one, asks for a
        /// file, loads its references and verifies its signatures.
        /// </summary>
        private void buttonDocumentOpen_Click(object sender, System.EventArgs e)
        {
            // Przygotowanie okna dialogu do otwierania plików dokumentu...
            openFileDialog.Title = "Otwieranie dokumentu";
            openFileDialog.Filter = "Dokumenty programu SYMERA.Quavelio (*.sxml)|*.sxml";
            // Multiselect is on, but only openFileDialog.FileName, the first selected file, is
            // opened below.
            openFileDialog.Multiselect = true;
            openFileDialog.FileName = string.Empty;

            // Zamknięcie bieżącego dokumentu...
            if (treeViewDocument.Nodes.Count > 0)
            {
                if (MessageBox.Show("Czy zamknąć bieżący dokument?", "Otwieranie dokumentu",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Usuniecie referencji z kontrolek...
                    treeViewDocument.Nodes.Clear();
                    imageListDocument.Images.Clear();
                    treeViewSigns.Nodes.Clear();

                    buttonSignerCertificate.Enabled = false;
                    buttonTSACertificate.Enabled = false;
                    buttonSignDetails.Enabled = false;
                    treeViewSigns.Refresh();

                    buttonAddReference.Enabled = false;
                    buttonReferenceDelete.Enabled = false;

                    buttonSign.Enabled = false;
                    buttonCountersign.Enabled = false;
                }
                else
                {
                    // Nie wykonuj operacji otwierania pliku z dokumentem...
                    return;
                }
            }

            // Ustawienie iteracyjnego kursora systemu...
            Application.UseWaitCursor = true;
            Application.DoEvents();

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Odswiezenie pulpitu...
                Application.DoEvents();

                // Failure text handed to DocumentOpen by ref. It is shown when opening fails.
                string str = string.Format("Wskazany dokument {0} \r\nnie zawiera podpisów lub jest niepoprawny.\r\n\r\n" +
                    "Dokument nie zostanie otwarty.", openFileDialog.FileName);

                if (DocumentOpen(openFileDialog.FileName, ref str))
                {
                    // Ustawienie iteracyjnego kursora systemu...
                    Cursor = Cursors.WaitCursor;
                    Application.DoEvents();

                    // Ustawienie katalogu roboczego...
                    string path = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
                    Properties.Settings.Default.lastWorkingPath = path;
                    System.IO.Directory.SetCurrentDirectory(path);

                    // VerifyDocument clears and rebuilds treeViewSigns and returns the combined
                    // status.
                    documentStatus = VerifyDocument(openFileDialog.FileName);

                    // Bad format - document or signature cannot be parse...
                    if (documentStatus != DocumentStatus.BadFormat)
                    {
                        SetDocumentStatusIcon(documentStatus);
                    }
                    else
                    {
                        // Bad format: nothing of the file is kept on screen before the message.
                        treeViewDocument.Nodes.Clear();
                        imageListDocument.Images.Clear();

                        treeViewSigns.Nodes.Clear();
                        buttonSignerCertificate.Enabled = false;
                        buttonTSACertificate.Enabled = false;
                        buttonSignDetails.Enabled = false;

                        treeViewSigns.Refresh();

                        // Restore the standard system cursor...
                        Application.UseWaitCursor = false;

                        MessageBox.Show(str, "Otwieranie dokumentu", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
                else
                {
                    // Restore the standard system cursor...
                    Application.UseWaitCursor = false;

                    MessageBox.Show(str, "Otwieranie dokumentu", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Selects the root so the open button reflects it. The root's toOpen is false, so
                // the button ends disabled.
                if ((treeViewDocument.Nodes.Count) > 0)
                {
                    treeViewDocument.SelectedNode = treeViewDocument.Nodes[0];
                    buttonReferenceOpen.Enabled = (treeViewDocument.SelectedNode == null) ? false
                        : ((TreeViewDocumentTag)(treeViewDocument.SelectedNode.Tag)).toOpen;
                }

                // An opened document with references can be signed again. Countersigning waits
                // until a signature is checked.
                buttonSign.Enabled = (comboBoxSigners.Items.Count > 0) &&
                                    (treeViewDocument.Nodes.Count > 0) &&
                                    (treeViewDocument.Nodes[0].Nodes.Count > 0);

                buttonCountersign.Enabled = false;
            }
            else
            {
                // Dialog cancelled. After a confirmed close the tree is empty, so the open button
                // is turned off.
                if (treeViewDocument.Nodes.Count > 0)
                {
                    buttonReferenceOpen.Enabled = (treeViewDocument.SelectedNode == null) ? false
                        : ((TreeViewDocumentTag)(treeViewDocument.SelectedNode.Tag)).toOpen;
                }
                else
                {
                    buttonReferenceOpen.Enabled = false;
                }
            }

            // Ustawienie standardowego kursora...
            Cursor = Cursors.Default;
            // Every wait-cursor flag set along the way is cleared: the form, the tab control and
            // the application.
            UseWaitCursor = false;
            tabControl.UseWaitCursor = false;
            Application.UseWaitCursor = false;

            // Odswiezenie pulpitu...
            Application.DoEvents();
        }

        /// <summary>
        /// Adds files as references of a new document. Precondition: a root node exists, because
        /// its tag is read at once. The button is enabled only after a new root has been created.
        /// </summary>
        private void buttonAddReference_Click(object sender, System.EventArgs e)
        {
            // Przygotowanie okna dialogu do otwierania plików referencji do nowego dokumentu...
            openFileDialog.Title = "Tworzenie nowego dokumentu";
            openFileDialog.Filter = "Dokumenty programu Word (*.doc)|*.doc|" +
                    "Tekst sformatowany RTF (*.rtf)|*.rtf|" +
                    "Dokumenty tekstowe (*.txt)|*.txt|" +
                    "Dokumenty PDF (*.pdf)|*.pdf|" +
                    "Dokumenty OpenOffice Writer (*.odt)|*.odt|" +
                    "Wszystkie dokumenty (*.*)|*.*";
            // Index 6 is the last filter, all files (*.*). FilterIndex counts from 1.
            openFileDialog.FilterIndex = 6; //*.* For all files
            openFileDialog.Multiselect = true;
            openFileDialog.FileName = string.Empty;

            // Katalog dialogu ustawiony na katalog pliku głównego (0) dokumentu...
            openFileDialog.InitialDirectory = ((TreeViewDocumentTag)(treeViewDocument.Nodes[0].Tag)).path;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                TreeViewDocumentTag tag = (TreeViewDocumentTag)(treeViewDocument.Nodes[0].Tag);
                // References must sit in the root's folder, compared ignoring case. The first
                // chosen file decides, since the dialog returns files from one folder. For
                // example, with the root in C:\docs, files picked from C:\docs\sub are all
                // refused.
                if (tag.path.ToLower() != (FileIO.FilePath(openFileDialog.FileNames[0])).ToLower())
                {
                    string str = string.Format("Wskazane referencje nie znajdują się w lokalizacji tworzonego dokumentu." +
                                                "\r\nPrzenieś wskazane referencje do lokalizacji {0}\r\n" +
                                                " i dodaj do dokumentu.\r\n\r\nReferencje nie zostaną dodane do dokumentu.",
                                                tag.path);
                    MessageBox.Show(str, "Błędna lokalizacja wskazanych referencji", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Petla po wszystkich referencjach nowego dokumentu, w celu przetworzenia ich nazw...
                foreach (string fileName in openFileDialog.FileNames)
                {
                    // Each file is handled on its own. Invalid names and duplicates are reported
                    // and skipped, and the rest are added.
                    if (FileIO.ValidFileName(FileIO.FileName(fileName)))
                    {
                        // Petla po wszystkich referencjach ztworzonego(i) już(y) do tej pory dokumentu(ów), 
                        // w celu sprawdzenia czy tworzony dokument zawiera już referencję do pliku fileName...
                        bool existReference = false;
                        // The duplicate test compares full paths in upper case against every
                        // existing child of the root.
                        for (int i = 0; i < treeViewDocument.Nodes[0].Nodes.Count; i++)
                        {
                            TreeViewDocumentTag reference = (TreeViewDocumentTag)(treeViewDocument.Nodes[0].Nodes[i].Tag);
                            existReference = reference.fullName.ToUpper() == fileName.ToUpper();
                            if (existReference) break;
                        }

                        if (existReference)
                        {
                            // Tworzony dokument jest już utworzony i zawiera referencję do pliku fileName...
                            string str = string.Format("Tworzony dokument zawiera już referencję do pliku'{0}':) lub zaczyna się od znaku (#).\r\n\r\nReferencja nie zostanie dodana do dokumentu.", fileName);
                            MessageBox.Show(str, "Dodawanie referencji nowego dokumentu", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            // Tworzony dokument jest wstępnie stworzony i nie zawiera jeszcze referencji do pliku fileName...
                            XAdESXmlDocument referenceDoc = new XAdESXmlDocument(fileName);
                            TreeViewDocumentTag reference = default(TreeViewDocumentTag);

                            reference.name = FileIO.FileName(fileName);
                            reference.nameWithoutExtension = FileIO.FileNameWithoutExtension(fileName);
                            reference.path = FileIO.FilePath(fileName);
                            reference.fullName = fileName;
                            reference.signed = referenceDoc.IsSigned;
                            reference.toOpen = !referenceDoc.IsSigned;
                            reference.newDocument = true;

                            treeViewDocument.Nodes[0].Nodes.Add(ReferenceNode(reference));
                        }
                    }
                    else
                    {
                        string str = string.Format("Nazwa wskazanego pliku referencji:\n{0},\n" +
                                                    "jest nieprawidłowa.\r\n\r\nUsuń niestandardowe znaki z nazwy pliku.",
                                                    FileIO.FileName(FileIO.FileName(fileName)));
                        MessageBox.Show(str, "Dodawanie referencji nowego dokumentu", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                // The tree is expanded and the root reselected. Signing becomes possible once at
                // least one reference exists.
                treeViewDocument.ExpandAll();
                treeViewDocument.Focus();
                treeViewDocument.SelectedNode = treeViewDocument.Nodes[0];

                buttonSign.Enabled = (comboBoxSigners.Items.Count > 0) &&
                                    (treeViewDocument.Nodes.Count > 0) &&
                                    (treeViewDocument.Nodes[0].Nodes.Count > 0);

                buttonCountersign.Enabled = false;
            }
        }

        /// <summary>
        /// Removes the selected reference after confirmation. The root, which has no Parent, is
        /// never removed, and the sign button follows the number of references left.
        /// </summary>
        private void buttonReferenceDelete_Click(object sender, System.EventArgs e)
        {
            // Zaznaczona referencja dokumentu nie jest korzeniem drzewa...
            if (treeViewDocument.SelectedNode.Parent != null)
            {
                string str = string.Format("Czy usunąć referencje do pliku: {0}?",
                    ((TreeViewDocumentTag)(treeViewDocument.SelectedNode.Tag)).fullName);

                // Potwierdzenie operacji usuwania...
                if (MessageBox.Show(str, "Tworzenie nowego dokumentu",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    treeViewDocument.SelectedNode.Remove();
                }
            }

            buttonSign.Enabled = (comboBoxSigners.Items.Count > 0) &&
                                (treeViewDocument.Nodes.Count > 0) &&
                                (treeViewDocument.Nodes[0].Nodes.Count > 0);
        }

        /// <summary>
        /// Opens a reference file in its default program. Only unsigned references marked toOpen
        /// qualify, and files that FileIO reports as executable need an extra confirmation.
        /// </summary>
        private void buttonReferenceOpen_Click(object sender, System.EventArgs e)
        {
            if ((treeViewDocument.SelectedNode != null) &&
                !((TreeViewDocumentTag)(treeViewDocument.SelectedNode.Tag)).signed &&
                ((TreeViewDocumentTag)(treeViewDocument.SelectedNode.Tag)).toOpen)
            {
                string str = ((TreeViewDocumentTag)(treeViewDocument.SelectedNode.Tag)).fullName;
                if (FileIO.FileExists(str))
                {
                    // Sprawdzenie czy wskazany plik jest wykonywalny...
                    if (FileIO.FileExecutable(str))
                    {
                        string cap = string.Format("Plik {0} jest plikiem wykonywalny,\njego uruchomienie może " +
                                                    "wywołać niepożądane skutki.\nCzy uruchomić plik?", str);
                        if (MessageBox.Show(cap, "Otwieranie pliku", MessageBoxButtons.YesNo,
                            MessageBoxIcon.Exclamation) == DialogResult.Yes)
                        {
                            FileIO.FileOpen(str);
                        }
                    }
                    else
                    {
                        // Uruchomienie pliku w domyslnym oprogramowaniu...
                        FileIO.FileOpen(str);
                    }
                }
                else
                {
                    str = string.Format("Plik {0} nie istnieje.", str);
                    MessageBox.Show(str, "Otwieranie pliku", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }
        #endregion

        #region treeViewSigns

        /// <summary>
        /// Signer and details buttons need a selected node. The TSA button also needs that
        /// signature's x509TSA.
        /// </summary>
        private void treeViewSigns_AfterSelect(object sender, TreeViewEventArgs e)
        {
            buttonSignerCertificate.Enabled = !(treeViewSigns.SelectedNode == null);
            buttonTSACertificate.Enabled = (treeViewSigns.SelectedNode == null) ? false : 
                ((SignatureInfo)(treeViewSigns.SelectedNode.Tag)).x509TSA != null;
            buttonSignDetails.Enabled = !(treeViewSigns.SelectedNode == null);
        }
        /// <summary>
        /// Same selection-under-pointer rule as the reference tree, then the three signature
        /// buttons are updated.
        /// </summary>
        private void treeViewSigns_MouseCaptureChanged(object sender, System.EventArgs e)
        {
            System.Drawing.Point point = ((TreeView)sender).PointToClient(Cursor.Position);
            if (treeViewSigns.GetNodeAt(point.X, point.Y) != null)
            {
                treeViewSigns.SelectedNode = treeViewSigns.GetNodeAt(point.X, point.Y);
            }

            buttonSignerCertificate.Enabled = !(treeViewSigns.SelectedNode == null);
            buttonTSACertificate.Enabled = (treeViewSigns.SelectedNode == null) ? false
                : ((SignatureInfo)(treeViewSigns.SelectedNode.Tag)).x509TSA != null;
            buttonSignDetails.Enabled = !(treeViewSigns.SelectedNode == null);
        }
        private void treeViewSigns_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            treeViewSigns.ExpandAll();
        }

        /// <summary>
        /// Recomputes sign and countersign whenever a check mark changes, from the check state of
        /// the root nodes.
        /// </summary>
        private void treeViewSigns_AfterCheck(object sender, TreeViewEventArgs e)
        {
            bool @checked = false;
            foreach (TreeNode node in treeViewSigns.Nodes)
            {
                if ((@checked = node.Checked) == true) break;
            }

            buttonSign.Enabled = (!@checked) &&
                                (comboBoxSigners.Items.Count > 0) &&
                                (treeViewDocument.Nodes.Count > 0) &&
                                (treeViewDocument.Nodes[0].Nodes.Count > 0);

            buttonCountersign.Enabled = @checked && (comboBoxSigners.Items.Count > 0);
        }

        /// <summary>
        /// Owner-draws the signature tree. Root nodes use default drawing. Child nodes get their
        /// status icon, their text and dotted connector lines, all placed from the parent's bounds
        /// so nested countersignatures line up.
        /// </summary>
        private void treeViewSigns_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            SignatureInfo signature = (SignatureInfo)e.Node.Tag;

            // Przesunięcie linii zależne od poziomu zagnieżdżenia węzła...
            int pointOffset = (e.Node.Parent == null) ||
                              (e.Node.Parent.Parent == null) ? 42 : 54;
            int dotOffset = 16;

            // Four points: a vertical segment at parent.X - pointOffset, then a horizontal one at
            // the node's mid-height to parent.X - 16. For example, a first-level child with parent
            // Bounds.X 100 and e.Bounds.Y 40 gets a vertical at x 58 and a horizontal from (58,
            // 56) to (84, 56).
            Point[] linePoints = new Point[4];

            if (e.Node.Parent != null)
            {
                // Linie uchwytów wielokropków
                if ((e.Node.PrevNode == null) &&
                    (e.Node.NextNode != null))
                {
                    // First of several siblings: the line starts at this node and reaches down to
                    // the next sibling, so neighbouring siblings are joined.
                    linePoints[0] = new Point(e.Node.Parent.Bounds.X - pointOffset, e.Bounds.Y);
                    linePoints[1] = new Point(e.Node.Parent.Bounds.X - pointOffset,
                                                e.Node.NextNode.Bounds.Y + dotOffset);
                }
                else
                    if ((e.Node.PrevNode != null) &&
                        (e.Node.NextNode == null))
                {
                    // Last sibling: the line comes from the previous sibling's top down to this
                    // node's mid-height.
                    linePoints[0] = new Point(e.Node.Parent.Bounds.X - pointOffset, e.Node.PrevNode.Bounds.Y);
                    linePoints[1] = new Point(e.Node.Parent.Bounds.X - pointOffset,
                                                e.Bounds.Y + dotOffset);
                }
                else
                    if ((e.Node.PrevNode != null) &&
                        (e.Node.NextNode != null))
                {
                    // Middle sibling: the line spans from the previous sibling to the next one.
                    linePoints[0] = new Point(e.Node.Parent.Bounds.X - pointOffset,
                                                e.Node.PrevNode.Bounds.Y);
                    linePoints[1] = new Point(e.Node.Parent.Bounds.X - pointOffset,
                                                e.Node.NextNode.Bounds.Y + dotOffset);
                }
                else
                {
                    // Only child: a short stub from the node's top to its mid-height.
                    linePoints[0] = new Point(e.Node.Parent.Bounds.X - pointOffset,
                                                e.Bounds.Y);
                    linePoints[1] = new Point(e.Node.Parent.Bounds.X - pointOffset,
                                                e.Bounds.Y + dotOffset);
                }

                linePoints[2] = new Point(e.Node.Parent.Bounds.X - pointOffset,
                                            e.Bounds.Y + dotOffset);
                linePoints[3] = new Point(e.Node.Parent.Bounds.X - dotOffset,
                                            e.Bounds.Y + dotOffset);

                // Opracowanie koloru tekstu oraz koloru tla zaznaczonego wezla...
                Color backColour = e.Node.BackColor;
                Color textColour = e.Node.ForeColor;
                // A selected node uses highlight colours while the tree has focus and button-face
                // colours otherwise. Unselected nodes keep their own colours.
                if ((e.State & TreeNodeStates.Selected) == TreeNodeStates.Selected)
                {
                    if ((sender as TreeView).Focused)
                    {
                        backColour = SystemColors.Highlight;
                        textColour = SystemColors.HighlightText;
                    }
                    else
                    {
                        backColour = SystemColors.ButtonFace;
                        textColour = SystemColors.ControlText;
                    }
                }
                
                try
                {
                    // Fills the full row width, so the selection band spans the whole control.
                    Brush brush = new SolidBrush(backColour);
                    Rectangle rectangle = new Rectangle(0, e.Node.Bounds.Top,
                                                        treeViewSigns.Width, e.Node.Bounds.Height);
                    e.Graphics.FillRectangle(brush, rectangle);

                    // Linie uchwytu symboli wielokropka...
                    Pen pen = new Pen(SystemColors.GrayText, 1);
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    e.Graphics.DrawLines(pen, linePoints);

                    // Kwestia wielkości i równowagi graficznej symboli wielokropków...
                    int xImage = (e.Node.Parent.Parent == null) ? e.Node.Parent.Bounds.X - 35
                                                            : e.Node.Parent.Bounds.X - 37;
                    // The icon sits 35 px left of the parent for first-level children and 37 px
                    // for deeper ones. Its index comes from StatusImageIndex, the same value
                    // SignatureNode stores.
                    Point pointImage = new Point(xImage, e.Bounds.Y + 1);
                    e.Graphics.DrawImage(treeViewSigns.ImageList.Images[StatusImageIndex(signature.status, signature.timeStampStatus)], pointImage);

                    // Text is drawn 34 or 36 px left of the node's default position, matching the
                    // icon shift above.
                    TextRenderer.DrawText(e.Graphics, e.Node.Text, treeViewSigns.Font,
                                        new Rectangle((e.Node.Parent.Parent == null) ? e.Node.Bounds.Left - 34
                                                    : e.Node.Bounds.Left - 36, e.Node.Bounds.Top,
                                                    e.Node.Bounds.Width, e.Node.Bounds.Height), textColour, backColour);
                }
                catch
                { 
                    // Ręcznym rysowaniem, zapewniamy lepszy wygląd węzłów (wielokropki za parent węzłem)
                    // w przypadku wyczerpania zasobów systemowych, rezygnujemy z własnej procedury rysowania
                    // - pozostawiamy rysowanie domyślne...
                    e.DrawDefault = true;
                }
            }
            else
            {
                e.DrawDefault = true;
            }
        }
        /// <summary>
        /// Double-click shows the signer's certificate.
        /// </summary>
        private void treeViewSigns_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            buttonSignerCertificate_Click(sender, e);
        }
        
        /// <summary>
        /// Shows the selected signature's signer certificate. It is checked at the timestamp time,
        /// or at the signing time when verificationOnSigningTime is set.
        /// </summary>
        private void buttonSignerCertificate_Click(object sender, System.EventArgs e)
        {
            if (treeViewSigns.SelectedNode != null)
            {
                SignatureInfo signature = (SignatureInfo)(treeViewSigns.SelectedNode.Tag);

                DateTime dateTime = (!signature.verificationOnSigningTime) ? signature.timestampDateTimeUtc :
                                                                            signature.signingTimeUtc;

                Cryptography2.Certificates.CertificateDialog certificateDialog = null;
                Cryptography2.Certificates.Certificate certificate =
                    new Cryptography2.Certificates.Certificate(
                        ((SignatureInfo)(treeViewSigns.SelectedNode.Tag)).x509);

                //// XAdES-T, XAdES-A, XAdES-BASELINE-LT, XAdES-BASELINE-LTA
                if (((SignatureInfo)(treeViewSigns.SelectedNode.Tag)).isXAdESA)
                {
                    // XAdES-A: the chain's ExtraStore certificates and the signature's CRLs go to
                    // the dialog, so it checks against the material carried with the signature.
                    X509Certificate2Collection collection = new X509Certificate2Collection();
                    for (int i = 0; i < ((SignatureInfo)(treeViewSigns.SelectedNode.Tag)).x509Chain.ChainPolicy.ExtraStore.Count; i++)
                    {
                        collection.Add(((SignatureInfo)(treeViewSigns.SelectedNode.Tag)).x509Chain.ChainPolicy.ExtraStore[i]);
                    }
                    
                    certificateDialog = new Cryptography2.Certificates.CertificateDialog(
                        collection,
                        ((SignatureInfo)(treeViewSigns.SelectedNode.Tag)).crlStore,
                        certificate, 
                        dateTime,
                        eidas);
                }
                else //// XAdES-BES, XAdES-BASELINE-B, XAdES-EPES
                {
                    // Other formats: the dialog works from the current user's intermediate CA
                    // store.
                    certificateDialog = new Cryptography2.Certificates.CertificateDialog(
                        StoreName.CertificateAuthority, StoreLocation.CurrentUser, 
                        certificate, dateTime, eidas);
                }

                certificateDialog.ShowDialog();
            }
        }
        
        /// <summary>
        /// Same as the signer dialog, but for the TSA certificate and the TSA chain.
        /// </summary>
        private void buttonTSACertificate_Click(object sender, System.EventArgs e)
        {
            if (treeViewSigns.SelectedNode != null)
            {
                SignatureInfo signature = (SignatureInfo)(treeViewSigns.SelectedNode.Tag);

                DateTime dateTime = (!signature.verificationOnSigningTime) ? signature.timestampDateTimeUtc :
                                                                            signature.signingTimeUtc;

                Cryptography2.Certificates.CertificateDialog certificateDialog = null;
                Cryptography2.Certificates.Certificate certificate =
                    new Cryptography2.Certificates.Certificate(((SignatureInfo)(treeViewSigns.SelectedNode.Tag)).x509TSA);

                //// XAdES-T, XAdES-A, XAdES-BASELINE-LT, XAdES-BASELINE-LTA
                if (((SignatureInfo)(treeViewSigns.SelectedNode.Tag)).isXAdESA)
                {
                    X509Certificate2Collection collection = new X509Certificate2Collection();
                    // ExtraStore is copied from index 1 on, so its first entry is not passed to
                    // the dialog.
                    for (int i = 1; i < ((SignatureInfo)(treeViewSigns.SelectedNode.Tag)).x509ChainTSA.ChainPolicy.ExtraStore.Count; i++)
                    {
                        collection.Add(((SignatureInfo)(treeViewSigns.SelectedNode.Tag)).x509ChainTSA.ChainPolicy.ExtraStore[i]);
                    }

                    certificateDialog = new Cryptography2.Certificates.CertificateDialog(
                        collection,
                        ((SignatureInfo)(treeViewSigns.SelectedNode.Tag)).crlStore,
                        certificate,
                        dateTime,
                        eidas);
                }
                else //// XAdES-BES, XAdES-BASELINE-B, XAdES-EPES
                {
                    certificateDialog = new Cryptography2.Certificates.CertificateDialog(
                        StoreName.CertificateAuthority, StoreLocation.CurrentUser,
                        certificate, dateTime, eidas);
                }

                certificateDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Collects the reference URIs and digests of the selected signature for the details
        /// window. Precondition: a node is selected; the button is enabled only then.
        /// </summary>
        private void buttonSignDetails_Click(object sender, System.EventArgs e)
        {
            SignatureInfo signature = (SignatureInfo)(treeViewSigns.SelectedNode.Tag);
            ArrayList referencesUri = new ArrayList();
            ArrayList referencesDigestValue = new ArrayList();

            // Lista URI wskazanych plików dokumentu...
            if (signature.countersignature)
            {
                // For a countersignature, the labels of its child nodes (the countersigned
                // signatures) stand in as URIs, followed by the first reference whose extension is
                // .SP.
                for (int i = 0; i < (treeViewSigns.SelectedNode.Nodes).Count; i++)
                {
                    referencesUri.Add((treeViewSigns.SelectedNode.Nodes[i]).Text);
                }

                // Plik referencji kontrasygnatur dokumentu...
                for (int i = 0; i < signature.references.Count; i++)
                {
                    Reference reference = (Reference)(signature.references[i]);
                    if (FileIO.FileExtension(reference.Uri).ToUpper() == ".SP")
                    {
                        referencesUri.Add(reference.Uri);
                        break;
                    }
                }
            }
            else
            {
                // A plain signature lists the URI of every reference in stored order.
                for (int i = 0; i < signature.references.Count; i++)
                {
                    Reference reference = (Reference)(signature.references[i]);
                    referencesUri.Add(reference.Uri);
                }
            }

            // Digests are taken from every reference in stored order and written as hex strings.
            for (int i = 0; i < signature.references.Count; i++)
            {
                Reference reference = (Reference)(signature.references[i]);
                referencesDigestValue.Add(NetCryptoApi.ByteArrayToHexString(reference.DigestValue));
            }

            // The root's full path and the document status, cast to int, go along with the lists
            // and the signature.
            FormSignDetails formSignDetails = new FormSignDetails(
                eidas,
                 ((TreeViewDocumentTag)(treeViewDocument.Nodes[0].Tag)).fullName,
                (int)documentStatus, referencesUri, referencesDigestValue, signature);
            formSignDetails.ShowDialog();
        }

        #endregion

        #region comboBoxSigners

        /// <summary>
        /// Owner-draws signer entries with the certificate icon. Drawing is skipped while
        /// RefreshSigners fills the list (Tag true) and when nothing is selected.
        /// </summary>
        private void comboBoxSigners_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Brak pozycji w liscie lub aplikacja podczas uruchamiania dopiero wywoluje progresywnie DrawItem...
            // Mono paints at once when a signer is added, before the new item is selected.
            if (comboBoxSigners.Tag.Equals(false) && comboBoxSigners.SelectedIndex > -1)
            {
                // Brushes for the selected look (the event colours) and for the plain list look
                // (the window colours).
                System.Drawing.SolidBrush brushForeColor = new SolidBrush(e.ForeColor);
                System.Drawing.SolidBrush brushControlText = new SolidBrush(SystemColors.WindowText);
                System.Drawing.SolidBrush brushBackColor = new SolidBrush(e.BackColor);
                System.Drawing.SolidBrush brushWindow = new SolidBrush(System.Drawing.SystemColors.Window);

                // Wartosc aktualnie zaznaczonego elementu listy 'SelectedItem'...
                string str = (comboBoxSigners.SelectedItem as SignerComboBoxItem).Content;

                // The selected entry is drawn first, using the event colours.
                e.Graphics.FillRectangle(brushBackColor, e.Bounds);
                e.Graphics.DrawString(str, comboBoxSigners.Font, brushForeColor, e.Bounds.X + imageListSmallIcons.ImageSize.Width + 1, e.Bounds.Y);
                e.Graphics.DrawImage(imageListSmallIcons.Images[0], e.Bounds.X + 1, e.Bounds.Y);

                // A row without focus is painted over with its own text, Items[e.Index], in window
                // colours. The focused row keeps the selected text.
                if ((e.State & DrawItemState.Focus) == 0)
                {
                    // Wartosc elementu listy 'Items[ndx]'...
                    str = (comboBoxSigners.Items[e.Index] as SignerComboBoxItem).Content; 

                    e.Graphics.FillRectangle(brushWindow, e.Bounds);
                    e.Graphics.DrawString(str, comboBoxSigners.Font, brushControlText, e.Bounds.X + imageListSmallIcons.ImageSize.Width + 1, e.Bounds.Y);
                    e.Graphics.DrawImage(imageListSmallIcons.Images[0], e.Bounds.X + 1, e.Bounds.Y);
                }
                else
                {
                    // Jesli zaznaczony element listy przekracza szerokosc pola listy...
                    // wyswietlic w tooltip, w przeciwnym wypadku chowac...
                    System.Drawing.SizeF sizeF = e.Graphics.MeasureString(str, comboBoxSigners.Font);
                    // A focused text wider than the combo is shown in full in a tooltip 5 px below
                    // the row, just right of the icon. Otherwise any tooltip is hidden.
                    if ((int)sizeF.Width > comboBoxSigners.Width)
                    {
                        toolTip.Show(str, comboBoxSigners,
                            new Point(2 + imageListSmallIcons.ImageSize.Width +
                                        e.Bounds.X,
                                        e.Bounds.Y + e.Bounds.Height + 5));
                    }
                    else
                    {
                        toolTip.Hide(comboBoxSigners);
                    }
                }

                if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
                {
                    ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, e.BackColor, System.Drawing.SystemColors.Highlight);
                }
            }
        }

        /// <summary>
        /// The tooltip belongs only to an open list. Closing it or leaving with the mouse hides it.
        /// </summary>
        private void comboBoxSigners_DropDownClosed(object sender, EventArgs e)
        {
            toolTip.Hide(comboBoxSigners);
        }

        private void comboBoxSigners_MouseLeave(object sender, EventArgs e)
        {
            toolTip.Hide(comboBoxSigners);
        }

        /// <summary>
        /// Lets the user pick a certificate from the personal store and adds it unless its
        /// thumbprint is already listed. The dialog opens on the current signer when there is one.
        /// </summary>
        private void buttonSignerAdd_Click(object sender, EventArgs e)
        {
            bool existSigner = false;
            SignerComboBoxItem comboBoxItem = null;

            Cryptography2.Certificates.StoreDialog storeDialog;
            if (comboBoxSigners.Items.Count > 0)
            {
                storeDialog = new Cryptography2.Certificates.StoreDialog(
                    StoreName.My, StoreLocation.CurrentUser,
                    StoreName.CertificateAuthority, StoreLocation.CurrentUser,
                    (comboBoxSigners.Items[comboBoxSigners.SelectedIndex] as
                    SignerComboBoxItem).Tag.ToString(), eidas, true, true);
            }
            else
            {
                storeDialog = new Cryptography2.Certificates.StoreDialog(
                    StoreName.My, StoreLocation.CurrentUser,
                    StoreName.CertificateAuthority, StoreLocation.CurrentUser,
                    string.Empty, eidas, true, true);
            }

            if (storeDialog.ShowDialog() == DialogResult.OK)
            {
                // Thumbprints are kept in each item's Tag. On a match the loop stops with
                // comboBoxItem pointing at the existing entry, which is then selected below
                // instead of adding a duplicate.
                for (int i = 0; i < comboBoxSigners.Items.Count; i++)
                {
                    comboBoxItem = ((SignerComboBoxItem)comboBoxSigners.Items[i]);
                    existSigner = comboBoxItem.Tag.ToString().Equals(storeDialog.Certificate.X509Certificate2.Thumbprint);
                    if (existSigner) break;
                }

                if (!existSigner)
                {
                    // The label shows the certificate's TSL service type (qualified, not qualified
                    // including local, or unknown) and its expiry date.
                    switch (Cryptography2.TSL.TrustService.GetType(
                        eidas.GetX509CertificateType(storeDialog.Certificate)))
                    {
                        case Cryptography2.TSL.ServiceType.Qualified:
                            {
                                comboBoxItem = new SignerComboBoxItem(
                                    string.Format("{0} (Kwalifikowany, ważny do: {1})",
                                    storeDialog.Certificate.SubjectSimpleName, storeDialog.Certificate.GetExpirationDateString()),
                                    storeDialog.Certificate.X509Certificate2.Thumbprint);
                                break;
                            }
                        case Cryptography2.TSL.ServiceType.NotQualified:
                        case Cryptography2.TSL.ServiceType.NotQualifiedLocal:
                            {
                                comboBoxItem = new SignerComboBoxItem(
                                    string.Format("{0} (Niekwalifikowany, ważny do: {1})",
                                    storeDialog.Certificate.SubjectSimpleName, storeDialog.Certificate.GetExpirationDateString()),
                                    storeDialog.Certificate.X509Certificate2.Thumbprint);
                                break;
                            }
                        case Cryptography2.TSL.ServiceType.NotRecognized:
                        case Cryptography2.TSL.ServiceType.UnknownStatus:
                            {
                                comboBoxItem = new SignerComboBoxItem(
                                    string.Format("{0} (Nieznanego typu, ważny do: {1})",
                                    storeDialog.Certificate.SubjectSimpleName, storeDialog.Certificate.GetExpirationDateString()),
                                    storeDialog.Certificate.X509Certificate2.Thumbprint);
                                break;
                            }
                    }
                    comboBoxSigners.Items.Add(comboBoxItem);
                }

                // The new or found entry is selected, and the index and list are saved to the
                // registry at once rather than only on closing.
                if (comboBoxSigners.Items.Count > 0)
                {
                    comboBoxSigners.Enabled = true;
                    comboBoxSigners.Text = comboBoxItem.Content;
                    comboBoxSigners.Focus();

                    ApplicationRegistry.SetSignerIndex(comboBoxSigners.SelectedIndex);
                    ApplicationRegistry.SetSigners(comboBoxSigners.Items);
                }

                // Sign and countersign depend on the signer list, so both are recomputed from the
                // current check marks.
                bool @checked = false;
                foreach (TreeNode node in treeViewSigns.Nodes)
                {
                    if ((@checked = node.Checked) == true) break;
                }

                // Podpisywanie i kontrasygnowanie dokumentu - ponowna weryfikacja
                // uprawnień użytkownika w drzewie galezi sygnatur dokumentu...
                buttonSign.Enabled = (!@checked) &&
                                    (comboBoxSigners.Items.Count > 0) &&
                                    (treeViewDocument.Nodes.Count > 0) &&
                                    (treeViewDocument.Nodes[0].Nodes.Count > 0);
                buttonCountersign.Enabled = @checked && (comboBoxSigners.Items.Count > 0);
            }
        }

        #endregion

        #region comboBoxTSA

        /// <summary>
        /// Draws the TSA entries like the signer combo, using image 2 of the small icons. There is
        /// no loading flag; only an empty list skips drawing.
        /// </summary>
        private void comboBoxTSA_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Brak pozycji w liscie lub aplikacja podczas uruchamiania dopiero wywoluje progresywnie DrawItem...
            if (comboBoxTSA.Items.Count > 0)
            {
                System.Drawing.SolidBrush brushForeColor = new SolidBrush(e.ForeColor);
                System.Drawing.SolidBrush brushControlText = new SolidBrush(SystemColors.WindowText);
                System.Drawing.SolidBrush brushBackColor = new SolidBrush(e.BackColor);
                System.Drawing.SolidBrush brushWindow = new SolidBrush(System.Drawing.SystemColors.Window);

                // Wartosc aktualnie zaznaczonego elementu listy 'SelectedItem'...
                string str = (comboBoxTSA.SelectedItem as TsaComboBoxItem).Content;

                e.Graphics.FillRectangle(brushBackColor, e.Bounds);
                e.Graphics.DrawString(str, comboBoxSigners.Font, brushForeColor, e.Bounds.X + imageListSmallIcons.ImageSize.Width + 1, e.Bounds.Y);
                e.Graphics.DrawImage(imageListSmallIcons.Images[2], e.Bounds.X + 1, e.Bounds.Y);

                if ((e.State & DrawItemState.Focus) == 0)
                {
                    // Wartosc elementu listy 'Items[ndx]'...
                    str = (comboBoxTSA.Items[e.Index] as TsaComboBoxItem).Content;

                    e.Graphics.FillRectangle(brushWindow, e.Bounds);
                    e.Graphics.DrawString(str, comboBoxTSA.Font, brushControlText, e.Bounds.X + imageListSmallIcons.ImageSize.Width + 1, e.Bounds.Y);
                    e.Graphics.DrawImage(imageListSmallIcons.Images[2], e.Bounds.X + 1, e.Bounds.Y);
                }
                else
                {
                    // Jesli zaznaczony element listy przekracza szerokosc pola listy...
                    // wyswietlic w tooltip, w przeciwnym wypadku chowac...
                    System.Drawing.SizeF sizeF = e.Graphics.MeasureString(str, comboBoxTSA.Font);
                    if ((int)sizeF.Width > comboBoxSigners.Width)
                    {
                        toolTip.Show(str, comboBoxTSA,
                            new Point(2 + imageListSmallIcons.ImageSize.Width +
                                        e.Bounds.X,
                                        e.Bounds.Y + e.Bounds.Height + 5));
                    }
                    else
                    {
                        toolTip.Hide(comboBoxTSA);
                    }
                }

                if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
                {
                    ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, e.BackColor, System.Drawing.SystemColors.Highlight);
                }
            }
        }

        private void comboBoxTSA_DropDownClosed(object sender, EventArgs e)
        {
            toolTip.Hide(comboBoxTSA);
        }

        private void comboBoxTSA_MouseLeave(object sender, EventArgs e)
        {
            toolTip.Hide(comboBoxTSA);
        }

        #endregion

        #region listViewCRL

        /// <summary>
        /// Edit and delete mirror the buttons. Select-all needs at least one row.
        /// </summary>
        private void contextMenuStripCRL_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            toolStripMenuItemCRLEdit.Enabled = buttonCRLEdit.Enabled;
            toolStripMenuItemCRLDelete.Enabled = buttonCRLDelete.Enabled;
            toolStripMenuItemCRLSelectAll.Enabled = listViewCRL.Items.Count > 0;
        }

        private void toolStripMenuItemCRLAdd_Click(object sender, System.EventArgs e)
        {
            buttonCRLAdd_Click(sender, e);
        }
        private void toolStripMenuItemCRLEdit_Click(object sender, System.EventArgs e)
        {
            buttonCRLEdit_Click(sender, e);
        }
        private void toolStripMenuItemCRLDelete_Click(object sender, System.EventArgs e)
        {
            buttonCRLDelete_Click(sender, e);
        }
        /// <summary>
        /// Selecting every row enables edit and delete through the selection handler.
        /// </summary>
        private void toolStripMenuItemCRLSelectAll_Click(object sender, System.EventArgs e)
        {
            for (int i = 0; i < listViewCRL.Items.Count; i++)
            {
                listViewCRL.Items[i].Selected = true;
            }
        }

        #endregion

        #region listViewTSA

        private void contextMenuStripTSA_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            toolStripMenuItemTSAEdit.Enabled = buttonTSAEdit.Enabled;
            toolStripMenuItemTSADelete.Enabled = buttonTSADelete.Enabled;
            toolStripMenuItemTSASelectAll.Enabled = listViewTSA.Items.Count > 0;
        }

        private void toolStripMenuItemTSAAdd_Click(object sender, System.EventArgs e)
        {
            buttonTSAAdd_Click(sender, e);
        }
        private void toolStripMenuItemTSAEdit_Click(object sender, System.EventArgs e)
        {
            buttonTSAEdit_Click(sender, e);
        }
        private void toolStripMenuItemTSADelete_Click(object sender, System.EventArgs e)
        {
            buttonTSADelete_Click(sender, e);
        }
        private void toolStripMenuItemTSASelectAll_Click(object sender, System.EventArgs e)
        {
            for (int i = 0; i < listViewTSA.Items.Count; i++)
            {
                listViewTSA.Items[i].Selected = true;
            }
        }

        #endregion

        #region tabPageSettings

        // Nawigacja do karty ustawień {1}...
        private void tabPageSettings_Enter(object sender, EventArgs e)
        {
            // Sign and countersign sit outside the tabs, so they are turned off while this tab
            // shows. tabPageSigns_Enter turns them back on.
            buttonSign.Enabled = false;
            buttonCountersign.Enabled = false;
        }

        // Odznaczenie lub zaznaczenie zawartości karty ustawień {1} (punkty dystrybucji crl)...
        private void listViewCRL_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Edit and delete need at least one selected row.
            buttonCRLEdit.Enabled = listViewCRL.SelectedItems.Count > 0;
            buttonCRLDelete.Enabled = listViewCRL.SelectedItems.Count > 0;
        }

        // Podwójny Click na elemencie zawartości karty ustawień {1} (punkty dystrybucji crl)...
        private void listViewCRL_DoubleClick(object sender, EventArgs e)
        {
            buttonCRLEdit_Click(sender, e);
        }

        // Dodanie URL nowego punktu dystrybucji crl...
        private void buttonCRLAdd_Click(object sender, EventArgs e)
        {
            // A new entry gets index -1 and an empty name and URL, where edit passes the row's
            // index and values. Name and URL are trimmed before use.
            FormEditCRL formEditCRL = new FormEditCRL(-1, listViewCRL.Items, "", "");
            if (formEditCRL.ShowDialog() == DialogResult.OK)
            {
                ListViewItem lvi = new ListViewItem(formEditCRL.textBoxCRLName.Text.Trim());
                // Name equals the text, so rows can be found by key.
                lvi.Name = lvi.Text;
                lvi.SubItems.Add(formEditCRL.textBoxCRLURL.Text.Trim());
                // Image 1 of imageListSmallIcons is the CRL icon.
                lvi.ImageIndex = 1;
                lvi = listViewCRL.Items.Add(lvi);

                listViewCRL.Enabled = listViewCRL.Items.Count > 0;
                // Only the new row stays selected. Sort then moves it into place.
                foreach (ListViewItem li in listViewCRL.SelectedItems)
                {
                    li.Selected = false;
                }
                listViewCRL.Items[lvi.Index].Selected = true;
                listViewCRL.Sort();
            }
        }

        // Edycja URL istniejącego punktu dystrybucji crl...
        private void buttonCRLEdit_Click(object sender, EventArgs e)
        {
            // Edits the first selected row and writes the trimmed name and URL back to it.
            // Precondition: a row is selected.
            FormEditCRL formEditCRL = new FormEditCRL(
                listViewCRL.SelectedItems[0].Index, listViewCRL.Items,
                listViewCRL.SelectedItems[0].Text, listViewCRL.SelectedItems[0].SubItems[1].Text);
            if (formEditCRL.ShowDialog() == DialogResult.OK)
            {
                listViewCRL.SelectedItems[0].Text = formEditCRL.textBoxCRLName.Text.Trim();
                listViewCRL.SelectedItems[0].Name = listViewCRL.SelectedItems[0].Text;
                listViewCRL.SelectedItems[0].SubItems[1].Text = formEditCRL.textBoxCRLURL.Text.Trim();
                listViewCRL.SelectedItems[0].Selected = true;
                listViewCRL.Sort();
            }
        }

        // Usuwanie punktu dystrybucji crl z bieżącego okna dialogu...
        private void buttonCRLDelete_Click(object sender, EventArgs e)
        {
            string str = string.Empty;
            string cap = string.Empty;

            if (listViewCRL.SelectedItems.Count > 1)
            {
                str = "Czy usunąć zaznaczone elementy listy punktów dystrybucji CRL?";
                cap = "Usuwanie punktów dystrybucji CRL";
            }
            else
            {
                str = "Czy usunąć zaznaczony element listy punktów dystrybucji CRL?";
                cap = "Usuwanie punktu dystrybucji CRL";
            }
            if (MessageBox.Show(str, cap, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Deletes from the last selected row to the first, so the indexes left in
                // SelectedItems stay valid while rows go.
                for (int i = listViewCRL.SelectedItems.Count - 1; i > -1; i--)
                {
                    listViewCRL.Items.Remove(listViewCRL.SelectedItems[i]);
                }

                // The first remaining row is selected. When none remain, the list and its edit and
                // delete buttons are turned off.
                if (listViewCRL.Items.Count > 0)
                {
                    listViewCRL.Focus();
                    listViewCRL.Items[0].Selected = true;
                }

                listViewCRL.Enabled = listViewCRL.Items.Count > 0;
                buttonCRLEdit.Enabled = listViewCRL.Enabled;
                buttonCRLDelete.Enabled = listViewCRL.Enabled;
                buttonCRLAdd.Focus();
            }
        }

        /// <summary>
        /// Rebuilds the TSL repository and runs the TSL/CRL refresh window on a copy of the CRL
        /// rows. Unless cancelled, it takes back the close-after flag and the updated rows and
        /// re-verifies the open document.
        /// </summary>
        private void buttonCRLRefresh_Click(object sender, EventArgs e)
        {
            // Wartość zachowana na wypadek anulowania operacji przez użytkownika...
            bool crlRefreshCloseAfter = checkBoxCloseAfterCrl.Checked;

            // Wyczyszczenie repozytorium TSL - zapewnienie pełnej aktualizacji repozytorium TSL z sieci. 
            eIDAS.RebuildTSLRepository();
            // The rows are copied into an ArrayList passed by ref, so the window can hand back a
            // changed list. The list view itself is replaced only in RefreshDocumentStatus.
            ArrayList items = new System.Collections.ArrayList();
            foreach (ListViewItem item in listViewCRL.Items)
            {
                items.Add(item);
            }

            FormCrlRefresh formCrlRefresh = new FormCrlRefresh(eidas, ref items,
                checkBoxTSLRefreshCRL.Checked, ref crlRefreshCloseAfter, proxy);
            formCrlRefresh.ShowDialog();

            // On cancel nothing changes: the check box and the list keep their values.
            if (!formCrlRefresh.Canceled)
            {
                // Odświeżenie stanu checkboxa checkBoxCloseAfterCrl na podstawie wartości zwróconej
                // przez klasę formCrlRefresh (checkBoxCloseAfter) jej wywołania ...
                checkBoxCloseAfterCrl.Checked = formCrlRefresh.CloseAfter;

                // Odświeżenie listy CRL...
                RefreshDocumentStatus(items);
            }
        }

        /// <summary>
        /// Adds a TSA row. Columns: 0 name, 1 policy, 2 URL, 3 hash algorithm, 4 authorization, 5
        /// proxy. Tag holds the authorization mode as an int. For local-store authorization,
        /// SubItems[3].Tag holds the certificate fingerprint.
        /// </summary>
        private void buttonTSAAdd_Click(object sender, EventArgs e)
        {
            FormEditTSA formEditTSA = new FormEditTSA(eidas, -1, listViewTSA.Items, string.Empty, string.Empty, string.Empty, "1.3.14.3.2.26", 0, false);//rodzaj skrótu, autoryzacja
            if (formEditTSA.ShowDialog() == DialogResult.OK)
            {
                ListViewItem lvi = new ListViewItem(formEditTSA.textBoxTSAName.Text);
                lvi.SubItems.Add(formEditTSA.textBoxTSAPolicy.Text);
                lvi.SubItems.Add(formEditTSA.textBoxTSAURL.Text);
                // The algorithm OID from the dialog is shown by name: the three OIDs map to SHA-1,
                // SHA-256 and SHA-512. buttonTSAEdit_Click and TimeStampConfig map them back.
                switch (formEditTSA.MessageImprintAlgorithm)
                {
                    case "1.3.14.3.2.26": lvi.SubItems.Add("SHA-1"); break;
                    case "2.16.840.1.101.3.4.2.1": lvi.SubItems.Add("SHA-256"); break;
                    case "2.16.840.1.101.3.4.2.3": lvi.SubItems.Add("SHA-512"); break;
                }

                // The mode is boxed into Tag; SignatureWithTimeStamp and TimeStampConfig unbox it
                // with (int).
                lvi.Tag = formEditTSA.Authorize;
                switch ((int)lvi.Tag)
                {
                    case (int)TspAuthorization.UseCertificateDigitalSignature: lvi.SubItems.Add("Certyfikatem podpisującego"); break;
                    case (int)TspAuthorization.UseCertificateLocalStore:
                        lvi.SubItems.Add("Certyfikatem uwierzytelniającym");
                        lvi.SubItems[3].Tag = formEditTSA.AuthorizationCertificateFingerprint;
                        break;
                    default: lvi.SubItems.Add("Nie"); break;
                }
                lvi.SubItems.Add((formEditTSA.UseProxy) ? "Tak" : "Nie");
                // The last image of the small icons, index 2 (the watch icon).
                lvi.ImageIndex = imageListSmallIcons.Images.Count - 1;

                listViewTSA.Items.Add(lvi);

                listViewTSA.Enabled = listViewTSA.Items.Count > 0;
                foreach (ListViewItem li in listViewTSA.Items)
                {
                    li.Selected = false;
                }
                listViewTSA.Focus();
                listViewTSA.Items[0].Selected = true;
                buttonTSAEdit.Enabled = listViewTSA.SelectedItems.Count > 0;
                buttonTSADelete.Enabled = listViewTSA.SelectedItems.Count > 0;

                // comboBoxTSA is rebuilt after every TSA change. Entry 0 means no timestamp (Tag
                // -1), then one entry per row with the row index as Tag. The list sorts itself, so
                // indexes shift: adding B then A gives A=0, B=1.
                comboBoxTSA.Items.Clear();
                TsaComboBoxItem comboBoxItem = new TsaComboBoxItem("< Podpis bez znacznika czasu >", -1);
                comboBoxTSA.Items.Add(comboBoxItem);
                foreach (ListViewItem item in listViewTSA.Items)
                {
                    comboBoxItem = new TsaComboBoxItem(item.Text, item.Index);
                    comboBoxTSA.Items.Add(comboBoxItem);
                }

                if (listViewTSA.Enabled)
                {
                    listViewTSA.Items[0].Selected = true;
                }

                // The combo is left disabled and reset to the no-timestamp entry after every
                // change.
                comboBoxTSA.Enabled = false;
                comboBoxTSA.Text = ((TsaComboBoxItem)comboBoxTSA.Items[0]).Content;
            }
        }

        /// <summary>
        /// Edits the first selected TSA row. The shown algorithm name is turned back into its OID
        /// and the proxy column compared with TAK before the dialog opens; the result goes into the
        /// same columns.
        /// </summary>
        private void buttonTSAEdit_Click(object sender, EventArgs e)
        {
            string messageImprintAlgorithm = string.Empty;
            switch (listViewTSA.SelectedItems[0].SubItems[3].Text)
            {
                case "SHA-1": messageImprintAlgorithm = "1.3.14.3.2.26"; break;
                case "SHA-256": messageImprintAlgorithm = "2.16.840.1.101.3.4.2.1"; break;
                case "SHA-512": messageImprintAlgorithm = "2.16.840.1.101.3.4.2.3"; break;
            }

            FormEditTSA formEditTSA = new FormEditTSA(eidas, 
                                                listViewTSA.SelectedItems[0].Index, 
                                                listViewTSA.Items, 
                                                listViewTSA.SelectedItems[0].Text, 
                                                listViewTSA.SelectedItems[0].SubItems[1].Text, 
                                                listViewTSA.SelectedItems[0].SubItems[2].Text, 
                                                messageImprintAlgorithm, 
                                                (int)listViewTSA.SelectedItems[0].Tag,
                                                listViewTSA.SelectedItems[0].SubItems[5].Text.ToUpper().Trim() == "TAK");

            if (formEditTSA.ShowDialog() == DialogResult.OK)
            {
                listViewTSA.SelectedItems[0].Text = formEditTSA.textBoxTSAName.Text;
                listViewTSA.SelectedItems[0].SubItems[1].Text = formEditTSA.textBoxTSAPolicy.Text;
                listViewTSA.SelectedItems[0].SubItems[2].Text = formEditTSA.textBoxTSAURL.Text;
                switch (formEditTSA.MessageImprintAlgorithm)
                {
                    case "1.3.14.3.2.26": listViewTSA.SelectedItems[0].SubItems[3].Text = "SHA-1"; break;
                    case "2.16.840.1.101.3.4.2.1": listViewTSA.SelectedItems[0].SubItems[3].Text = "SHA-256"; break;
                    case "2.16.840.1.101.3.4.2.3": listViewTSA.SelectedItems[0].SubItems[3].Text = "SHA-512"; break;
                }

                // The mode goes back into Tag. The fingerprint is kept only for local-store mode
                // and cleared otherwise.
                listViewTSA.SelectedItems[0].Tag = formEditTSA.Authorize;
                switch ((int)listViewTSA.SelectedItems[0].Tag)
                {
                    case (int)TspAuthorization.UseCertificateDigitalSignature:
                        listViewTSA.SelectedItems[0].SubItems[4].Text = "Certyfikatem podpisującego";
                        listViewTSA.SelectedItems[0].SubItems[3].Tag = null;
                        break;
                    case (int)TspAuthorization.UseCertificateLocalStore:
                        listViewTSA.SelectedItems[0].SubItems[4].Text = "Certyfikatem uwierzytelniającym";
                        // The fingerprint goes on SubItems[3].Tag, where add and the readers keep it.
                        listViewTSA.SelectedItems[0].SubItems[3].Tag = formEditTSA.AuthorizationCertificateFingerprint;
                        break;
                    default:
                        listViewTSA.SelectedItems[0].SubItems[4].Text = "Nie";
                        listViewTSA.SelectedItems[0].SubItems[3].Tag = null;
                        break;
                }
                if (formEditTSA.UseProxy)
                {
                    listViewTSA.SelectedItems[0].SubItems[5].Text = "Tak";
                }
                else
                {
                    listViewTSA.SelectedItems[0].SubItems[5].Text = "Nie";
                }
                
                // Rebuilt as in buttonTSAAdd_Click, because the name and therefore the sort
                // position may have changed.
                comboBoxTSA.Items.Clear();
                TsaComboBoxItem comboBoxItem = new TsaComboBoxItem("< Podpis bez znacznika czasu >", -1);
                comboBoxTSA.Items.Add(comboBoxItem);
                foreach (ListViewItem item in listViewTSA.Items)
                {
                    comboBoxItem = new TsaComboBoxItem(item.Text, item.Index);
                    comboBoxTSA.Items.Add(comboBoxItem);
                }

                if (listViewTSA.Enabled)
                {
                    listViewTSA.Items[0].Selected = true;
                }

                comboBoxTSA.Enabled = false;
                comboBoxTSA.Text = ((TsaComboBoxItem)comboBoxTSA.Items[0]).Content;

            }
        }

        /// <summary>
        /// Asks with singular or plural wording, then deletes the selected TSA rows and rebuilds
        /// the combo.
        /// </summary>
        private void buttonTSADelete_Click(object sender, EventArgs e)
        {
            string str = string.Empty;
            string cap = string.Empty;
            if (listViewTSA.SelectedItems.Count > 1)
            {
                str = "Czy usunąć zaznaczone elementy listy urzędów znakowania czasem?";
                cap = "Usuwanie urzędów znakowania czasem";
            }
            else
            {
                str = "Czy usunąć zaznaczony element listy urzędów znakowania czasem?";
                cap = "Usuwanie urzędu znakowania czasem";
            }

            if (MessageBox.Show(str, cap, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Deletes from the last selected row to the first, so the indexes in SelectedItems
                // stay valid.
                for (int i = listViewTSA.SelectedItems.Count - 1; i > -1; i--)
                {
                    listViewTSA.Items.Remove(listViewTSA.SelectedItems[i]);
                }

                if (listViewTSA.Items.Count > 0)
                {
                    listViewTSA.Focus();
                    listViewTSA.Items[0].Selected = true;
                }

                listViewTSA.Enabled = listViewTSA.Items.Count > 0;
                buttonTSAEdit.Enabled = listViewTSA.Enabled;
                buttonTSADelete.Enabled = listViewTSA.Enabled;
                buttonTSAAdd.Focus();

                // The combo is rebuilt so no entry keeps the index of a deleted or shifted row.
                comboBoxTSA.Items.Clear();
                TsaComboBoxItem comboBoxItem = new TsaComboBoxItem("< Podpis bez znacznika czasu >", -1);
                comboBoxTSA.Items.Add(comboBoxItem);
                foreach (ListViewItem item in listViewTSA.Items)
                {
                    comboBoxItem = new TsaComboBoxItem(item.Text, item.Index);
                    comboBoxTSA.Items.Add(comboBoxItem);
                }

                if (listViewTSA.Enabled)
                {
                    listViewTSA.Items[0].Selected = true;
                }

                comboBoxTSA.Enabled = false;
                comboBoxTSA.Text = ((TsaComboBoxItem)comboBoxTSA.Items[0]).Content;
            }
        }

        // Podwójny Click na urzedzie znakowania czasem w drzewie...
        private void listViewTSA_DoubleClick(object sender, EventArgs e)
        {
            buttonTSAEdit_Click(sender, e);
        }

        // Sprawdzenie stanu zaznaczenia...
        private void listViewTSA_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            buttonTSAEdit.Enabled = listViewTSA.SelectedItems.Count > 0;
            buttonTSADelete.Enabled = listViewTSA.SelectedItems.Count > 0;
        }

        // Konfiguracja proxy...
        private void buttonLanSettings_Click(object sender, EventArgs e)
        {
            // Replaces the shared proxy. A non-empty address builds a proxy with that URI and the
            // typed login and password. An empty address gives a WebProxy with no address. Cancel
            // leaves the proxy unchanged.
            FormProxy formProxy = new FormProxy(proxy);
            if (formProxy.ShowDialog() == DialogResult.OK)
            {
                if (formProxy.textBoxProxyAddress.Text != string.Empty)
                {
                    System.Uri uriProxy = new Uri(formProxy.textBoxProxyAddress.Text);
                    proxy = new System.Net.WebProxy(uriProxy);
                    proxy.Credentials = new System.Net.NetworkCredential(
                        formProxy.textBoxProxyLogin.Text, formProxy.textBoxProxyPassword.Text);
                }
                else
                {
                    proxy = new System.Net.WebProxy();
                }
            }
        }

        // Na danym komputerze: przywracanie ustawień domyślnych i czyszczenie repozytorium TSL...
        private void buttonTSLClear_Click(object sender, EventArgs e)
        {
            // Clears and recreates the TSL repository, then resets eidas to the PL country list,
            // stores that list and re-verifies. If clearing or rebuilding fails, the failure is
            // reported but the reset still goes on; with || the rebuild is skipped when clearing
            // fails.
            string str = "Czy przywrócić ustawienia domyślne i wyczyścić repozytorium TSL?";
            if (MessageBox.Show(str, "Przywracanie ustawień domyślnych i czyszczenie repozytorium TSL",
                MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
            {
                // Trwałe usunięcie repozytorium TSL i utworzenie nowego, pustego repozytorium...
                if (!eIDAS.ClearTSLRepository() || !eIDAS.RebuildTSLRepository())
                {
                    str = "Usuwanie plików z repozytorium nie powiodło się. \r\n\r\n" +
                        "Sprawdź uprawnienia dostępu do folderów i plików aplikacji.";
                    MessageBox.Show(str, "Przywracanie ustawień domyślnych i czyszczenie " +
                        "repozytorium TSL", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                // Przywracanie ustawień domyślnych politykach certyfikacji...
                eidas = new eIDAS("PL",
                    ApplicationRegistry.TripleDESKey,
                    ApplicationRegistry.TripleDESIV);

                // Zapis w rejestrze wartości domyślnych eidas.countryCodes
                // - wskaźnik do wszystkich chronionych repozytoriów TSL...
                ApplicationRegistry.SetTSLList(eidas.TSLCountryCodes);

                // Zapis do rejestru aktualnego oraz zawartości comboBoxSigner...
                ApplicationRegistry.SetSignerIndex(comboBoxSigners.SelectedIndex);
                ApplicationRegistry.SetSigners(comboBoxSigners.Items);
                // RefreshDocumentStatus below calls RefreshSigners, which turns the combo on again
                // when signers remain.
                comboBoxSigners.Enabled = false;

                // Weryfikacja dokumentu oraz aktualizacje list podpisujących i listy statusu podpisów
                // dokumentu - aktualizacje wywołane przez zmianę repozytorium TSL...
                RefreshDocumentStatus(null);
            }
        }

        // Czyszczenie zapamiętanej listy podpisujących...
        private void buttonSignersClear_Click(object sender, EventArgs e)
        {
            // Empties the signer list and saves it with index -1. Signing stays impossible until a
            // signer is added.
            string str = "Czy wyczyścić listę ostatnio używanych certyfikatów?";
            if (MessageBox.Show(str, "Czyszczenie listy ostatnio używanych certyfikatów",
                MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
            {
                comboBoxSigners.Items.Clear();
                comboBoxSigners.Enabled = false;
                ApplicationRegistry.SetSignerIndex(-1);
                ApplicationRegistry.SetSigners(comboBoxSigners.Items);
            }

            buttonSign.Enabled = false;
            buttonCountersign.Enabled = false;
        }

        /// <summary>
        /// On-request update check. The start-up call in FormMain_Shown passes true instead of
        /// false.
        /// </summary>
        private void buttonCheckUpdates_Click(object sender, EventArgs e)
        {
            FormCheckUpdates formCheckUpdates = new FormCheckUpdates(proxy, false);
            formCheckUpdates.ShowDialog();
        }

        #endregion

        #region tabPageAbout

        private void tabPageAbout_Enter(object sender, EventArgs e)
        {
            // Same as the settings tab: signing is off while this tab shows.
            buttonSign.Enabled = false;
            buttonCountersign.Enabled = false;
        }

        private void linkLabelUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Starts the link label's text through the shell, which opens an http address in the
            // default browser.
            System.Diagnostics.Process.Start(((LinkLabel)sender).Text);
        }

        #endregion

        #region Utils

        /// <summary>
        /// Operacja ustawienia aktualnego wskaźnika stanu dokumentu
        /// na podstawie wartości enumeratora aktualnego stanu dokumentu
        /// oraz odświeżenia ich listy...
        /// </summary>
        private void RefreshDocumentStatus(ArrayList listViewCRLItems)
        {
            // Ustawienie iteracyjnego kursora systemu...
            Application.UseWaitCursor = true;
            Application.DoEvents();

            // eidas is rebuilt by saving its country list to the registry and reading it back, so
            // it picks up the changed TSL repository.
            string tslList = string.Empty;

            ApplicationRegistry.SetTSLList(eidas.TSLCountryCodes);
            ApplicationRegistry.GetTSLList(out tslList);
            eidas = new eIDAS(tslList, ApplicationRegistry.TripleDESKey, 
                ApplicationRegistry.TripleDESIV);

            // Only an opened document is re-verified. A new document has no signatures to check.
            if ((treeViewDocument.Nodes.Count > 0) &&
                !((TreeViewDocumentTag)(treeViewDocument.Nodes[0].Tag)).newDocument)
            {
                string workingPath = System.IO.Path.GetDirectoryName(((TreeViewDocumentTag)
                    (treeViewDocument.Nodes[0].Tag)).fullName);
                    
                // The working folder becomes the document's folder before verification, as when
                // the document was opened.
                System.IO.Directory.SetCurrentDirectory(workingPath);
                documentStatus = VerifyDocument(((TreeViewDocumentTag)
                    (treeViewDocument.Nodes[0].Tag)).fullName);

                if (!((TreeViewDocumentTag)(treeViewDocument.Nodes[0].Tag)).newDocument)
                {
                    SetDocumentStatusIcon(documentStatus);
                }

            }

            // null keeps the CRL list as it is. A list replaces all rows, which are then sorted,
            // with the first row selected and focused.
            if (listViewCRLItems != null)
            {
                listViewCRL.Items.Clear();
                foreach (System.Windows.Forms.ListViewItem item in listViewCRLItems)
                {
                    listViewCRL.Items.Add(item);
                }
                listViewCRL.Enabled = listViewCRL.Items.Count > 0;

                foreach (System.Windows.Forms.ListViewItem item in listViewCRL.SelectedItems)
                {
                    item.Selected = false;
                }

                listViewCRL.Sort();
                if (listViewCRL.Enabled)
                {
                    listViewCRL.Items[0].Selected = true;
                    listViewCRL.Items[0].Focused = true;
                }
            }

            // VerifyDocument rebuilt the signature tree, so the signature buttons are turned off
            // until a node is picked.
            buttonSignerCertificate.Enabled = false;
            buttonTSACertificate.Enabled = false;
            buttonSignDetails.Enabled = false;

            // Odświeżenie attrybutów i zawartości comboBoxSigner...
            RefreshSigners();

            // Ustawienie standardowego kursora systemu...
            Application.UseWaitCursor = false;
            Application.DoEvents();
            Cursor = Cursors.Default;
        }
        
        /// <summary>
        /// Operacja utworzenia elementu w drzewie listy referencji dla nowego dokumentu...
        /// </summary>
        /// <param name="reference">wybrany plik referencji w drzewie</param>
        private TreeNode ReferenceNode(TreeViewDocumentTag reference)
        {
            // The label is the name without extension, with "(brak pliku)" appended when the file
            // is missing. The icon for the file's extension is appended to imageListDocument, and
            // its last index is used.
            TreeNode node = new TreeNode();
            node.Text = reference.nameWithoutExtension;
            if (!FileIO.FileExists(reference.fullName))
            {
                node.Text = string.Format("{0} (brak pliku)", node.Text);
            }
            node.Tag = reference;
            imageListDocument.Images.Add(FileIO.FileIcon(reference.name, false));
            node.ImageIndex = imageListDocument.Images.Count - 1;
            node.SelectedImageIndex = node.ImageIndex;

            return node;
        }

        /// <summary>
        /// Operacja utworzenia węzła w drzewie listy sygnatur dokumentu...
        /// </summary>
        /// <param name="signature">wybrany podpis w drzewie</param>
        private TreeNode SignatureNode(SignatureInfo signature)
        {
            // Label shape: subject name, TSL type and time, as in Name (Kwalifikowany, <date>
            // <time>). With no time recorded (DateTime.MinValue) it is just Name (Kwalifikowany).
            TreeNode node = new TreeNode();
            Cryptography2.Certificates.Certificate x509 =
                new Cryptography2.Certificates.Certificate(signature.x509);

            // Ustalenie typu podpisującego w zależności od jego polityki kraju wydania...
            string str = string.Empty;
            switch (Cryptography2.TSL.TrustService.GetType(eidas.GetX509CertificateType(x509)))
            {
                case Cryptography2.TSL.ServiceType.Qualified:
                {
                    str = string.Format("{0} ({1}", x509.SubjectSimpleName, "Kwalifikowany");
                    break;
                }
                case Cryptography2.TSL.ServiceType.NotQualified:
                case Cryptography2.TSL.ServiceType.NotQualifiedLocal:
                {
                    str = string.Format("{0} ({1}", x509.SubjectSimpleName, "Niekwalifikowany");
                    break;
                }
                case Cryptography2.TSL.ServiceType.NotRecognized:
                case Cryptography2.TSL.ServiceType.UnknownStatus:
                {
                    str = string.Format("{0} ({1}", x509.SubjectSimpleName, "Nierozpoznany");
                    break;
                }
            }
            // The time shown follows verificationOnSigningTime: the signing time if it is set, the
            // timestamp time otherwise, both converted to local time.
            string shownTime = string.Empty;
            if (signature.verificationOnSigningTime)
            {
                if (signature.signingTimeUtc != DateTime.MinValue)
                {
                    shownTime = string.Format("{0} {1}", signature.signingTimeUtc.ToLocalTime().ToString("dd MMMM yyyy"),
                        signature.signingTimeUtc.ToLocalTime().ToLongTimeString());
                    str = string.Format("{0}, {1}", str, shownTime);
                }
            }
            else
            {
                if (signature.timestampDateTimeUtc != DateTime.MinValue)
                {
                    // Timestamp times are shown as local time, like the signing time.
                    shownTime = string.Format("{0} {1}", signature.timestampDateTimeUtc.ToLocalTime().ToString("dd MMMM yyyy"),
                        signature.timestampDateTimeUtc.ToLocalTime().ToLongTimeString());
                    str = string.Format("{0}, {1}", str, shownTime);
                }
            }
            // The closing parenthesis is added last, so the label stays balanced with or without a
            // time.
            str = string.Format("{0})", str);
            node.Text = str;
            node.Tag = signature;
            // The image follows StatusImageIndex; the owner-draw handler uses the same index for
            // child nodes.
            node.ImageIndex = StatusImageIndex(signature.status, signature.timeStampStatus);
            node.StateImageIndex = node.ImageIndex;
            node.SelectedImageIndex = node.ImageIndex;

            return node;
        }

        /// <summary>
        /// Operacja utworzenia węzła w drzewie listy kontr-sygnatur dokumentu...
        /// </summary>
        /// <param name="node">wybrany podpis w drzewie</param>
        /// <param name="countersignature">kontr-sygnatura podpisu</param>
        private TreeNode CountersignatureNode(TreeNode node, SignatureInfo countersignature,
                                                ArrayList signaturesList)
        {
            // Builds the subtree of a countersignature: its own node, then one child per signature
            // it references, recursing for countersignatures so chains nest. The incoming node
            // argument is replaced at once.
            node = SignatureNode(countersignature);

            ArrayList countersignedSignatures = new ArrayList();
            foreach (object current in countersignature.references)
            {
                Reference reference = ((Reference)current);
                // The id after '#' in the URI: #SV-1 gives SV-1. A URI without '#' keeps its whole
                // text, because IndexOf gives -1 and +1 makes 0.
                string signatureValueId = reference.Uri.Substring(reference.Uri.IndexOf("#", 0) + 1);
                foreach (SignatureInfo signature in signaturesList)
                {
                    if (signatureValueId.ToUpper() == signature.signatureValueId.ToUpper())
                    {
                        countersignedSignatures.Add(signature);
                    }
                }
            }

            // Children are ordered by SortSignatureAscendingSigningTime, which puts the latest
            // signing time first.
            SortSignatureAscendingSigningTime(countersignedSignatures);

            foreach (SignatureInfo signedByCountersignature in countersignedSignatures)
            {
                if (!signedByCountersignature.countersignature)
                {
                    node.Nodes.Add(SignatureNode(signedByCountersignature));
                }
                else
                {
                    node.Nodes.Add(CountersignatureNode(node, signedByCountersignature, signaturesList));
                }
            }

            return node;
        }

        /// <summary>
        /// Bubble sort in place by signingTimeUtc. A pair swaps when the earlier entry is older, so
        /// the list ends newest first and ties keep their order. For example, times 1, 3, 2 become
        /// 3, 1, 2 after pass i=1 and 3, 2, 1 after pass i=2.
        /// </summary>
        private void SortSignatureAscendingSigningTime(ArrayList signatures)
        {
            SignatureInfo signature;
            for (int i = 1; i < signatures.Count; i++)
            {
                for (int j = (signatures.Count - 1); j >= i; j--)
                {
                    if (((SignatureInfo)signatures[j - 1]).signingTimeUtc <
                        ((SignatureInfo)signatures[j]).signingTimeUtc)
                    {
                        signature = ((SignatureInfo)signatures[j - 1]);
                        signatures[j - 1] = ((SignatureInfo)signatures[j]);
                        signatures[j] = signature;
                    }
                }
            }
        }

        /// <summary>
        /// Puts the status picture into slot 0 of imageListDocument. That is the root's icon when
        /// the list was empty before opening, as the callers make it. Valid gives image 0,
        /// Incomplete image 1, and any other status image 2 of imageList.
        /// </summary>
        private void SetDocumentStatusIcon(DocumentStatus status)
        {
            // Ikona kłódki do odpowiedniego węzła dokumentu drzewa galezi referencji...
            if (status == DocumentStatus.Valid)
            {
                imageListDocument.Images[0] = imageList.Images[0];
            }
            else
            {
                imageListDocument.Images[0] = (status == DocumentStatus.Incomplete) ?
                                            imageList.Images[1] : imageList.Images[2];
            }

            treeViewDocument.Refresh();
        }

        /// <summary>
        /// Operacja zwraca status danego dokumentu na podstawie wszystkich statusów jego sygnatur...
        /// </summary>
        /// <param name="file">nazwa dokumentu do weryfikacji</param>
        private DocumentStatus VerifyDocument(string file)
        {
            // Reset głównego statusu dokumentu...
            documentStatus = DocumentStatus.Valid;
            // The signature tree is emptied first, so an unsigned file leaves it empty and the
            // method returns Valid.
            treeViewSigns.Nodes.Clear();
            ArrayList signatures = new ArrayList();

            XAdESXmlDocument doc = new XAdESXmlDocument(file);
            if (doc.IsSigned)
            {
                // Each Signature element is verified on its own. NetCryptoApi.VerifySignature
                // fills the struct through ref and returns its status.
                XmlNodeList signNodes = doc.Signatures;
                var signatureInfo = new SignatureInfo();

                foreach (XmlElement signatureNode in signNodes)
                {
                    XAdESSignedXml signedXml = new XAdESSignedXml(signatureNode);

                    signatureInfo = new SignatureInfo();
                    signatureInfo.id = signedXml.Signature.Id;
                    signatureInfo.signatureValueId = signedXml.SignatureValueId;
                    signatureInfo.signatureAlgorithm = signedXml.SignatureMethod;

                    // XAdESA..
                    if (signedXml.Format == XAdESSignatureFormat.XAdESA)
                    {
                        signatureInfo.isXAdESA = true;

                        // XAdES-A verification gets the document's folder with a trailing
                        // backslash added, unless that folder equals FilePathRoot(file). It also
                        // gets the parsed document and the signature.
                        string dir = FileIO.FilePath(file);
                        if (dir != FileIO.FilePathRoot(file))
                        {
                            dir = string.Format("{0}\\", dir);
                        }

                        signatureInfo.status = NetCryptoApi.VerifySignature(eidas, dir, doc, signedXml, ref signatureInfo);
                    }
                    else //XAdESEPES
                    {
                        // Other formats keep no chain or CRL store, so the certificate dialogs
                        // fall back to the user's CA store.
                        signatureInfo.isXAdESA = false;
                        signatureInfo.x509Chain = null;
                        signatureInfo.crlStore = null;
                        signatureInfo.status = NetCryptoApi.VerifySignature(eidas, signedXml, ref signatureInfo);
                    }

                    // Dokument o dobrym formacie XAdES.
                    if (signatureInfo.status != SignatureStatus.BadFormat)
                    {
                        // Combined status: Incomplete lowers only Valid. NotValid,
                        // ArchiveNotValid, ReferenceFileNotFound and CryptographyNotValid all give
                        // NotValid, which only BadFormat replaces. For example, Valid, Incomplete,
                        // NotValid ends NotValid, and Incomplete, Valid ends Incomplete.
                        signatureInfo.countersignature = signedXml.Type == XAdES.SignatureType.CounterSignature;
                        signatures.Add(signatureInfo);

                        if (signatureInfo.status == SignatureStatus.Incomplete)
                        {
                            if (documentStatus == DocumentStatus.Valid)
                                documentStatus = DocumentStatus.Incomplete;
                        }
                        else
                            if ((signatureInfo.status == SignatureStatus.NotValid) ||
                                (signatureInfo.status == SignatureStatus.ArchiveNotValid) ||
                                (signatureInfo.status == SignatureStatus.ReferenceFileNotFound) ||
                                (signatureInfo.status == SignatureStatus.CryptographyNotValid))
                        {
                            // Sygnatury kilku podpisujących - niepoprawne, potem nieważne, niekompletne...
                            // Sygnatura ostatniego podpisującego - niekompletna + wczesniej niepoprawna
                            // sygnatura podpisującego przed...
                            if (documentStatus != DocumentStatus.NotValid)
                            {
                                documentStatus = DocumentStatus.NotValid;
                            }
                        }
                    }
                    else
                    {
                        // BadFormat regardless others signatures...
                        documentStatus = DocumentStatus.BadFormat;
                        // One badly formed signature makes the whole document BadFormat and stops
                        // reading further signatures. The ones already read still go into the tree
                        // below, and the callers clear it on BadFormat.
                        break;
                    }
                }//foreach

                // Referencje kontrgsygnatur nie mogą wyjść poza pierwszą kontsrsygnaturę...
                ArrayList signaturesCopy = new ArrayList(signatures);
                // Works on a copy because entries of signatures are replaced inside the loop. The
                // copy keeps the original boxed structs.
                foreach (SignatureInfo signature in signaturesCopy)
                {
                    bool isCountersigned = false;
                    foreach (SignatureInfo sign in signaturesCopy)
                    {
                        // A signature counts as countersigned when another signature (different
                        // id) has a reference URI #<its signatureValueId>, compared in upper case.
                        if (signature.id.ToString() != sign.id.ToString())
                        {
                            foreach (Reference reference in sign.references)
                            {
                                string referenceUri = string.Format("#{0}", signature.signatureValueId);
                                isCountersigned = (referenceUri.ToUpper() == reference.Uri.ToUpper());
                                if (isCountersigned) break;
                            }
                        }

                        if (isCountersigned) break;
                    }

                    // SignatureInfo is a struct, so the loop variable is a copy. The changed copy
                    // is written back by removing and reinserting it at the position IndexOf
                    // finds, which compares the structs field by field.
                    SignatureInfo info;
                    info = signature; 

                    int index = signatures.IndexOf(info);

                    info.countersigned = isCountersigned;
                    // A top countersignature is a countersignature that nothing countersigns. It
                    // roots a subtree.
                    info.topCountersignature = info.countersignature && !isCountersigned;

                    // Działanie na indeksowanych elementach listy referencji...
                    signatures.RemoveAt(index);
                    signatures.Insert(index, info);
                }

                // Węzły drzewa aktualnej listy sygnatur dokumentu (sortowane w kolejności od 
                // najpóźniejszej do najwcześniejszej)...
                SortSignatureAscendingSigningTime(signatures);

                // Root nodes are plain signatures that nobody countersigns, plus top
                // countersignatures with their subtrees. Countersigned signatures appear only
                // inside those subtrees.
                foreach (SignatureInfo signature in signatures)
                {
                    if ((signature.countersigned == false) &&
                        (signature.countersignature == false))
                    {
                        treeViewSigns.Nodes.Add(SignatureNode(signature));
                    }
                    else
                    {
                        if (signature.topCountersignature)
                        {
                            TreeNode node = new TreeNode();
                            treeViewSigns.Nodes.Add(CountersignatureNode(node, signature, signatures));
                        }
                    }
                }
                treeViewSigns.ExpandAll();
                treeViewSigns.Refresh();

                // SelectedNode nie zaznaczony (null) gdy pierwszy element drzewa
                // w treeViewSigns jest zaznaczony - stąd operacja:
                if (treeViewSigns.Nodes.Count > 0)
                {
                    // Selecting the first root gives SelectedNode a value, so the signature
                    // buttons can use it.
                    treeViewSigns.SelectedNode = treeViewSigns.Nodes[0];
                }
            }

            return documentStatus;
        }

        /// <summary>
        /// Function generates signers list references.
        /// </summary>
        /// <param name="file">nazwa dokumentu do sprawdzenia (rodzic - SC-ID)</param>
        /// <param name="path">sciezka do dokumentu</param>
        /// <param name="referenceName">referencja (plik) wewnątrz dokumentu</param>
        private bool SubdocumentReference(string file, string path, string referenceName, ref bool subreference)
        {
            // Looks through the signed documents referenced by file for one that itself references
            // referenceName, ignoring case. subreference reports the find. The return value is
            // false only when reading throws.
            bool result = true;
            subreference = false;

            try
            {
                XAdESXmlDocument doc = new XAdESXmlDocument(file);
                foreach (string reference in doc.DataReferences)
                {
                    // Each reference is read as a document from path plus name. Only signed ones
                    // are searched, and the search stops at the first hit.
                    XAdESXmlDocument subdoc = new XAdESXmlDocument(string.Format("{0}{1}", path, reference));
                    if (subdoc.IsSigned)
                    {
                        foreach (string subdocumentReference in subdoc.DataReferences)
                        {
                            if (referenceName.ToUpper() == subdocumentReference.ToUpper())
                            {
                                subreference = true;
                                break;
                            }
                        }
                    }

                    if (subreference) break;
                }
            }
            catch
            {
                result = false;
            }

            return result;
        }

        private ArrayList ParseDocument(string file)
        {
            // Builds a tag for each data reference of the document and reads each referenced file
            // to learn whether it is signed. Any exception makes the whole result null, which
            // DocumentOpen treats as failure.
            ArrayList references = new ArrayList();
            try
            {
                string path = FileIO.FilePath(file);
                // Adds a trailing backslash unless the folder equals FilePathRoot(file), so path
                // plus name forms a full path.
                if (path != FileIO.FilePathRoot(file))
                {
                    path = string.Format("{0}\\", path);
                }

                XAdESXmlDocument doc = new XAdESXmlDocument(file);
                foreach (string dataReference in doc.DataReferences)
                {
                    TreeViewDocumentTag reference = default(TreeViewDocumentTag);
                    XAdESXmlDocument referenceDoc =
                        new XAdESXmlDocument(string.Format("{0}{1}", path, dataReference));

                    reference.name = dataReference;
                    reference.nameWithoutExtension = FileIO.FileNameWithoutExtension(dataReference);
                    reference.path = path;
                    reference.fullName = string.Format("{0}{1}", path, dataReference);
                    reference.signed = referenceDoc.IsSigned;
                    // toOpen needs an unsigned file whose resolved path stays under the document
                    // folder. A name such as ..\x.txt resolves outside it and cannot be opened
                    // from the tree.
                    reference.toOpen = !referenceDoc.IsSigned && IsInsideFolder(path, reference.fullName);
                    reference.newDocument = false;
                    // reference marks files that a signed sibling document references. If that
                    // search throws, the file is marked neither referenced nor signed.
                    if (!SubdocumentReference(file, path, dataReference, ref reference.reference))
                    {
                        reference.reference = false;
                        reference.signed = false;
                    }
                    
                    references.Add(reference);
                }
            }
            catch
            {
                references = null;
            }

            return references;
        }

        /// <summary>
        /// True when candidate resolves to a path under folder. A separator is appended to the
        /// folder so a sibling with the same prefix fails: C:\docs becomes C:\docs\, so
        /// C:\docs\a.txt passes and C:\docs2\a.txt does not. An empty folder means the current one,
        /// and any path error gives false.
        /// </summary>
        private static bool IsInsideFolder(string folder, string candidate)
        {
            try
            {
                string baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
                if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    baseFull += System.IO.Path.DirectorySeparatorChar;
                }
                string full = System.IO.Path.GetFullPath(candidate);
                return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Validates the file against the schema, then builds the reference tree: a root for the
        /// document and children for its references. Returns false on schema failure, on unreadable
        /// references or on any exception; an exception also clears both trees.
        /// </summary>
        private bool DocumentOpen(string file, ref string str)
        {
            try
            {
                XAdESXmlDocument doc = new XAdESXmlDocument(file);
                // Only a schema-valid file goes on to parsing. A failed check returns false with
                // the trees untouched.
                XmlSchemaValidationStatus status = XAdESXmlDocument.ValidateAgainstSchema(doc);
                if (status != XmlSchemaValidationStatus.Valid)
                {
                    return false;
                }

                ArrayList references = ParseDocument(file);

                TreeViewDocumentTag tag = default(TreeViewDocumentTag);
                tag.name = FileIO.FileNameWithoutExtension(file);
                tag.nameWithoutExtension = FileIO.FileNameWithoutExtension(file);
                tag.path = FileIO.FilePath(file);
                tag.fullName = file;
                tag.signed = doc.IsSigned;
                tag.toOpen = false;
                tag.newDocument = false;

                TreeNode node = new TreeNode();
                node.Text = tag.nameWithoutExtension;
                // The icon is appended to imageListDocument. Callers clear the list first, so the
                // root gets slot 0, which SetDocumentStatusIcon overwrites.
                imageListDocument.Images.Add(FileIO.FileIcon(file, false));
                node.ImageIndex = imageListDocument.Images.Count - 1;
                node.StateImageIndex = node.ImageIndex;
                node.SelectedImageIndex = node.ImageIndex;
                node.Tag = tag;
                treeViewDocument.Nodes.Add(node);

                if (references != null)
                {
                    foreach (TreeViewDocumentTag reference in references)
                    {
                        // References named #SP-ID-... or ending in .SP, compared in upper case,
                        // are kept out of the reference tree.
                        if ((!reference.name.ToUpper().StartsWith("#SP-ID-")) &&
                            (!reference.name.ToUpper().EndsWith(".SP")))
                        {
                            treeViewDocument.Nodes[0].Nodes.Add(ReferenceNode(reference));
                            // DoEvents after each child keeps the window painting while long lists
                            // load.
                            Application.DoEvents();
                        }
                    }
                    treeViewDocument.ExpandAll();
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                treeViewDocument.Nodes.Clear();
                treeViewSigns.Nodes.Clear();

                return false;
            }

            return true;
        }

        /// <summary>
        /// Index into imageListStatus: 0, 4 or 8 for a valid, incomplete or failed signature, plus
        /// 1, 2 or 3 for a valid, incomplete or invalid timestamp, and nothing when there is no
        /// timestamp. For example, Valid with an Incomplete timestamp gives 2, and Incomplete with
        /// a valid one gives 5.
        /// </summary>
        private int StatusImageIndex(SignatureStatus signatureStatus, SignatureAttributesStatus timeStampStatus)
        {
            int index = 0;
            switch (signatureStatus)
            {
                case XAdES.SignatureStatus.Valid: index = 0; break;
                case XAdES.SignatureStatus.Incomplete: index = 4; break;
                case XAdES.SignatureStatus.NotValid:
                case XAdES.SignatureStatus.ArchiveNotValid:
                case XAdES.SignatureStatus.ReferenceFileNotFound:
                case XAdES.SignatureStatus.CryptographyNotValid:
                    index = 8; break;
            }
            if (timeStampStatus != SignatureAttributesStatus.NotExist)
            {
                switch (timeStampStatus)
                {
                    case XAdES.SignatureAttributesStatus.Valid: index += 1; break;
                    case XAdES.SignatureAttributesStatus.Incomplete: index += 2; break;
                    case XAdES.SignatureAttributesStatus.NotValid: index += 3; break;
                }
            }

            return index;
        }

        /// <summary>
        /// Wybrany serwer ustawiony jest na szczycie stosu string.
        /// </summary>
        private ArrayList NtpSerwers()
        {
            // The selected server comes first, then the others without repeats of it, ignoring
            // case. For example, items a, b, c with b selected give b, a, c.
            ArrayList ntpSerwers = new ArrayList();
            ntpSerwers.Add(comboBoxNtpSerwer.Text);
            foreach (string ntp in comboBoxNtpSerwer.Items)
            {
                if (ntp.ToUpper() != comboBoxNtpSerwer.Text.ToUpper())
                {
                    ntpSerwers.Add(ntp);
                }
            }

            return ntpSerwers;
        }

        /// <summary>
        /// An opened document gets an added signature (Multisignature); a new document gets its
        /// first one (Signature).
        /// </summary>
        private XAdES.SignatureType SignatureType()
        {
            if (!((TreeViewDocumentTag)(treeViewDocument.Nodes[0].Tag)).newDocument)
            {
                return XAdES.SignatureType.Multisignature;
            }

            return XAdES.SignatureType.Signature;
        }

        /// <summary>
        /// ArrayList zawierajacy liste folderów i plików w kolejności wskazań...
        /// </summary>
        private ArrayList SignatureReferences()
        {
            // Full paths of the root's children in tree order. Precondition: a root node exists.
            ArrayList references = new ArrayList();
            foreach (TreeNode node in treeViewDocument.Nodes[0].Nodes)
            {
                references.Add(((TreeViewDocumentTag)(node.Tag)).fullName);
            }

            return references;
        }

        /// <summary>
        /// ArrayList zawierający listę unikalnych identyfikatorów sygnatur do kontra sygnowania...
        /// </summary>
        private ArrayList CountersignatureReferences()
        {
            // signatureValueIds of checked root signatures only. Nested nodes are not looked at.
            ArrayList references = new ArrayList();
            foreach (TreeNode node in treeViewSigns.Nodes)
            {
                if (node.Checked)
                {
                    references.Add(((SignatureInfo)(node.Tag)).signatureValueId);
                }
            }

            return references;
        }

        /// <summary>
        /// Looks up the selected signer's certificate in the current user's personal store by the
        /// thumbprint kept in the item's Tag. Callers treat null as a certificate that is not
        /// installed. Precondition: an item is selected.
        /// </summary>
        private X509Certificate2 SignerCertificate()
        {
            SignerComboBoxItem comboBoxItem = (SignerComboBoxItem)comboBoxSigners.SelectedItem;
            return Cryptography2.CertificatesStore.Store.FindCertificate(
                                        StoreName.My, StoreLocation.CurrentUser, comboBoxItem.Tag.ToString());
        }

        /// <summary>
        /// Reads the selected TSA row into the ref arguments. For the no-timestamp entry (Tag -1)
        /// it returns false and leaves them unchanged. The authorizing certificate is looked up
        /// only for local-store mode, by the fingerprint in SubItems[3].Tag.
        /// </summary>
        private bool SignatureWithTimeStamp(ref string address, ref string policy, ref int authorize, ref X509Certificate2 x509TSAAuthorizing, 
            ref bool proxy)
        {
            bool result = false;
            int tsaIndex = (int)((TsaComboBoxItem)comboBoxTSA.SelectedItem).Tag;
            if (tsaIndex > -1)
            {
                policy = listViewTSA.Items[tsaIndex].SubItems[1].Text;
                address = listViewTSA.Items[tsaIndex].SubItems[2].Text;
                authorize = (int)listViewTSA.Items[tsaIndex].Tag;

                if (authorize == (int)TspAuthorization.UseCertificateLocalStore)
                {
                    x509TSAAuthorizing = Cryptography2.CertificatesStore.Store.FindCertificate(
                        StoreName.My, StoreLocation.CurrentUser, listViewTSA.Items[tsaIndex].SubItems[3].Tag.ToString());
                }

                // Proxy use is column 5, as in TimeStampConfig.
                proxy = listViewTSA.Items[tsaIndex].SubItems[5].Text.ToUpper() == "TAK";

                result = true;
            }
            
            return result;
        }

        /// <summary>
        /// Builds the TSA settings for signing from the selected row. Any failure, including a
        /// missing authorizing certificate, gives null. With the no-timestamp entry (Tag -1) the
        /// row lookup throws, so null also results.
        /// </summary>
        private TSAConfig TimeStampConfig(X509Certificate2 signerX509Certificate)
        {
            TSAConfig tsaConfig = null;
            try
            {
                int tsaIndex = (int)((TsaComboBoxItem)comboBoxTSA.SelectedItem).Tag;
                string tsaAddress = listViewTSA.Items[tsaIndex].SubItems[2].Text;
                string tsaPolicy = listViewTSA.Items[tsaIndex].SubItems[1].Text;

                string tsaMessageImprintAlgorithm = string.Empty;
                // Turns the shown algorithm name back into the OID sent to the TSA. An unknown
                // name leaves the string empty.
                switch (listViewTSA.Items[tsaIndex].SubItems[3].Text.ToUpper())
                {
                    case "SHA-1": tsaMessageImprintAlgorithm = "1.3.14.3.2.26"; break;

                    case "SHA-256": tsaMessageImprintAlgorithm = "2.16.840.1.101.3.4.2.1"; break;

                    case "SHA-512": tsaMessageImprintAlgorithm = "2.16.840.1.101.3.4.2.3"; break;
                }

                bool tsaAuthorizationUseProxy = listViewTSA.Items[tsaIndex].SubItems[5].Text.ToUpper().Equals("TAK");

                TSAAuthorizationMode tsaAuthorizationMode = TSAAuthorizationMode.NotRequired;
                System.Security.Cryptography.X509Certificates.X509Certificate2 
                    tsaAuthorizingX509Certificate = null;
                // Tag 0 means no authorization, signer mode reuses the signing certificate, and
                // local-store mode finds another certificate by fingerprint. Any other value keeps
                // NotRequired.
                switch ((int)listViewTSA.Items[tsaIndex].Tag)
                {
                    case 0:
                        {
                            tsaAuthorizationMode = TSAAuthorizationMode.NotRequired;
                            tsaAuthorizingX509Certificate = null;
                            break;
                        }
                    case (int)TspAuthorization.UseCertificateDigitalSignature:
                        {
                            tsaAuthorizationMode = TSAAuthorizationMode.BySigner;
                            tsaAuthorizingX509Certificate = signerX509Certificate; 
                            break;
                        }
                    case (int)TspAuthorization.UseCertificateLocalStore:
                        {
                            tsaAuthorizationMode = TSAAuthorizationMode.ByOther;
                            tsaAuthorizingX509Certificate =
                                Cryptography2.CertificatesStore.Store.FindCertificate(
                                    StoreName.My, StoreLocation.CurrentUser,
                                    listViewTSA.Items[tsaIndex].SubItems[3].Tag.ToString());
                            break;
                        }
                }

                // A mode that needs a certificate but found none is turned into an exception,
                // which the catch below maps to null.
                if ((tsaAuthorizationMode != TSAAuthorizationMode.NotRequired) &&
                    (tsaAuthorizingX509Certificate == null))
                {
                    throw (new Exception("NotExistAuthorizingX509Certificate"));
                }

                tsaConfig = new TSAConfig(new Uri(tsaAddress),
                    tsaAuthorizationUseProxy,
                    tsaPolicy, tsaMessageImprintAlgorithm,
                    tsaAuthorizationMode,
                    tsaAuthorizingX509Certificate);
            }
            catch
            {
                tsaConfig = null;
            }

            return tsaConfig;
        }
        
        /// <summary>
        /// Builds the confirmation text. "kwalifikowanego" is inserted only for a certificate of
        /// qualified TSL type, and a timestamp line only when one is requested. Then come the count
        /// of references or of signatures to countersign, and the closing question.
        /// </summary>
        private string SignPrompt(X509Certificate2 x509, XAdES.SignatureType signatureType, bool signatureWithTimestamp, 
            int referencesCount)
        {
            Cryptography2.Certificates.Certificate certificate = new Cryptography2.Certificates.Certificate(x509);
            string str = string.Format("Kontynuacja operacji jest równoznaczna ze złożeniem podpisu elektronicznego z " +
                                    "wykorzystaniem {0} certyfikatu, identyfikowanego zgodnie z " +
                                    "'Rozporządzeniem Parlamentu Europejskiego i Rady (UE) NR 910/2014 z dnia 23 lipca 2014 r. w sprawie identyfikacji elektronicznej i usług zaufania' " +
                                    "oraz " +
                                    "'Ustawą z dnia 5 września 2016 r. o usługach zaufania oraz identyfikacji elektronicznej',\r\n" +
                                    "z wykorzystaniem list zaufanych usług (TSL)",
                                    (Cryptography2.TSL.TrustService.GetType(
                                        eidas.GetX509CertificateType(certificate))).Equals(
                                            Cryptography2.TSL.ServiceType.Qualified) ? "kwalifikowanego" : string.Empty);
            str = string.Format("{0}{1}", str, (signatureWithTimestamp) ? "\r\ni oznaczenie podpisu znacznikiem czasu.\r\n\r\n" : ".\r\n");
            str = string.Format("{0}{1}{2}", str, 
                (signatureType == XAdES.SignatureType.CounterSignature) ? "\r\nIlość podpisów do kontrasygnowania: " :
                "\r\nIlość referencji dokumentu do podpisania: ", referencesCount);
            str = string.Format("{0}{1}", str, 
                (signatureType == XAdES.SignatureType.CounterSignature) ? "\r\n\r\nCzy chcesz złożyć kontrasygnatę?" :
                "\r\n\r\nCzy chcesz złożyć podpis?");
            return str;
        }

        #endregion

        #region Signing...
/// <summary>
/// Złożenie podpisu elektronicznego pod referencjami nowego lub otwartego dokumentu,
/// opcjonalnie ze znacznikiem czasu wybranego urzędu znakowania czasem.
/// </summary>
private void buttonSign_Click(object sender, EventArgs e)
{
    // Both buttons are off while signing runs, so a second click cannot start it again. Every path
    // below sets signing back from the tree state.
    buttonSign.Enabled = false;             // Podpisywanie...
    buttonCountersign.Enabled = false;      // Kontrasygnowanie...

    // The root's full path is the file that receives the signature. The references come from the
    // root's children. Precondition: a root exists.
    string file = ((TreeViewDocumentTag)(treeViewDocument.Nodes[0].Tag)).fullName;
            
    ArrayList ntpSerwers = NtpSerwers();
    ArrayList docReferences = SignatureReferences();
    X509Certificate2 signerX509Certificate = SignerCertificate();

    // A timestamp is wanted when the selected TSA entry's Tag is a row index (> -1). Its config
    // must then build, or signing stops with a message.
    bool withTimeStamp = (int)((TsaComboBoxItem)comboBoxTSA.SelectedItem).Tag > -1;
    TSAConfig timeStampConfig = (withTimeStamp) ? TimeStampConfig(signerX509Certificate) : null;

    if (signerX509Certificate != null)
    {
        // Signing goes ahead without a timestamp, or with one whose config was built.
        if (!withTimeStamp || (withTimeStamp && (timeStampConfig != null)))
        {
            if (MessageBox.Show(
                SignPrompt(signerX509Certificate,
                    XAdES.SignatureType.Signature,
                    withTimeStamp, docReferences.Count),
                        "Podpisywanie", MessageBoxButtons.YesNo,
                             MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // FormSign does the signing with the chosen signer, references, signature type,
                // NTP list, TSA config and proxy.
                FormSign formSign = new FormSign(eidas, 
                                                signerX509Certificate, 
                                                file, 
                                                docReferences,
                                                SignatureType(), 
                                                ntpSerwers,
                                                timeStampConfig, 
                                                proxy);

                // On success the document is reloaded from disk: trees and icons are cleared, and
                // the file is reopened and re-verified so the new signature shows. Adding and
                // deleting references is then turned off.
                if (formSign.ShowDialog() == DialogResult.OK)
                {
                    treeViewDocument.Nodes.Clear();
                    imageListDocument.Images.Clear();
                    treeViewSigns.Nodes.Clear();

                    string openMessage = string.Empty;

                    string path = System.IO.Path.GetDirectoryName(file);
                    System.IO.Directory.SetCurrentDirectory(path);
	
                    // Ustawienie iteracyjnego kursora systemu...
                    Application.UseWaitCursor = true;
                    Application.DoEvents();

                    if (DocumentOpen(file, ref openMessage))
                    {
                        treeViewDocument.Focus();
                        treeViewDocument.SelectedNode = treeViewDocument.Nodes[0];

                        DocumentStatus documentStatus = VerifyDocument(file);
                        SetDocumentStatusIcon(documentStatus);
                        buttonAddReference.Enabled = false;
                        buttonReferenceDelete.Enabled = false;
                    }

                    // Ustawienie standardowego kursora systemu...
                    Application.UseWaitCursor = false;
                    Application.DoEvents();
                }

                treeViewSigns.Refresh();
                if (treeViewDocument.Nodes.Count > 0)
                {
                    buttonSign.Enabled = (comboBoxSigners.Items.Count > 0) &&
                                            (treeViewDocument.Nodes[0].Nodes.Count > 0);
                }
                else
                {
                    buttonSign.Enabled = false;
                }
            }
            else
                if ((signerX509Certificate != null) && withTimeStamp && 
                    ((timeStampConfig.AuthorizationMode == 
                    TSAAuthorizationMode.ByOther) && 
                        (timeStampConfig.AuthorizingX509Certificate == null)))
                {
                    // Znakowanie czasem autoryzowane innym certyfikatem + 
                    // brak certyfikatu uwierzytelniającego

                    string str = string.Format("Wystąpił błąd w trakcie podpisywania.\r\n" +
                                                "Brak certyfikatu uwierzytelniającego do znakowania czasem.\r\n\r\n" +
                                                "Zweryfikuj konfigurację wybranego Urzędu Znakowania Czasem i spróbuj ponownie.");
                    MessageBox.Show(str, "Podpisywanie", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

            // After any path, signing is on again when a signer and at least one reference exist.
            if (treeViewDocument.Nodes.Count > 0)
            {
                buttonSign.Enabled = (comboBoxSigners.Items.Count > 0) &&
                (treeViewDocument.Nodes[0].Nodes.Count > 0);
            }
            else
            {
                buttonSign.Enabled = false;
            }
        }
        else
        {
            // Brak certyfikatu uwierzytelniającego do znakowania czasem...
            string str = string.Format("Wystąpił błąd w trakcie podpisywania.\r\nBrak certyfikatu uwierzytelniającego do znakowania czasem.\r\n\r\nZweryfikuj konfigurację wybranego Urzędu Znakowania Czasem i spróbuj ponownie.");
            MessageBox.Show(str, "Podpisywanie", MessageBoxButtons.OK, MessageBoxIcon.Information);

            if (treeViewDocument.Nodes.Count > 0)
            {
                buttonSign.Enabled = (comboBoxSigners.Items.Count > 0) &&
                                    (treeViewDocument.Nodes[0].Nodes.Count > 0);
            }
            else
            {
                buttonSign.Enabled = false;
            }
        }
    }//if ((signerX509Certificate != null)
    else
    {
        // Brak certyfikatu podpisującego....
        string str = string.Format("Wystąpił błąd w trakcie podpisywania.\r\nBrak " +
                                    "certyfikatu podpisującego: {0}.\r\n\r\nZainstaluj " +
                                    "certyfikat i spróbuj ponownie.", comboBoxSigners.Text);
        MessageBox.Show(str, "Podpisywanie", MessageBoxButtons.OK, MessageBoxIcon.Information);

        if (treeViewDocument.Nodes.Count > 0)
        {
            buttonSign.Enabled = (comboBoxSigners.Items.Count > 0) &&
                                (treeViewDocument.Nodes[0].Nodes.Count > 0);
        }
        else
        {
            buttonSign.Enabled = false;
        }
    }
}

/// <summary>
/// Countersigns the signatures checked in the signature tree. It reads those signatures, the signer
/// and the TSA choice to build the prompt. After confirmation it clears, reloads and re-verifies
/// the document from disk, rebuilding both trees.
/// </summary>
private void buttonCountersign_Click(object sender, EventArgs e)
{
    buttonSign.Enabled = false;         // Podpisywanie...
    buttonCountersign.Enabled = false;  // Kontrasygnowanie...

    // Utworzenie wszystkich referencji z sygnatur dokumentu...
    string file = ((TreeViewDocumentTag)(treeViewDocument.Nodes[0].Tag)).fullName;

    NtpSerwers();
    ArrayList selectedSignatureReferences = CountersignatureReferences();  // Sygnatury dokumentu...
    X509Certificate2 signerX509Certificate = SignerCertificate();          // X509 certyfikat podpisującego...

    string tsaAddress = string.Empty;        // Adres TSA...
    string tsaPolicy = string.Empty;         // Polityka TSA
    int tsaAuthorize = 0;                    // Autoryzacja TSA
    X509Certificate2 x509TSAAuthorizing = null;        // Uprawnienie TSA...
    bool tsaProxy = false;                     // Uzycie serwera proxy w operacji znakowania czasem...

    // Reads the chosen TSA entry. withTimeStamp decides whether the prompt mentions a timestamp.
    bool withTimeStamp = SignatureWithTimeStamp(ref tsaAddress, ref tsaPolicy,
                                    ref tsaAuthorize, ref x509TSAAuthorizing, ref tsaProxy);

    // Proceeds only when the signer exists: the prompt is built from its certificate.
    if (signerX509Certificate != null)
    {
        if (MessageBox.Show(
            SignPrompt(signerX509Certificate,
            XAdES.SignatureType.CounterSignature,
            withTimeStamp, selectedSignatureReferences.Count),
                "Podpisywanie", MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.Yes)
        {
            // Both trees and the icon list are cleared before reopening, so the root again gets
            // image slot 0.
            treeViewDocument.Nodes.Clear();
            imageListDocument.Images.Clear();
            treeViewSigns.Nodes.Clear();

            string openMessage = string.Empty;

            string path = System.IO.Path.GetDirectoryName(file);
            System.IO.Directory.SetCurrentDirectory(path);

            // Ustawienie iteracyjnego kursora systemu...
            Application.UseWaitCursor = true;
            Application.DoEvents();

            if (DocumentOpen(file, ref openMessage))
            {
                treeViewDocument.Focus();
                treeViewDocument.SelectedNode = treeViewDocument.Nodes[0];

                DocumentStatus documentStatus = VerifyDocument(file);
                SetDocumentStatusIcon(documentStatus);
            }

            // Ustawienie standardowego kursora systemu...
            Application.UseWaitCursor = false;
            Application.DoEvents();

            treeViewSigns.Refresh();

            if (treeViewDocument.Nodes.Count > 0)
            {
                buttonSign.Enabled = (comboBoxSigners.Items.Count > 0) &&
                                        (treeViewDocument.Nodes[0].Nodes.Count > 0);
            }
            else
            {
                buttonSign.Enabled = false;
            }
        }
        else
            if ((signerX509Certificate != null) && ((tsaAuthorize == (int)TspAuthorization.UseCertificateLocalStore)
                && x509TSAAuthorizing == null))
            {
                // Certyfikat podpisującego istnieje, znakowanie autoryzowane innym certyfikatem, brak certyfikatu uwierzytelniającego...
                string str = string.Format("Wystąpił błąd w trakcie podpisywania.\r\n" +
                                            "Brak certyfikatu uwierzytelniającego do znakowania czasem." +
                                            "\r\n\r\nZweryfikuj konfigurację wybranego Urzędu Znakowania Czasem i spróbuj ponownie.");
                MessageBox.Show(str, "Podpisywanie", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

        if (treeViewDocument.Nodes.Count > 0)
        {
            buttonSign.Enabled = (comboBoxSigners.Items.Count > 0) &&
                                    (treeViewDocument.Nodes[0].Nodes.Count > 0);
        }
        else
        {
            buttonSign.Enabled = false;
        }
    }
    else
    {
        // Without a signer certificate, the message names the signer entry shown in the combo.
        string str = string.Empty;
        if (signerX509Certificate == null)
        {
            // Certyfikat podpisującego nie istnieje (nie jest zainstalowany)
            str = string.Format("Wystąpił błąd w trakcie podpisywania.\r\nBrak certyfikatu podpisującego: {0}." +
                                "\r\n\r\nZainstaluj certyfikat i spróbuj ponownie.", comboBoxSigners.Text);
        }
        else
        {
            // Certyfikat uwierzytelniający inny certyfikat do znakowania czasem nie istnieje...
            str = string.Format("Wystąpił błąd w trakcie podpisywania.\r\nBrak certyfikatu uwierzytelniającego " +
                                "do znakowania czasem." +
                                "\r\n\r\nZweryfikuj konfigurację wybranego Urzędu Znakowania Czasem i spróbuj ponownie.");
        }
        MessageBox.Show(str, "Podpisywanie", MessageBoxButtons.OK, MessageBoxIcon.Information);

        if (treeViewDocument.Nodes.Count > 0)
        {
            buttonSign.Enabled = (comboBoxSigners.Items.Count > 0) &&
                                    (treeViewDocument.Nodes[0].Nodes.Count > 0);
        }
        else
        {
            buttonSign.Enabled = false;
        }
    }
}
#endregion

        #region buttonClose, buttonHelp...

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens help.chm from the program's folder with its default viewer, or reports that the
        /// file is missing.
        /// </summary>
        private void buttonHelp_Click(object sender, EventArgs e)
        {
            // Tylko w wypadku, gdy znajduje się w tym samym katalogu co plik wykonywalny programu...
            string str = string.Format("{0}\\{1}",
                Application.StartupPath,
                "help.chm"
            );
            if (FileIO.FileExists(str))
            {
                FileIO.FileOpen(str);
            }
            else
            {
                str =
                    "Plik pomocy aplikacji SYMERA.Quavelio nie istnieje." +
                    "\r\n\r\nPomoc nie zostanie wyświetlona.";
                MessageBox.Show(str, "Pomoc", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        #endregion
    }
}
