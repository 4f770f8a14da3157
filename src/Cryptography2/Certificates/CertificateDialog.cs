/*
 * Shows one certificate in a two-tab Windows Forms dialog: a general tab with its type, serial
 * number, issuer, subject, validity dates and friendly name, and a details tab with its chain and
 * a list of fields. Each constructor stores the certificate and builds an X509Chain that allows
 * unknown roots and skips revocation checks. The second and third constructors also set the
 * validation time and keep CRL sources for checking each chain element; the first turns
 * verification off. On Load the chain becomes a nested tree from the root down to the end
 * certificate, and eight blank rows are added. Selecting the last node then fills those rows. Each
 * tree selection rewrites the eight standard rows and appends the extensions, status, thumbprints
 * and friendly name, and each list selection shows that row's full text in the read-only box
 * below.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using Cryptography2.TSL;
using Cryptography2.eIDAS;
using Cryptography2.CRLs;
using Cryptography2.TimeZone;

namespace Cryptography2.Certificates
{
    public class CertificateDialog : Form
    {
        /// <summary>
        /// When true, Load verifies every chain element and the details list gains a verification
        /// status row; only the first constructor clears it.
        /// </summary>
        private bool verify = true;

        /// <summary>
        /// Used for the public key and thumbprint values in the detail box, and disposed in
        /// Dispose.
        /// </summary>
        private Font monospacedFont = new Font("Courier New", 9);

        /// <summary>
        /// Display-only variant: with verification off, the CRL store fields and validationTime are
        /// never read, and the chain is judged at the current time.
        /// </summary>
        public CertificateDialog(Certificate certificate, eIDAS.eIDAS eidas)
        {
            InitializeComponent();

            // Bez weryfikacji certyfikatów
            verify = false;

            // Domyślna czcionka pokazywania szczegółów certyfikatu
            defaultFont = richTextBoxCertificateDetailValue.Font;

            // Zapamiętujemy pokazywany certyfikat
            this.certificate = certificate;

            // Budujemy łańcuch kaskady certyfikatów X.509
            x509Chain = new X509Chain();
            // Allowing an unknown root and skipping revocation lets Build return a path even when
            // the root is not trusted; only ChainElements is read later, in Load.
            x509Chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            x509Chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            x509Chain.Build(this.certificate);

            this.eidas = eidas;
        }

        /// <summary>
        /// Verifying variant that reads CRLs from a named store; crlsExtraStore stays null, and
        /// that null is what makes Load pick the store-based Verify overload.
        /// </summary>
        public CertificateDialog(StoreName crlsStoreName, StoreLocation crlsStoreLocation, Certificate certificate, DateTime validationTime, eIDAS.eIDAS eidas)
        {
            InitializeComponent();

            this.crlsStoreName = crlsStoreName;
            this.crlsStoreLocation = crlsStoreLocation;

            // Domyślna czcionka
            defaultFont = richTextBoxCertificateDetailValue.Font;

            // Zapamiętujemy pokazywany certyfikat i czas walidacji
            this.certificate = certificate;
            this.validationTime = validationTime;

            // Budujemy łańcuch kaskady certyfikatów X.509
            x509Chain = new X509Chain();
            x509Chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            x509Chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            // The chain is judged at validationTime rather than now, matching the time later
            // passed to Certificate.Verify.
            x509Chain.ChainPolicy.VerificationTime = validationTime;
            x509Chain.Build(this.certificate);

            this.eidas = eidas;
        }

        /// <summary>
        /// Verifying variant with caller-supplied certificates and CRLs; a non-null crlsExtraStore
        /// makes Load use the overload that takes both collections. certificatesExtraStore must not
        /// be null, because the loop below enumerates it.
        /// </summary>
        public CertificateDialog(X509Certificate2Collection certificatesExtraStore, CRLCollection crlsExtraStore, Certificate certificate, DateTime validationTime, eIDAS.eIDAS eidas)
        {
            InitializeComponent();

            // Domyślna czcionka
            defaultFont = richTextBoxCertificateDetailValue.Font;

            // Zapamiętujemy dodatkowe certyfikaty, listy CRL, certyfikat i czas walidacji
            this.certificatesExtraStore = certificatesExtraStore;
            this.crlsExtraStore = crlsExtraStore;
            this.certificate = certificate;
            this.validationTime = validationTime;

            // Budujemy łańcuch kaskady certyfikatów X.509
            x509Chain = new X509Chain();
            x509Chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            x509Chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            x509Chain.ChainPolicy.VerificationTime = validationTime;
            // Extra certificates go into the chain policy so that intermediates missing from the
            // system stores can still link the path.
            foreach (X509Certificate2 x509Certificate2 in this.certificatesExtraStore)
            {
                x509Chain.ChainPolicy.ExtraStore.Add(x509Certificate2);
            }
            // Unlike the other constructors, the build goes through Chain.Build, which receives
            // the chain by reference.
            Chain.Build(ref x509Chain, this.certificate);

            this.eidas = eidas;
        }

        /// <summary>
        /// Appends one row to the details list: value is shown in the Value column, and tag holds
        /// the text shown in the detail box, so a short value can stand beside a longer formatted
        /// one. groupIndex picks both the group and the icon, which relies on groups 0 to 3
        /// (standard fields, critical, non-critical, properties) lining up with images 0 to 3.
        /// </summary>
        private void AddCertificatePropertyToList(string name, string value, string tag, int groupIndex)
        {
            ListViewItem listViewItemProperty = new ListViewItem(name);
            listViewItemProperty.SubItems.Add(value);
            listViewItemProperty.Tag = tag;
            listViewItemProperty.ImageIndex = groupIndex;
            listViewItemProperty.Group = listViewCertificateDetails.Groups[groupIndex];
            listViewCertificateDetails.Items.Add(listViewItemProperty);
        }

        /// <summary>
        /// Rewrites one of the eight standard rows created in Load; index counts within the first
        /// group, so only 0 to 7 are valid, and only after Load has added them.
        /// </summary>
        private void UpdateCertificateProperty(string value, string tag, int index)
        {
            listViewCertificateDetails.Groups[0].Items[index].SubItems[1].Text = value;
            listViewCertificateDetails.Groups[0].Items[index].Tag = tag;
        }

        /// <summary>
        /// Runs once when the dialog first shows: fills the general tab, builds the chain tree and
        /// the blank rows, then selects a node so that treeViewChain_AfterSelect fills the details.
        /// </summary>
        private void FormCertificate_Load(object sender, EventArgs e)
        {
            TimeZoneConverter timeZoneConverter = new TimeZoneConverter();

            // Wypełniamy informacje o certyfikacie
            labelCertificateType.Text = TrustService.ServiceDescription(eidas.GetX509CertificateType(certificate));
            labelCertificateSerialValue.Text = certificate.SerialNumber;
            labelCertificateIssuerValue.Text = certificate.IssuerSimpleName;
            labelCertificateSubjectValue.Text = certificate.SubjectSimpleName;
            // Dates are converted to UTC and then passed through TimeZoneConverter; here only the
            // day, month name and year are shown, while the details tab adds the time.
            labelCertificateValidFromValue.Text = timeZoneConverter.ToLocalTime(certificate.NotBefore.ToUniversalTime()).ToString("dd MMMM yyyy");
            labelCertificateValidToValue.Text = timeZoneConverter.ToLocalTime(certificate.NotAfter.ToUniversalTime()).ToString("dd MMMM yyyy");
            labelCertificateFriendlyNameValue.Text = certificate.FriendlyName;

            // Budujemy ścieżkę certyfikatu
            TreeNode parentTreeNode = null, treeNode = null;
            // X509Chain lists the end certificate at index 0 and the root last, so walking
            // backwards puts the root at the top and nests each element under the one before. With
            // three elements, i = 2 is the top node, i = 1 its child and i = 0 the grandchild, and
            // treeNode ends on the end certificate.
            for (int i = x509Chain.ChainElements.Count - 1; i > -1; i--)
            {
                // This local hides the certificate field for the rest of the loop, so verification
                // below runs on each chain element, not only on the shown certificate.
                Certificate certificate = new Certificate(x509Chain.ChainElements[i].Certificate);
                ChainElementInfo chainElementInfo = new ChainElementInfo();

                // Tworzymy węzeł łańcucha certyfikacji
                treeNode = new TreeNode(certificate.SubjectSimpleName);
                // Nodes use the last image in imageList, rather than the tree's default image 0,
                // both when selected and when not.
                treeNode.ImageIndex = imageList.Images.Count - 1;
                treeNode.SelectedImageIndex = treeNode.ImageIndex;

                // Domyślnie wszystkie węzły mają pokazywany certyfikat
                chainElementInfo.certificate = certificate;

                // Weryfikujemy certyfikat o ile wystąpi taka potrzeba
                if (verify)
                {
                    // A null crlsExtraStore means the second constructor was used, so CRLs come
                    // from the named store; otherwise the caller's certificates and CRLs are
                    // passed on.
                    if (crlsExtraStore == null)
                    {
                        chainElementInfo.status = certificate.Verify(
                            eidas,
                            crlsStoreName,
                            crlsStoreLocation,
                            validationTime);
                    }
                    else
                    {
                        chainElementInfo.status = certificate.Verify(
                            eidas,
                            certificatesExtraStore,
                            crlsExtraStore,
                            validationTime);
                    }
                }

                // Umieszczamy w tagu dodatkowe informacje o certyfikacie
                treeNode.Tag = chainElementInfo;

                if (!verify)
                {
                    treeNode.ImageIndex = imageList.Images.Count - 1;
                    treeNode.SelectedImageIndex = treeNode.ImageIndex;
                }

                // Węzeł z certyfikatem dodajemy do odpowiedniego elementu drzewa
                // wyszukanego wcześniej
                if (parentTreeNode != null)
                {
                    // Dodajemy jako węzeł podrzędny poprzedniego elementu
                    // ścieżki certyfikacji
                    parentTreeNode.Nodes.Add(treeNode);
                }
                else
                {
                    // Jest to certyfikat główny łańcucha certyfikatów
                    treeViewChain.Nodes.Add(treeNode);
                }

                // Certyfikat w łańcuchu stanie się teraz certyfikatem nadrzędnym dla kolejnego
                parentTreeNode = treeNode;
            }

            // Pola standardowe
            AddCertificatePropertyToList("Wersja", string.Empty, string.Empty, 0);
            AddCertificatePropertyToList("Numer seryjny", string.Empty, string.Empty, 0);
            AddCertificatePropertyToList("Algorytm podpisu", string.Empty, string.Empty, 0);
            AddCertificatePropertyToList("Klucz publiczny", string.Empty, string.Empty, 0);
            AddCertificatePropertyToList("Ważny od", string.Empty, string.Empty, 0);
            AddCertificatePropertyToList("Ważny do", string.Empty, string.Empty, 0);
            AddCertificatePropertyToList("Wydawca", string.Empty, string.Empty, 0);
            AddCertificatePropertyToList("Podmiot", string.Empty, string.Empty, 0);

            // Zaznaczamy ostatni certyfikat w TreeView
            if (treeNode != null)
            {
                // The eight rows must exist before this point, because setting SelectedNode raises
                // AfterSelect, which rewrites rows 0 to 7 by index. If the chain has no elements,
                // treeNode stays null and the rows stay blank.
                treeViewChain.SelectedNode = treeNode;

                // Rozwijamy wszystkie węzły drzewa
                treeViewChain.Nodes[0].ExpandAll();
            }
        }

        /// <summary>
        /// Expanding again after any collapse keeps the whole path visible, in line with the hidden
        /// plus/minus buttons.
        /// </summary>
        private void treeViewChain_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (treeViewChain.Nodes.Count > 0)
            {
                treeViewChain.Nodes[0].ExpandAll();
            }
        }

        /// <summary>
        /// Rows past index 7 from the previous node are dropped, the eight standard rows are
        /// rewritten in place, and the rest are appended again. Row order must therefore stay in
        /// step with Load and with the index test in
        /// listViewCertificateDetails_SelectedIndexChanged.
        /// </summary>
        private void treeViewChain_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Kasujemy informacje o starym certyfikacie
            for (int index = listViewCertificateDetails.Items.Count - 1; index > 7; index--)
            {
                // Removing from the end keeps lower indexes stable: with 13 rows, indexes 12 down
                // to 8 are removed and 0 to 7 remain.
                listViewCertificateDetails.Items.RemoveAt(index);
            }

            // Pobieramy aktualny certyfikat
            Certificate certificate = ((ChainElementInfo)treeViewChain.SelectedNode.Tag).certificate;

            // Wypełniamy informacje o wybranym węźle drzewa
            UpdateCertificateProperty(
                certificate.Version.ToString(),
                certificate.Version.ToString(),
                0);
            UpdateCertificateProperty(
                certificate.SerialNumber,
                certificate.SerialNumber,
                1);
            UpdateCertificateProperty(
                certificate.SignatureAlgorithm.FriendlyName,
                certificate.SignatureAlgorithm.FriendlyName,
                2);
            // The row shows PublicKeyInfo, while the detail box gets the encoded key formatted
            // over several lines.
            UpdateCertificateProperty(
                certificate.PublicKeyInfo,
                certificate.PublicKey.EncodedKeyValue.Format(true),
                3);

            // Konwerter czasu do lokalnej strefy czasowej
            TimeZoneConverter timeZoneConverter = new TimeZoneConverter();

            // Aktualizujemy okres ważności certyfikatu
            DateTime validFrom = timeZoneConverter.ToLocalTime(certificate.NotBefore.ToUniversalTime());
            // The list shows only the date; the tag adds the long time, so the detail box shows
            // both.
            UpdateCertificateProperty(
                validFrom.ToString("dd MMMM yyyy"),
                string.Format("{0} {1}", validFrom.ToString("dd MMMM yyyy"), validFrom.ToLongTimeString()),
                4);
            DateTime validTo = timeZoneConverter.ToLocalTime(certificate.NotAfter.ToUniversalTime());
            UpdateCertificateProperty(
                validTo.ToString("dd MMMM yyyy"),
                string.Format("{0} {1}", validTo.ToString("dd MMMM yyyy"), validTo.ToLongTimeString()),
                5);

            // Wypełniamy informację o wydawcy i właścicielu
            UpdateCertificateProperty(
                certificate.IssuerSimpleName,
                certificate.IssuerName.Format(true),
                6);
            // The simple name goes in the row, and the full distinguished name, formatted over
            // several lines, goes in the detail box.
            UpdateCertificateProperty(
                certificate.SubjectSimpleName,
                certificate.SubjectName.Format(true),
                7);

            // Each extension lands in group 1 if critical and in group 2 otherwise, with
            // single-line text in the row and multi-line text in the detail box.
            foreach (X509Extension extension in certificate.Extensions)
            {
                // Pobieramy kolejne rozszerzenia
                Extension certificateExtension = new Extension(extension);

                // Dodajemy rozszerzenie do grupy zależnej od jego krytyczności
                AddCertificatePropertyToList(
                    certificateExtension.Oid.FriendlyName,
                    certificateExtension.Format(false),
                    certificateExtension.Format(true),
                    certificateExtension.Critical ? 1 : 2);
            }

            // Dodajemy informację o weryfikacji certyfikatu
            if (verify)
            {
                // The status is the value Load stored on this node's Tag, so nothing is verified
                // again on selection.
                string status = Certificate.StatusFriendlyName(((ChainElementInfo)treeViewChain.SelectedNode.Tag).status);
                AddCertificatePropertyToList(
                    "Status weryfikacji",
                    status,
                    status,
                    3);
            }

            // Pokazujemy odciski palców
            AddCertificatePropertyToList("Odcisk palca (SHA-1)", certificate.Thumbprint, certificate.Thumbprint, 3);
            // All three thumbprint names contain "Odcisk", which switches the detail box to the
            // monospaced font.
            AddCertificatePropertyToList("Odcisk palca (SHA-256)", certificate.ThumbprintSha256, certificate.ThumbprintSha256, 3);
            AddCertificatePropertyToList("Odcisk palca (SHA-512)", certificate.ThumbprintSha512, certificate.ThumbprintSha512, 3);

            // Dodajemy informację o właściwościach certyfikatu
            string friendlyName = ((ChainElementInfo)treeViewChain.SelectedNode.Tag).certificate.FriendlyName;
            if (friendlyName != string.Empty)
            {
                AddCertificatePropertyToList(
                    "Przyjazna nazwa",
                    friendlyName,
                    friendlyName,
                    3);
            }

            // Pokazujemy wartość pierwszego pola na liście
            if (listViewCertificateDetails.Items.Count > 0 && listViewCertificateDetails.SelectedItems.Count == 0)
            {
                // Selecting the top row when nothing is selected gives the detail box content
                // after each node change; an existing selection among rows 0 to 7 is kept.
                listViewCertificateDetails.TopItem.Selected = true;
            }
            // Called directly because the selection may not have changed; in that case the event
            // would not fire, and the box would keep the previous certificate's text.
            listViewCertificateDetails_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Copies the selected row's Tag into the detail box. Row 3 (the public key) and any row
        /// whose upper-cased name contains "ODCISK" use the monospaced font; with no selection the
        /// box is cleared and the default font restored.
        /// </summary>
        private void listViewCertificateDetails_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listViewCertificateDetails.SelectedItems.Count > 0)
            {
                richTextBoxCertificateDetailValue.Text = listViewCertificateDetails.SelectedItems[0].Tag.ToString();
                richTextBoxCertificateDetailValue.Font = (listViewCertificateDetails.SelectedItems[0].Index == 3 || listViewCertificateDetails.SelectedItems[0].Text.ToUpper().Contains("ODCISK")) ? monospacedFont : defaultFont;
            }
            else
            {
                richTextBoxCertificateDetailValue.Font = defaultFont;
                richTextBoxCertificateDetailValue.Text = string.Empty;
            }
        }

        #region Zmienne

        /// <summary>
        /// Struktura informacji o elemencie łańcucha certyfikacji
        /// </summary>
        private struct ChainElementInfo
        {
            public Certificate certificate;
            /// <summary>
            /// Set only when verify is true; otherwise it keeps the enum's default and is never
            /// read.
            /// </summary>
            public X509CertificateStatus status;
        }

        // Pokazywany certyfikat
        private Certificate certificate;

        // Budowany łańcuch certyfikatów
        private X509Chain x509Chain;

        // Dodatkowe certyfikaty do budowy ścieżki certyfikacji
        private X509Certificate2Collection certificatesExtraStore;

        // Załączona lista unieważnionych certyfikatów
        private CRLCollection crlsExtraStore;

        // Czas walidacji
        private DateTime validationTime;

        // Magazyn list unieważnionych certyfikatów
        private StoreName crlsStoreName;
        private StoreLocation crlsStoreLocation;

        // Domyślna czcionka dla pokazywania szczegółów certyfikatu
        private Font defaultFont;

        // Sprawdzenia eIDAS
        private eIDAS.eIDAS eidas;

        #endregion

        #region Kod wygenerowany przez projektanta formularzy

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer components, then the form, then monospacedFont; defaultFont is
        /// left alone because it is the detail box's own font object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (disposing)
                monospacedFont.Dispose();
        }

        /// <summary>
        /// The four list groups are added in the order that the code's group indexes assume, and
        /// the first four image keys match them, so reordering either one breaks the pairing of
        /// icons and groups.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewGroup listViewGroupX509Fields = new System.Windows.Forms.ListViewGroup("Pola standardowe", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroupX509CriticalExtensions = new System.Windows.Forms.ListViewGroup("Rozszerzenia krytyczne", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroupX509NotCriticalExtension = new System.Windows.Forms.ListViewGroup("Rozszerzenia niekrytyczne", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroupProperties = new System.Windows.Forms.ListViewGroup("Właściwości", System.Windows.Forms.HorizontalAlignment.Left);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CertificateDialog));
            this.listViewCertificateDetails = new System.Windows.Forms.ListView();
            this.columnHeaderDetailName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDetailValue = new System.Windows.Forms.ColumnHeader();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.richTextBoxCertificateDetailValue = new System.Windows.Forms.RichTextBox();
            this.tabPageDetails = new System.Windows.Forms.TabPage();
            this.treeViewChain = new System.Windows.Forms.TreeView();
            this.labelCertificatePath = new System.Windows.Forms.Label();
            this.labelCertificateDetailValue = new System.Windows.Forms.Label();
            this.labelCertificateDetails = new System.Windows.Forms.Label();
            this.tabControlCertificate = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.pictureBoxStatus = new System.Windows.Forms.PictureBox();
            this.labelCertificateValidToValue = new System.Windows.Forms.Label();
            this.labelCertificateValidFromValue = new System.Windows.Forms.Label();
            this.labelCertificateValidTo = new System.Windows.Forms.Label();
            this.labelCertificateValidFrom = new System.Windows.Forms.Label();
            this.labelCertificateSerial = new System.Windows.Forms.Label();
            this.labelCertificateSerialValue = new System.Windows.Forms.Label();
            this.labelCertificateIssuer = new System.Windows.Forms.Label();
            this.labelCertificateSubject = new System.Windows.Forms.Label();
            this.labelCertificateFriendlyName = new System.Windows.Forms.Label();
            this.labelCertificateIssuerValue = new System.Windows.Forms.Label();
            this.labelCertificateSubjectValue = new System.Windows.Forms.Label();
            this.labelCertificateFriendlyNameValue = new System.Windows.Forms.Label();
            this.labelCertificateType = new System.Windows.Forms.Label();
            this.pictureBoxCertificate = new System.Windows.Forms.PictureBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tabPageDetails.SuspendLayout();
            this.tabControlCertificate.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCertificate)).BeginInit();
            this.SuspendLayout();
            // 
            // listViewCertificateDetails
            // 
            this.listViewCertificateDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderDetailName,
            this.columnHeaderDetailValue});
            this.listViewCertificateDetails.FullRowSelect = true;
            listViewGroupX509Fields.Header = "Pola standardowe";
            listViewGroupX509Fields.Name = "listViewGroupX509Fields";
            listViewGroupX509CriticalExtensions.Header = "Rozszerzenia krytyczne";
            listViewGroupX509CriticalExtensions.Name = "listViewGroupX509CriticalExtensions";
            listViewGroupX509NotCriticalExtension.Header = "Rozszerzenia niekrytyczne";
            listViewGroupX509NotCriticalExtension.Name = "listViewGroupX509NotCriticalExtension";
            listViewGroupProperties.Header = "Właściwości";
            listViewGroupProperties.Name = "listViewGroupProperties";
            this.listViewCertificateDetails.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroupX509Fields,
            listViewGroupX509CriticalExtensions,
            listViewGroupX509NotCriticalExtension,
            listViewGroupProperties});
            this.listViewCertificateDetails.HideSelection = false;
            this.listViewCertificateDetails.Location = new System.Drawing.Point(15, 152);
            this.listViewCertificateDetails.MultiSelect = false;
            this.listViewCertificateDetails.Name = "listViewCertificateDetails";
            this.listViewCertificateDetails.Size = new System.Drawing.Size(396, 199);
            this.listViewCertificateDetails.SmallImageList = this.imageList;
            this.listViewCertificateDetails.TabIndex = 3;
            this.listViewCertificateDetails.UseCompatibleStateImageBehavior = false;
            this.listViewCertificateDetails.View = System.Windows.Forms.View.Details;
            this.listViewCertificateDetails.SelectedIndexChanged += new System.EventHandler(this.listViewCertificateDetails_SelectedIndexChanged);
            // 
            // columnHeaderDetailName
            // 
            this.columnHeaderDetailName.Text = "Nazwa";
            this.columnHeaderDetailName.Width = 186;
            // 
            // columnHeaderDetailValue
            // 
            this.columnHeaderDetailValue.Text = "Wartość";
            this.columnHeaderDetailValue.Width = 186;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "x509 Field.png");
            this.imageList.Images.SetKeyName(1, "x509 Critical.png");
            this.imageList.Images.SetKeyName(2, "x509 Non Critical.png");
            this.imageList.Images.SetKeyName(3, "x509 fingerprint.png");
            this.imageList.Images.SetKeyName(4, "CER icon.png");
            // 
            // richTextBoxCertificateDetailValue
            // 
            this.richTextBoxCertificateDetailValue.BackColor = System.Drawing.SystemColors.Window;
            this.richTextBoxCertificateDetailValue.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.richTextBoxCertificateDetailValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.richTextBoxCertificateDetailValue.Location = new System.Drawing.Point(15, 379);
            this.richTextBoxCertificateDetailValue.Name = "richTextBoxCertificateDetailValue";
            this.richTextBoxCertificateDetailValue.ReadOnly = true;
            this.richTextBoxCertificateDetailValue.Size = new System.Drawing.Size(396, 97);
            this.richTextBoxCertificateDetailValue.TabIndex = 5;
            this.richTextBoxCertificateDetailValue.Text = "";
            // 
            // tabPageDetails
            // 
            this.tabPageDetails.Controls.Add(this.treeViewChain);
            this.tabPageDetails.Controls.Add(this.labelCertificatePath);
            this.tabPageDetails.Controls.Add(this.richTextBoxCertificateDetailValue);
            this.tabPageDetails.Controls.Add(this.labelCertificateDetailValue);
            this.tabPageDetails.Controls.Add(this.listViewCertificateDetails);
            this.tabPageDetails.Controls.Add(this.labelCertificateDetails);
            this.tabPageDetails.Location = new System.Drawing.Point(4, 22);
            this.tabPageDetails.Name = "tabPageDetails";
            this.tabPageDetails.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDetails.Size = new System.Drawing.Size(428, 493);
            this.tabPageDetails.TabIndex = 1;
            this.tabPageDetails.Text = "Szczegóły";
            this.tabPageDetails.UseVisualStyleBackColor = true;
            // 
            // treeViewChain
            // 
            this.treeViewChain.HideSelection = false;
            this.treeViewChain.ImageIndex = 0;
            this.treeViewChain.ImageList = this.imageList;
            this.treeViewChain.ItemHeight = 16;
            this.treeViewChain.Location = new System.Drawing.Point(15, 27);
            this.treeViewChain.Name = "treeViewChain";
            this.treeViewChain.SelectedImageIndex = 2;
            this.treeViewChain.ShowPlusMinus = false;
            this.treeViewChain.ShowRootLines = false;
            this.treeViewChain.Size = new System.Drawing.Size(396, 97);
            this.treeViewChain.TabIndex = 1;
            this.treeViewChain.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeViewChain_AfterCollapse);
            this.treeViewChain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewChain_AfterSelect);
            // 
            // labelCertificatePath
            // 
            this.labelCertificatePath.AutoSize = true;
            this.labelCertificatePath.Location = new System.Drawing.Point(12, 10);
            this.labelCertificatePath.Name = "labelCertificatePath";
            this.labelCertificatePath.Size = new System.Drawing.Size(98, 13);
            this.labelCertificatePath.TabIndex = 0;
            this.labelCertificatePath.Text = "Ścieżka certyfikacji";
            // 
            // labelCertificateDetailValue
            // 
            this.labelCertificateDetailValue.AutoSize = true;
            this.labelCertificateDetailValue.Location = new System.Drawing.Point(12, 362);
            this.labelCertificateDetailValue.Name = "labelCertificateDetailValue";
            this.labelCertificateDetailValue.Size = new System.Drawing.Size(47, 13);
            this.labelCertificateDetailValue.TabIndex = 4;
            this.labelCertificateDetailValue.Text = "Wartość";
            // 
            // labelCertificateDetails
            // 
            this.labelCertificateDetails.AutoSize = true;
            this.labelCertificateDetails.Location = new System.Drawing.Point(12, 135);
            this.labelCertificateDetails.Name = "labelCertificateDetails";
            this.labelCertificateDetails.Size = new System.Drawing.Size(94, 13);
            this.labelCertificateDetails.TabIndex = 2;
            this.labelCertificateDetails.Text = "Pola i rozszerzenia";
            // 
            // tabControlCertificate
            // 
            this.tabControlCertificate.Controls.Add(this.tabPageGeneral);
            this.tabControlCertificate.Controls.Add(this.tabPageDetails);
            this.tabControlCertificate.Location = new System.Drawing.Point(6, 7);
            this.tabControlCertificate.Name = "tabControlCertificate";
            this.tabControlCertificate.SelectedIndex = 0;
            this.tabControlCertificate.Size = new System.Drawing.Size(436, 519);
            this.tabControlCertificate.TabIndex = 1;
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.pictureBoxStatus);
            this.tabPageGeneral.Controls.Add(this.labelCertificateValidToValue);
            this.tabPageGeneral.Controls.Add(this.labelCertificateValidFromValue);
            this.tabPageGeneral.Controls.Add(this.labelCertificateValidTo);
            this.tabPageGeneral.Controls.Add(this.labelCertificateValidFrom);
            this.tabPageGeneral.Controls.Add(this.labelCertificateSerial);
            this.tabPageGeneral.Controls.Add(this.labelCertificateSerialValue);
            this.tabPageGeneral.Controls.Add(this.labelCertificateIssuer);
            this.tabPageGeneral.Controls.Add(this.labelCertificateSubject);
            this.tabPageGeneral.Controls.Add(this.labelCertificateFriendlyName);
            this.tabPageGeneral.Controls.Add(this.labelCertificateIssuerValue);
            this.tabPageGeneral.Controls.Add(this.labelCertificateSubjectValue);
            this.tabPageGeneral.Controls.Add(this.labelCertificateFriendlyNameValue);
            this.tabPageGeneral.Controls.Add(this.labelCertificateType);
            this.tabPageGeneral.Controls.Add(this.pictureBoxCertificate);
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGeneral.Size = new System.Drawing.Size(428, 493);
            this.tabPageGeneral.TabIndex = 0;
            this.tabPageGeneral.Text = "Ogólne";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
            // 
            // pictureBoxStatus
            // 
            this.pictureBoxStatus.BackColor = System.Drawing.SystemColors.Control;
            this.pictureBoxStatus.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxStatus.Image")));
            this.pictureBoxStatus.Location = new System.Drawing.Point(120, 98);
            this.pictureBoxStatus.Name = "pictureBoxStatus";
            this.pictureBoxStatus.Size = new System.Drawing.Size(12, 12);
            this.pictureBoxStatus.TabIndex = 13;
            this.pictureBoxStatus.TabStop = false;
            this.pictureBoxStatus.Visible = false;
            // 
            // labelCertificateValidToValue
            // 
            this.labelCertificateValidToValue.AutoSize = true;
            this.labelCertificateValidToValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCertificateValidToValue.Location = new System.Drawing.Point(225, 367);
            this.labelCertificateValidToValue.Name = "labelCertificateValidToValue";
            this.labelCertificateValidToValue.Size = new System.Drawing.Size(55, 13);
            this.labelCertificateValidToValue.TabIndex = 10;
            this.labelCertificateValidToValue.Text = "Ważny do";
            // 
            // labelCertificateValidFromValue
            // 
            this.labelCertificateValidFromValue.AutoSize = true;
            this.labelCertificateValidFromValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCertificateValidFromValue.Location = new System.Drawing.Point(90, 367);
            this.labelCertificateValidFromValue.Name = "labelCertificateValidFromValue";
            this.labelCertificateValidFromValue.Size = new System.Drawing.Size(55, 13);
            this.labelCertificateValidFromValue.TabIndex = 8;
            this.labelCertificateValidFromValue.Text = "Ważny od";
            // 
            // labelCertificateValidTo
            // 
            this.labelCertificateValidTo.AutoSize = true;
            this.labelCertificateValidTo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCertificateValidTo.Location = new System.Drawing.Point(201, 367);
            this.labelCertificateValidTo.Name = "labelCertificateValidTo";
            this.labelCertificateValidTo.Size = new System.Drawing.Size(21, 13);
            this.labelCertificateValidTo.TabIndex = 9;
            this.labelCertificateValidTo.Text = "do";
            // 
            // labelCertificateValidFrom
            // 
            this.labelCertificateValidFrom.AutoSize = true;
            this.labelCertificateValidFrom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCertificateValidFrom.Location = new System.Drawing.Point(24, 367);
            this.labelCertificateValidFrom.Name = "labelCertificateValidFrom";
            this.labelCertificateValidFrom.Size = new System.Drawing.Size(63, 13);
            this.labelCertificateValidFrom.TabIndex = 7;
            this.labelCertificateValidFrom.Text = "Ważny od";
            // 
            // labelCertificateSerial
            // 
            this.labelCertificateSerial.AutoSize = true;
            this.labelCertificateSerial.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCertificateSerial.Location = new System.Drawing.Point(24, 166);
            this.labelCertificateSerial.Name = "labelCertificateSerial";
            this.labelCertificateSerial.Size = new System.Drawing.Size(86, 13);
            this.labelCertificateSerial.TabIndex = 1;
            this.labelCertificateSerial.Text = "Numer seryjny";
            // 
            // labelCertificateSerialValue
            // 
            this.labelCertificateSerialValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCertificateSerialValue.Location = new System.Drawing.Point(44, 183);
            this.labelCertificateSerialValue.Name = "labelCertificateSerialValue";
            this.labelCertificateSerialValue.Size = new System.Drawing.Size(358, 42);
            this.labelCertificateSerialValue.TabIndex = 2;
            this.labelCertificateSerialValue.Text = "Numer seryjny";
            // 
            // labelCertificateIssuer
            // 
            this.labelCertificateIssuer.AutoSize = true;
            this.labelCertificateIssuer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCertificateIssuer.Location = new System.Drawing.Point(24, 233);
            this.labelCertificateIssuer.Name = "labelCertificateIssuer";
            this.labelCertificateIssuer.Size = new System.Drawing.Size(62, 13);
            this.labelCertificateIssuer.TabIndex = 3;
            this.labelCertificateIssuer.Text = "Wydawca";
            // 
            // labelCertificateSubject
            // 
            this.labelCertificateSubject.AutoSize = true;
            this.labelCertificateSubject.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCertificateSubject.Location = new System.Drawing.Point(24, 300);
            this.labelCertificateSubject.Name = "labelCertificateSubject";
            this.labelCertificateSubject.Size = new System.Drawing.Size(67, 13);
            this.labelCertificateSubject.TabIndex = 5;
            this.labelCertificateSubject.Text = "Właściciel";
            // 
            // labelCertificateFriendlyName
            // 
            this.labelCertificateFriendlyName.AutoSize = true;
            this.labelCertificateFriendlyName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCertificateFriendlyName.Location = new System.Drawing.Point(24, 389);
            this.labelCertificateFriendlyName.Name = "labelCertificateFriendlyName";
            this.labelCertificateFriendlyName.Size = new System.Drawing.Size(101, 13);
            this.labelCertificateFriendlyName.TabIndex = 11;
            this.labelCertificateFriendlyName.Text = "Przyjazna nazwa";
            // 
            // labelCertificateIssuerValue
            // 
            this.labelCertificateIssuerValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCertificateIssuerValue.Location = new System.Drawing.Point(44, 250);
            this.labelCertificateIssuerValue.Name = "labelCertificateIssuerValue";
            this.labelCertificateIssuerValue.Size = new System.Drawing.Size(358, 42);
            this.labelCertificateIssuerValue.TabIndex = 4;
            this.labelCertificateIssuerValue.Text = "Wydawca";
            // 
            // labelCertificateSubjectValue
            // 
            this.labelCertificateSubjectValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCertificateSubjectValue.Location = new System.Drawing.Point(44, 317);
            this.labelCertificateSubjectValue.Name = "labelCertificateSubjectValue";
            this.labelCertificateSubjectValue.Size = new System.Drawing.Size(358, 42);
            this.labelCertificateSubjectValue.TabIndex = 6;
            this.labelCertificateSubjectValue.Text = "Właściciel";
            // 
            // labelCertificateFriendlyNameValue
            // 
            this.labelCertificateFriendlyNameValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCertificateFriendlyNameValue.Location = new System.Drawing.Point(44, 406);
            this.labelCertificateFriendlyNameValue.Name = "labelCertificateFriendlyNameValue";
            this.labelCertificateFriendlyNameValue.Size = new System.Drawing.Size(358, 42);
            this.labelCertificateFriendlyNameValue.TabIndex = 12;
            this.labelCertificateFriendlyNameValue.Text = "Przyjazna nazwa";
            // 
            // labelCertificateType
            // 
            this.labelCertificateType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCertificateType.Location = new System.Drawing.Point(172, 27);
            this.labelCertificateType.Name = "labelCertificateType";
            this.labelCertificateType.Size = new System.Drawing.Size(230, 124);
            this.labelCertificateType.TabIndex = 0;
            this.labelCertificateType.Text = "Certyfikat";
            // 
            // pictureBoxCertificate
            // 
            this.pictureBoxCertificate.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxCertificate.Image = global::CyvoDor.Properties.Resources.Certificate;
            this.pictureBoxCertificate.Location = new System.Drawing.Point(27, 27);
            this.pictureBoxCertificate.Name = "pictureBoxCertificate";
            this.pictureBoxCertificate.Size = new System.Drawing.Size(124, 124);
            this.pictureBoxCertificate.TabIndex = 5;
            this.pictureBoxCertificate.TabStop = false;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(359, 532);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Zamknij";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // CertificateDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(447, 567);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.tabControlCertificate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CertificateDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Certyfikat";
            this.Load += new System.EventHandler(this.FormCertificate_Load);
            this.tabPageDetails.ResumeLayout(false);
            this.tabPageDetails.PerformLayout();
            this.tabControlCertificate.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageGeneral.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCertificate)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Holds the eight standard rows first, followed by the rows appended for the selected
        /// node.
        /// </summary>
        private System.Windows.Forms.ListView listViewCertificateDetails;
        private System.Windows.Forms.ColumnHeader columnHeaderDetailName;
        private System.Windows.Forms.ColumnHeader columnHeaderDetailValue;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.RichTextBox richTextBoxCertificateDetailValue;
        private System.Windows.Forms.TabPage tabPageDetails;
        private System.Windows.Forms.Label labelCertificateDetailValue;
        private System.Windows.Forms.Label labelCertificateDetails;
        private System.Windows.Forms.TabControl tabControlCertificate;
        private System.Windows.Forms.TabPage tabPageGeneral;
        private System.Windows.Forms.Label labelCertificateValidToValue;
        private System.Windows.Forms.Label labelCertificateValidFromValue;
        private System.Windows.Forms.Label labelCertificateValidTo;
        private System.Windows.Forms.Label labelCertificateValidFrom;
        private System.Windows.Forms.PictureBox pictureBoxCertificate;
        private System.Windows.Forms.Label labelCertificateSerial;
        private System.Windows.Forms.Label labelCertificateSerialValue;
        private System.Windows.Forms.Label labelCertificateIssuer;
        private System.Windows.Forms.Label labelCertificateSubject;
        private System.Windows.Forms.Label labelCertificateFriendlyName;
        private System.Windows.Forms.Label labelCertificateIssuerValue;
        private System.Windows.Forms.Label labelCertificateSubjectValue;
        private System.Windows.Forms.Label labelCertificateFriendlyNameValue;
        private System.Windows.Forms.Label labelCertificateType;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TreeView treeViewChain;
        private System.Windows.Forms.Label labelCertificatePath;
        private System.Windows.Forms.PictureBox pictureBoxStatus;

        #endregion
    }
}
