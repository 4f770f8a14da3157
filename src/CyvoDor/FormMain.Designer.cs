namespace CyvoDor
{
    partial class FormMain
    {
        /// <summary>
        /// Wymagana zmienna projektanta.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ColumnHeader columnHeaderCRLName;
        private System.Windows.Forms.ImageList imageListDocument;
        private System.Windows.Forms.Label labelDocuments;
        private System.Windows.Forms.ColumnHeader columnHeaderCRLURL;
        private System.Windows.Forms.TabPage tabPageAbout;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Button buttonCRLDelete;
        private System.Windows.Forms.Button buttonCRLEdit;
        private System.Windows.Forms.Button buttonCRLAdd;
        private System.Windows.Forms.Label labelCRL;
        private System.Windows.Forms.Button buttonSignerCertificate;
        private System.Windows.Forms.Button buttonReferenceOpen;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.TabPage tabPageSigns;
        private System.Windows.Forms.Label labelSignsVerification;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageSettings;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripDocuments;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDocumentsOpen;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorOpen;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripSigns;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSigner;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripCRL;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCRLAdd;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCRLEdit;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCRLDelete;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCRLSelectAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorCRLSelectAll;
        public System.Windows.Forms.ListView listViewCRL;
        private System.Windows.Forms.Button buttonCrlRefresh;
        private System.Windows.Forms.CheckBox checkBoxCrlRefreshAtStart;
        private System.Windows.Forms.Label labelLicence;
        private System.Windows.Forms.Label labelApplicationVersion;
        private System.Windows.Forms.Label labelBRILADOR;
        private System.Windows.Forms.Label labelApplication;
        private System.Windows.Forms.LinkLabel linkLabelUrl;
        private System.Windows.Forms.Label labelFirmNameThirdLine;
        private System.Windows.Forms.Label labelFirmNameFirstLine;
        private System.Windows.Forms.PictureBox pictureBoxSymeraQuavelio;
        private System.Windows.Forms.Button buttonDocumentOpen;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDocumentOpen;
        private System.Windows.Forms.CheckBox checkBoxCloseAfterCrl;
        private System.Windows.Forms.Label labelFirmNameSecondLine;
        private System.Windows.Forms.Label labelApplicationSection;
        private System.Windows.Forms.Label labelFramework;
        private System.Windows.Forms.Label labelFrameworkVersion;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCrlRefresh;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorCrlRefresh;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.RichTextBox richTextBoxLicence;
        private System.Windows.Forms.Button buttonSignDetails;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSignDetails;
        private System.Windows.Forms.PictureBox pictureBoxBRILADOR;
        private System.Windows.Forms.Label labelLanSettings;
        private System.Windows.Forms.Button buttonLanSettings;
        private System.Windows.Forms.ImageList imageListStatus;
        private System.Windows.Forms.Button buttonTSACertificate;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTSA;
        private System.Windows.Forms.TreeView treeViewDocument;
        private System.Windows.Forms.Label labelCheckUpdates;
        private System.Windows.Forms.Button buttonCheckUpdates;
        private System.Windows.Forms.Label labelTimeStamp;
        private System.Windows.Forms.ComboBox comboBoxTSA;
        private System.Windows.Forms.Button buttonSignerAdd;
        private System.Windows.Forms.ComboBox comboBoxSigners;
        private System.Windows.Forms.Label labelSigner;
        private System.Windows.Forms.Button buttonCountersign;
        private System.Windows.Forms.Button buttonSign;
        public System.Windows.Forms.ListView listViewTSA;
        private System.Windows.Forms.ColumnHeader columnHeaderTSAName;
        private System.Windows.Forms.ColumnHeader columnHeaderTSAAddress;
        private System.Windows.Forms.ColumnHeader columnHeaderTSAMessageImprintAlgorithm;
        private System.Windows.Forms.Label labelTSA;
        private System.Windows.Forms.Label labelNtpSerwer;
        private System.Windows.Forms.ComboBox comboBoxNtpSerwer;
        private System.Windows.Forms.Button buttonTSADelete;
        private System.Windows.Forms.Button buttonTSAEdit;
        private System.Windows.Forms.Button buttonTSAAdd;
        private System.Windows.Forms.ColumnHeader columnHeaderTSAPolicy;
        private System.Windows.Forms.ColumnHeader columnHeaderTSASignRequest;
        private System.Windows.Forms.Button buttonDocumentNew;
        private System.Windows.Forms.Button buttonReferenceDelete;
        private System.Windows.Forms.Button buttonSignersClear;
        private System.Windows.Forms.Label labelSignersClear;
        private System.Windows.Forms.Button buttonAddReference;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.ToolStripMenuItem nowyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAddReference;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDeleteReference;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ColumnHeader columnHeaderUseProxy;
        private System.Windows.Forms.CheckBox checkBoxTSLRefreshCRL;
        private System.Windows.Forms.Label labelUpdates;
        private System.Windows.Forms.Label labelTLClear;
        private System.Windows.Forms.Button buttonTSLClear;
        private System.Windows.Forms.ImageList imageListSmallIcons;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripTSA;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTSAAdd;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTSAEdit;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTSADelete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorTSASelectAll;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTSASelectAll;
        private System.Windows.Forms.TreeView treeViewSigns;

        /// <summary>
        /// Wyczyść wszystkie używane zasoby.
        /// </summary>
        /// <param name="disposing">prawda, jeżeli zarządzane zasoby powinny zostać zlikwidowane; Fałsz w przeciwnym wypadku.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Kod generowany przez Projektanta formularzy systemu Windows

        /// <summary>
        /// Wymagana metoda obsługi projektanta — nie należy modyfikować
        /// jej zawartości w edytorze kodu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.columnHeaderCRLName = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStripDocuments = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.nowyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddReference = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemDeleteReference = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemDocumentOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorOpen = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemDocumentsOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.imageListDocument = new System.Windows.Forms.ImageList(this.components);
            this.labelDocuments = new System.Windows.Forms.Label();
            this.columnHeaderCRLURL = new System.Windows.Forms.ColumnHeader();
            this.tabPageAbout = new System.Windows.Forms.TabPage();
            this.labelFrameworkVersion = new System.Windows.Forms.Label();
            this.labelFramework = new System.Windows.Forms.Label();
            this.labelApplicationSection = new System.Windows.Forms.Label();
            this.labelFirmNameSecondLine = new System.Windows.Forms.Label();
            this.labelLicence = new System.Windows.Forms.Label();
            this.labelApplicationVersion = new System.Windows.Forms.Label();
            this.labelBRILADOR = new System.Windows.Forms.Label();
            this.labelApplication = new System.Windows.Forms.Label();
            this.linkLabelUrl = new System.Windows.Forms.LinkLabel();
            this.labelFirmNameThirdLine = new System.Windows.Forms.Label();
            this.labelFirmNameFirstLine = new System.Windows.Forms.Label();
            this.richTextBoxLicence = new System.Windows.Forms.RichTextBox();
            this.pictureBoxSymeraQuavelio = new System.Windows.Forms.PictureBox();
            this.pictureBoxBRILADOR = new System.Windows.Forms.PictureBox();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.buttonCRLDelete = new System.Windows.Forms.Button();
            this.buttonCRLEdit = new System.Windows.Forms.Button();
            this.buttonCRLAdd = new System.Windows.Forms.Button();
            this.listViewCRL = new System.Windows.Forms.ListView();
            this.contextMenuStripCRL = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemCRLAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemCRLEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemCRLDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorCRLSelectAll = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemCRLSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.imageListSmallIcons = new System.Windows.Forms.ImageList(this.components);
            this.labelCRL = new System.Windows.Forms.Label();
            this.buttonSignerCertificate = new System.Windows.Forms.Button();
            this.buttonReferenceOpen = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.contextMenuStripSigns = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemSigner = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemTSA = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemSignDetails = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorCrlRefresh = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemCrlRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.tabPageSigns = new System.Windows.Forms.TabPage();
            this.buttonAddReference = new System.Windows.Forms.Button();
            this.buttonDocumentNew = new System.Windows.Forms.Button();
            this.buttonReferenceDelete = new System.Windows.Forms.Button();
            this.labelTimeStamp = new System.Windows.Forms.Label();
            this.comboBoxTSA = new System.Windows.Forms.ComboBox();
            this.buttonSignerAdd = new System.Windows.Forms.Button();
            this.comboBoxSigners = new System.Windows.Forms.ComboBox();
            this.labelSigner = new System.Windows.Forms.Label();
            this.treeViewDocument = new System.Windows.Forms.TreeView();
            this.treeViewSigns = new System.Windows.Forms.TreeView();
            this.imageListStatus = new System.Windows.Forms.ImageList(this.components);
            this.buttonDocumentOpen = new System.Windows.Forms.Button();
            this.labelSignsVerification = new System.Windows.Forms.Label();
            this.buttonTSACertificate = new System.Windows.Forms.Button();
            this.buttonSignDetails = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageSettings = new System.Windows.Forms.TabPage();
            this.checkBoxTSLRefreshCRL = new System.Windows.Forms.CheckBox();
            this.labelUpdates = new System.Windows.Forms.Label();
            this.labelTLClear = new System.Windows.Forms.Label();
            this.buttonTSLClear = new System.Windows.Forms.Button();
            this.labelLanSettings = new System.Windows.Forms.Label();
            this.buttonLanSettings = new System.Windows.Forms.Button();
            this.buttonSignersClear = new System.Windows.Forms.Button();
            this.labelSignersClear = new System.Windows.Forms.Label();
            this.labelNtpSerwer = new System.Windows.Forms.Label();
            this.comboBoxNtpSerwer = new System.Windows.Forms.ComboBox();
            this.buttonTSADelete = new System.Windows.Forms.Button();
            this.buttonTSAEdit = new System.Windows.Forms.Button();
            this.buttonTSAAdd = new System.Windows.Forms.Button();
            this.listViewTSA = new System.Windows.Forms.ListView();
            this.columnHeaderTSAName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderTSAPolicy = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderTSAAddress = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderTSAMessageImprintAlgorithm = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderTSASignRequest = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderUseProxy = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStripTSA = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemTSAAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemTSAEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemTSADelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorTSASelectAll = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemTSASelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.labelTSA = new System.Windows.Forms.Label();
            this.buttonCheckUpdates = new System.Windows.Forms.Button();
            this.labelCheckUpdates = new System.Windows.Forms.Label();
            this.checkBoxCloseAfterCrl = new System.Windows.Forms.CheckBox();
            this.checkBoxCrlRefreshAtStart = new System.Windows.Forms.CheckBox();
            this.buttonCrlRefresh = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.buttonCountersign = new System.Windows.Forms.Button();
            this.buttonSign = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.contextMenuStripDocuments.SuspendLayout();
            this.tabPageAbout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSymeraQuavelio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBRILADOR)).BeginInit();
            this.contextMenuStripCRL.SuspendLayout();
            this.contextMenuStripSigns.SuspendLayout();
            this.tabPageSigns.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPageSettings.SuspendLayout();
            this.contextMenuStripTSA.SuspendLayout();
            this.SuspendLayout();
            // 
            // columnHeaderCRLName
            // 
            this.columnHeaderCRLName.Text = "Nazwa";
            this.columnHeaderCRLName.Width = 200;
            // 
            // contextMenuStripDocuments
            // 
            this.contextMenuStripDocuments.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.nowyToolStripMenuItem,
            this.toolStripMenuItemAddReference,
            this.toolStripMenuItemDeleteReference,
            this.toolStripMenuItem1,
            this.toolStripMenuItemDocumentOpen,
            this.toolStripSeparatorOpen,
            this.toolStripMenuItemDocumentsOpen});
            this.contextMenuStripDocuments.Name = "contextMenuListViewDocuments";
            this.contextMenuStripDocuments.Size = new System.Drawing.Size(165, 126);
            this.contextMenuStripDocuments.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuListViewDocuments_Opening);
            // 
            // nowyToolStripMenuItem
            // 
            this.nowyToolStripMenuItem.Name = "nowyToolStripMenuItem";
            this.nowyToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.nowyToolStripMenuItem.Text = "Nowy...";
            this.nowyToolStripMenuItem.Click += new System.EventHandler(this.nowyToolStripMenuItem_Click);
            // 
            // toolStripMenuItemAddReference
            // 
            this.toolStripMenuItemAddReference.Name = "toolStripMenuItemAddReference";
            this.toolStripMenuItemAddReference.Size = new System.Drawing.Size(164, 22);
            this.toolStripMenuItemAddReference.Text = "Dodaj...";
            this.toolStripMenuItemAddReference.Click += new System.EventHandler(this.toolStripMenuItemAddReference_Click);
            // 
            // toolStripMenuItemDeleteReference
            // 
            this.toolStripMenuItemDeleteReference.Name = "toolStripMenuItemDeleteReference";
            this.toolStripMenuItemDeleteReference.Size = new System.Drawing.Size(164, 22);
            this.toolStripMenuItemDeleteReference.Text = "Usuń";
            this.toolStripMenuItemDeleteReference.Click += new System.EventHandler(this.toolStripMenuItemDeleteReference_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(161, 6);
            // 
            // toolStripMenuItemDocumentOpen
            // 
            this.toolStripMenuItemDocumentOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripMenuItemDocumentOpen.Name = "toolStripMenuItemDocumentOpen";
            this.toolStripMenuItemDocumentOpen.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O;
            this.toolStripMenuItemDocumentOpen.Size = new System.Drawing.Size(164, 22);
            this.toolStripMenuItemDocumentOpen.Text = "Otwórz...";
            this.toolStripMenuItemDocumentOpen.Click += new System.EventHandler(this.toolStripMenuItemDocumentOpen_Click);
            // 
            // toolStripSeparatorOpen
            // 
            this.toolStripSeparatorOpen.Name = "toolStripSeparatorOpen";
            this.toolStripSeparatorOpen.Size = new System.Drawing.Size(161, 6);
            // 
            // toolStripMenuItemDocumentsOpen
            // 
            this.toolStripMenuItemDocumentsOpen.Name = "toolStripMenuItemDocumentsOpen";
            this.toolStripMenuItemDocumentsOpen.Size = new System.Drawing.Size(164, 22);
            this.toolStripMenuItemDocumentsOpen.Text = "Wyświetl";
            this.toolStripMenuItemDocumentsOpen.Click += new System.EventHandler(this.toolStripMenuItemDocumentsOpen_Click);
            // 
            // imageListDocument
            // 
            this.imageListDocument.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageListDocument.ImageSize = new System.Drawing.Size(32, 32);
            this.imageListDocument.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // labelDocuments
            // 
            this.labelDocuments.AutoSize = true;
            this.labelDocuments.Location = new System.Drawing.Point(12, 10);
            this.labelDocuments.Name = "labelDocuments";
            this.labelDocuments.Size = new System.Drawing.Size(56, 13);
            this.labelDocuments.TabIndex = 0;
            this.labelDocuments.Text = "Dokument";
            // 
            // columnHeaderCRLURL
            // 
            this.columnHeaderCRLURL.Text = "Adres";
            this.columnHeaderCRLURL.Width = 200;
            // 
            // tabPageAbout
            // 
            this.tabPageAbout.Controls.Add(this.labelFrameworkVersion);
            this.tabPageAbout.Controls.Add(this.labelFramework);
            this.tabPageAbout.Controls.Add(this.labelApplicationSection);
            this.tabPageAbout.Controls.Add(this.labelFirmNameSecondLine);
            this.tabPageAbout.Controls.Add(this.labelLicence);
            this.tabPageAbout.Controls.Add(this.labelApplicationVersion);
            this.tabPageAbout.Controls.Add(this.labelBRILADOR);
            this.tabPageAbout.Controls.Add(this.labelApplication);
            this.tabPageAbout.Controls.Add(this.linkLabelUrl);
            this.tabPageAbout.Controls.Add(this.labelFirmNameThirdLine);
            this.tabPageAbout.Controls.Add(this.labelFirmNameFirstLine);
            this.tabPageAbout.Controls.Add(this.richTextBoxLicence);
            this.tabPageAbout.Controls.Add(this.pictureBoxSymeraQuavelio);
            this.tabPageAbout.Controls.Add(this.pictureBoxBRILADOR);
            this.tabPageAbout.Location = new System.Drawing.Point(4, 22);
            this.tabPageAbout.Name = "tabPageAbout";
            this.tabPageAbout.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageAbout.Size = new System.Drawing.Size(452, 555);
            this.tabPageAbout.TabIndex = 2;
            this.tabPageAbout.Text = "Informacje...";
            this.tabPageAbout.UseVisualStyleBackColor = true;
            this.tabPageAbout.Enter += new System.EventHandler(this.tabPageAbout_Enter);
            // 
            // labelFrameworkVersion
            // 
            this.labelFrameworkVersion.AutoSize = true;
            this.labelFrameworkVersion.Location = new System.Drawing.Point(149, 81);
            this.labelFrameworkVersion.Name = "labelFrameworkVersion";
            this.labelFrameworkVersion.Size = new System.Drawing.Size(76, 13);
            this.labelFrameworkVersion.TabIndex = 4;
            this.labelFrameworkVersion.Text = "Wersja 0.0.0.0";
            // 
            // labelFramework
            // 
            this.labelFramework.AutoSize = true;
            this.labelFramework.Location = new System.Drawing.Point(149, 67);
            this.labelFramework.Name = "labelFramework";
            this.labelFramework.Size = new System.Drawing.Size(133, 13);
            this.labelFramework.TabIndex = 3;
            this.labelFramework.Text = "Microsoft .NET Framework";
            // 
            // labelApplicationSection
            // 
            this.labelApplicationSection.AutoSize = true;
            this.labelApplicationSection.Location = new System.Drawing.Point(12, 10);
            this.labelApplicationSection.Name = "labelApplicationSection";
            this.labelApplicationSection.Size = new System.Drawing.Size(50, 13);
            this.labelApplicationSection.TabIndex = 0;
            this.labelApplicationSection.Text = "Aplikacja";
            // 
            // labelFirmNameSecondLine
            // 
            this.labelFirmNameSecondLine.AutoSize = true;
            this.labelFirmNameSecondLine.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelFirmNameSecondLine.Location = new System.Drawing.Point(149, 143);
            this.labelFirmNameSecondLine.Name = "labelFirmNameSecondLine";
            this.labelFirmNameSecondLine.Size = new System.Drawing.Size(141, 13);
            this.labelFirmNameSecondLine.TabIndex = 7;
            this.labelFirmNameSecondLine.Text = "Oddział Przykładowy";
            // 
            // labelLicence
            // 
            this.labelLicence.AutoSize = true;
            this.labelLicence.Location = new System.Drawing.Point(12, 204);
            this.labelLicence.Name = "labelLicence";
            this.labelLicence.Size = new System.Drawing.Size(104, 13);
            this.labelLicence.TabIndex = 10;
            this.labelLicence.Text = "Zasady użytkowania";
            // 
            // labelApplicationVersion
            // 
            this.labelApplicationVersion.AutoSize = true;
            this.labelApplicationVersion.Location = new System.Drawing.Point(149, 50);
            this.labelApplicationVersion.Name = "labelApplicationVersion";
            this.labelApplicationVersion.Size = new System.Drawing.Size(76, 13);
            this.labelApplicationVersion.TabIndex = 2;
            this.labelApplicationVersion.Text = "Wersja 0.0.0.0";
            // 
            // labelBRILADOR
            // 
            this.labelBRILADOR.AutoSize = true;
            this.labelBRILADOR.Location = new System.Drawing.Point(12, 104);
            this.labelBRILADOR.Name = "labelBRILADOR";
            this.labelBRILADOR.Size = new System.Drawing.Size(57, 13);
            this.labelBRILADOR.TabIndex = 5;
            this.labelBRILADOR.Text = "Właściciel";
            // 
            // labelApplication
            // 
            this.labelApplication.AutoSize = true;
            this.labelApplication.Location = new System.Drawing.Point(149, 36);
            this.labelApplication.Name = "labelApplication";
            this.labelApplication.Size = new System.Drawing.Size(101, 13);
            this.labelApplication.TabIndex = 1;
            this.labelApplication.Text = "SYMERA.Quavelio";
            // 
            // linkLabelUrl
            // 
            this.linkLabelUrl.AutoSize = true;
            this.linkLabelUrl.Location = new System.Drawing.Point(149, 174);
            this.linkLabelUrl.Name = "linkLabelUrl";
            this.linkLabelUrl.Size = new System.Drawing.Size(139, 13);
            this.linkLabelUrl.TabIndex = 9;
            this.linkLabelUrl.TabStop = true;
            this.linkLabelUrl.Text = "http://www.vendor.example";
            this.linkLabelUrl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelUrl_LinkClicked);
            // 
            // labelFirmNameThirdLine
            // 
            this.labelFirmNameThirdLine.AutoSize = true;
            this.labelFirmNameThirdLine.Location = new System.Drawing.Point(149, 160);
            this.labelFirmNameThirdLine.Name = "labelFirmNameThirdLine";
            this.labelFirmNameThirdLine.Size = new System.Drawing.Size(164, 13);
            this.labelFirmNameThirdLine.TabIndex = 8;
            this.labelFirmNameThirdLine.Text = "00-000 Miasto, ul. Przykładowa 1";
            // 
            // labelFirmNameFirstLine
            // 
            this.labelFirmNameFirstLine.AutoSize = true;
            this.labelFirmNameFirstLine.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelFirmNameFirstLine.Location = new System.Drawing.Point(149, 129);
            this.labelFirmNameFirstLine.Name = "labelFirmNameFirstLine";
            this.labelFirmNameFirstLine.Size = new System.Drawing.Size(223, 13);
            this.labelFirmNameFirstLine.TabIndex = 6;
            this.labelFirmNameFirstLine.Text = "Firma Przykładowa";
            // 
            // richTextBoxLicence
            // 
            this.richTextBoxLicence.BackColor = System.Drawing.SystemColors.Window;
            this.richTextBoxLicence.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBoxLicence.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.richTextBoxLicence.Location = new System.Drawing.Point(15, 225);
            this.richTextBoxLicence.Name = "richTextBoxLicence";
            this.richTextBoxLicence.ReadOnly = true;
            this.richTextBoxLicence.Size = new System.Drawing.Size(421, 313);
            this.richTextBoxLicence.TabIndex = 11;
            this.richTextBoxLicence.Text = "";
            // 
            // pictureBoxSymeraQuavelio
            // 
            this.pictureBoxSymeraQuavelio.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxSymeraQuavelio.Image")));
            this.pictureBoxSymeraQuavelio.Location = new System.Drawing.Point(32, 40);
            this.pictureBoxSymeraQuavelio.Name = "pictureBoxSymeraQuavelio";
            this.pictureBoxSymeraQuavelio.Size = new System.Drawing.Size(100, 50);
            this.pictureBoxSymeraQuavelio.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBoxSymeraQuavelio.TabIndex = 12;
            this.pictureBoxSymeraQuavelio.TabStop = false;
            // 
            // pictureBoxBRILADOR
            // 
            this.pictureBoxBRILADOR.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxBRILADOR.Image")));
            this.pictureBoxBRILADOR.Location = new System.Drawing.Point(32, 134);
            this.pictureBoxBRILADOR.Name = "pictureBoxBRILADOR";
            this.pictureBoxBRILADOR.Size = new System.Drawing.Size(100, 50);
            this.pictureBoxBRILADOR.TabIndex = 18;
            this.pictureBoxBRILADOR.TabStop = false;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "Status Valid.ico");
            this.imageList.Images.SetKeyName(1, "Status Incomplete.ico");
            this.imageList.Images.SetKeyName(2, "Status Not valid.ico");
            // 
            // buttonCRLDelete
            // 
            this.buttonCRLDelete.Enabled = false;
            this.buttonCRLDelete.Location = new System.Drawing.Point(177, 149);
            this.buttonCRLDelete.Name = "buttonCRLDelete";
            this.buttonCRLDelete.Size = new System.Drawing.Size(75, 23);
            this.buttonCRLDelete.TabIndex = 4;
            this.buttonCRLDelete.Text = "Usuń";
            this.toolTip.SetToolTip(this.buttonCRLDelete, "Usuń punkt dystrybucji crl");
            this.buttonCRLDelete.UseVisualStyleBackColor = true;
            this.buttonCRLDelete.Click += new System.EventHandler(this.buttonCRLDelete_Click);
            // 
            // buttonCRLEdit
            // 
            this.buttonCRLEdit.Enabled = false;
            this.buttonCRLEdit.Location = new System.Drawing.Point(96, 149);
            this.buttonCRLEdit.Name = "buttonCRLEdit";
            this.buttonCRLEdit.Size = new System.Drawing.Size(75, 23);
            this.buttonCRLEdit.TabIndex = 3;
            this.buttonCRLEdit.Text = "Edytuj";
            this.toolTip.SetToolTip(this.buttonCRLEdit, "Edytuj punkt dystrybucji crl");
            this.buttonCRLEdit.UseVisualStyleBackColor = true;
            this.buttonCRLEdit.Click += new System.EventHandler(this.buttonCRLEdit_Click);
            // 
            // buttonCRLAdd
            // 
            this.buttonCRLAdd.Location = new System.Drawing.Point(15, 149);
            this.buttonCRLAdd.Name = "buttonCRLAdd";
            this.buttonCRLAdd.Size = new System.Drawing.Size(75, 23);
            this.buttonCRLAdd.TabIndex = 2;
            this.buttonCRLAdd.Text = "Dodaj...";
            this.toolTip.SetToolTip(this.buttonCRLAdd, "Dodaj nowy punkt dystrybucji crl");
            this.buttonCRLAdd.UseVisualStyleBackColor = true;
            this.buttonCRLAdd.Click += new System.EventHandler(this.buttonCRLAdd_Click);
            // 
            // listViewCRL
            // 
            this.listViewCRL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listViewCRL.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderCRLName,
            this.columnHeaderCRLURL});
            this.listViewCRL.ContextMenuStrip = this.contextMenuStripCRL;
            this.listViewCRL.Enabled = false;
            this.listViewCRL.FullRowSelect = true;
            this.listViewCRL.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewCRL.HideSelection = false;
            this.listViewCRL.Location = new System.Drawing.Point(15, 27);
            this.listViewCRL.Name = "listViewCRL";
            this.listViewCRL.Size = new System.Drawing.Size(422, 116);
            this.listViewCRL.SmallImageList = this.imageListSmallIcons;
            this.listViewCRL.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listViewCRL.TabIndex = 1;
            this.listViewCRL.UseCompatibleStateImageBehavior = false;
            this.listViewCRL.View = System.Windows.Forms.View.Details;
            this.listViewCRL.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewCRL_ItemSelectionChanged);
            this.listViewCRL.DoubleClick += new System.EventHandler(this.listViewCRL_DoubleClick);
            // 
            // contextMenuStripCRL
            // 
            this.contextMenuStripCRL.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemCRLAdd,
            this.toolStripMenuItemCRLEdit,
            this.toolStripMenuItemCRLDelete,
            this.toolStripSeparatorCRLSelectAll,
            this.toolStripMenuItemCRLSelectAll});
            this.contextMenuStripCRL.Name = "contextMenuListViewDocuments";
            this.contextMenuStripCRL.Size = new System.Drawing.Size(211, 98);
            this.contextMenuStripCRL.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripCRL_Opening);
            // 
            // toolStripMenuItemCRLAdd
            // 
            this.toolStripMenuItemCRLAdd.Name = "toolStripMenuItemCRLAdd";
            this.toolStripMenuItemCRLAdd.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.toolStripMenuItemCRLAdd.Size = new System.Drawing.Size(210, 22);
            this.toolStripMenuItemCRLAdd.Text = "Dodaj...";
            this.toolStripMenuItemCRLAdd.Click += new System.EventHandler(this.toolStripMenuItemCRLAdd_Click);
            // 
            // toolStripMenuItemCRLEdit
            // 
            this.toolStripMenuItemCRLEdit.Name = "toolStripMenuItemCRLEdit";
            this.toolStripMenuItemCRLEdit.Size = new System.Drawing.Size(210, 22);
            this.toolStripMenuItemCRLEdit.Text = "Edytuj";
            this.toolStripMenuItemCRLEdit.Click += new System.EventHandler(this.toolStripMenuItemCRLEdit_Click);
            // 
            // toolStripMenuItemCRLDelete
            // 
            this.toolStripMenuItemCRLDelete.Name = "toolStripMenuItemCRLDelete";
            this.toolStripMenuItemCRLDelete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.toolStripMenuItemCRLDelete.Size = new System.Drawing.Size(210, 22);
            this.toolStripMenuItemCRLDelete.Text = "Usuń";
            this.toolStripMenuItemCRLDelete.Click += new System.EventHandler(this.toolStripMenuItemCRLDelete_Click);
            // 
            // toolStripSeparatorCRLSelectAll
            // 
            this.toolStripSeparatorCRLSelectAll.Name = "toolStripSeparatorCRLSelectAll";
            this.toolStripSeparatorCRLSelectAll.Size = new System.Drawing.Size(207, 6);
            // 
            // toolStripMenuItemCRLSelectAll
            // 
            this.toolStripMenuItemCRLSelectAll.Name = "toolStripMenuItemCRLSelectAll";
            this.toolStripMenuItemCRLSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.toolStripMenuItemCRLSelectAll.Size = new System.Drawing.Size(210, 22);
            this.toolStripMenuItemCRLSelectAll.Text = "Zaznacz wszystkie";
            this.toolStripMenuItemCRLSelectAll.Click += new System.EventHandler(this.toolStripMenuItemCRLSelectAll_Click);
            // 
            // imageListSmallIcons
            // 
            this.imageListSmallIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListSmallIcons.ImageStream")));
            this.imageListSmallIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListSmallIcons.Images.SetKeyName(0, "Certificate icon valid.png");
            this.imageListSmallIcons.Images.SetKeyName(1, "CRL icon.png");
            this.imageListSmallIcons.Images.SetKeyName(2, "Watch.png");
            // 
            // labelCRL
            // 
            this.labelCRL.AutoSize = true;
            this.labelCRL.Location = new System.Drawing.Point(12, 10);
            this.labelCRL.Name = "labelCRL";
            this.labelCRL.Size = new System.Drawing.Size(116, 13);
            this.labelCRL.TabIndex = 0;
            this.labelCRL.Text = "Punkty dystrybucji CRL";
            // 
            // buttonSignerCertificate
            // 
            this.buttonSignerCertificate.Enabled = false;
            this.buttonSignerCertificate.Location = new System.Drawing.Point(200, 417);
            this.buttonSignerCertificate.Name = "buttonSignerCertificate";
            this.buttonSignerCertificate.Size = new System.Drawing.Size(75, 23);
            this.buttonSignerCertificate.TabIndex = 9;
            this.buttonSignerCertificate.Text = "Podpisujący";
            this.toolTip.SetToolTip(this.buttonSignerCertificate, "Certyfikat podpisującego");
            this.buttonSignerCertificate.UseVisualStyleBackColor = true;
            this.buttonSignerCertificate.Click += new System.EventHandler(this.buttonSignerCertificate_Click);
            // 
            // buttonReferenceOpen
            // 
            this.buttonReferenceOpen.Enabled = false;
            this.buttonReferenceOpen.Location = new System.Drawing.Point(362, 197);
            this.buttonReferenceOpen.Name = "buttonReferenceOpen";
            this.buttonReferenceOpen.Size = new System.Drawing.Size(75, 23);
            this.buttonReferenceOpen.TabIndex = 6;
            this.buttonReferenceOpen.Text = "Wyświetl";
            this.toolTip.SetToolTip(this.buttonReferenceOpen, "Wyświetl zawartość referencji w domyślnej aplikacji");
            this.buttonReferenceOpen.UseVisualStyleBackColor = true;
            this.buttonReferenceOpen.Click += new System.EventHandler(this.buttonReferenceOpen_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(306, 593);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 3;
            this.buttonClose.Text = "Zamknij";
            this.toolTip.SetToolTip(this.buttonClose, "Zamknij aplikację");
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Dokumenty programu SYMERA.Quavelio (*.sxml)|*.sxml";
            this.openFileDialog.Title = "Otwieranie dokumentu";
            // 
            // buttonHelp
            // 
            this.buttonHelp.Location = new System.Drawing.Point(387, 593);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(75, 23);
            this.buttonHelp.TabIndex = 4;
            this.buttonHelp.Text = "Pomoc";
            this.toolTip.SetToolTip(this.buttonHelp, "Wyświetl plik pomocy");
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // contextMenuStripSigns
            // 
            this.contextMenuStripSigns.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemSigner,
            this.toolStripMenuItemTSA,
            this.toolStripMenuItemSignDetails,
            this.toolStripSeparatorCrlRefresh,
            this.toolStripMenuItemCrlRefresh});
            this.contextMenuStripSigns.Name = "contextMenuListViewDocuments";
            this.contextMenuStripSigns.Size = new System.Drawing.Size(272, 98);
            this.contextMenuStripSigns.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripSigns_Opening);
            // 
            // toolStripMenuItemSigner
            // 
            this.toolStripMenuItemSigner.Name = "toolStripMenuItemSigner";
            this.toolStripMenuItemSigner.Size = new System.Drawing.Size(271, 22);
            this.toolStripMenuItemSigner.Text = "Certyfikat podpisującego";
            this.toolStripMenuItemSigner.Click += new System.EventHandler(this.toolStripMenuItemSigner_Click);
            // 
            // toolStripMenuItemTSA
            // 
            this.toolStripMenuItemTSA.Name = "toolStripMenuItemTSA";
            this.toolStripMenuItemTSA.Size = new System.Drawing.Size(271, 22);
            this.toolStripMenuItemTSA.Text = "Certyfikat urzędu znakowania czasem";
            this.toolStripMenuItemTSA.Click += new System.EventHandler(this.toolStripMenuItemTSA_Click);
            // 
            // toolStripMenuItemSignDetails
            // 
            this.toolStripMenuItemSignDetails.Name = "toolStripMenuItemSignDetails";
            this.toolStripMenuItemSignDetails.Size = new System.Drawing.Size(271, 22);
            this.toolStripMenuItemSignDetails.Text = "Szczegóły podpisu";
            this.toolStripMenuItemSignDetails.Click += new System.EventHandler(this.toolStripMenuItemSignDetails_Click);
            // 
            // toolStripSeparatorCrlRefresh
            // 
            this.toolStripSeparatorCrlRefresh.Name = "toolStripSeparatorCrlRefresh";
            this.toolStripSeparatorCrlRefresh.Size = new System.Drawing.Size(268, 6);
            // 
            // toolStripMenuItemCrlRefresh
            // 
            this.toolStripMenuItemCrlRefresh.Name = "toolStripMenuItemCrlRefresh";
            this.toolStripMenuItemCrlRefresh.Size = new System.Drawing.Size(271, 22);
            this.toolStripMenuItemCrlRefresh.Text = "Aktualizuj TSL i CRL";
            this.toolStripMenuItemCrlRefresh.Click += new System.EventHandler(this.toolStripMenuItemCrlRefresh_Click);
            // 
            // tabPageSigns
            // 
            this.tabPageSigns.Controls.Add(this.buttonAddReference);
            this.tabPageSigns.Controls.Add(this.buttonDocumentNew);
            this.tabPageSigns.Controls.Add(this.buttonReferenceDelete);
            this.tabPageSigns.Controls.Add(this.labelTimeStamp);
            this.tabPageSigns.Controls.Add(this.comboBoxTSA);
            this.tabPageSigns.Controls.Add(this.buttonSignerAdd);
            this.tabPageSigns.Controls.Add(this.comboBoxSigners);
            this.tabPageSigns.Controls.Add(this.labelSigner);
            this.tabPageSigns.Controls.Add(this.treeViewDocument);
            this.tabPageSigns.Controls.Add(this.treeViewSigns);
            this.tabPageSigns.Controls.Add(this.buttonDocumentOpen);
            this.tabPageSigns.Controls.Add(this.buttonReferenceOpen);
            this.tabPageSigns.Controls.Add(this.labelDocuments);
            this.tabPageSigns.Controls.Add(this.labelSignsVerification);
            this.tabPageSigns.Controls.Add(this.buttonTSACertificate);
            this.tabPageSigns.Controls.Add(this.buttonSignDetails);
            this.tabPageSigns.Controls.Add(this.buttonSignerCertificate);
            this.tabPageSigns.Location = new System.Drawing.Point(4, 22);
            this.tabPageSigns.Name = "tabPageSigns";
            this.tabPageSigns.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSigns.Size = new System.Drawing.Size(452, 555);
            this.tabPageSigns.TabIndex = 0;
            this.tabPageSigns.Text = "Podpisy";
            this.tabPageSigns.UseVisualStyleBackColor = true;
            this.tabPageSigns.Enter += new System.EventHandler(this.tabPageSigns_Enter);
            // 
            // buttonAddReference
            // 
            this.buttonAddReference.Enabled = false;
            this.buttonAddReference.Location = new System.Drawing.Point(96, 197);
            this.buttonAddReference.Name = "buttonAddReference";
            this.buttonAddReference.Size = new System.Drawing.Size(75, 23);
            this.buttonAddReference.TabIndex = 3;
            this.buttonAddReference.Text = "Dodaj...";
            this.toolTip.SetToolTip(this.buttonAddReference, "Dodaj referencję nowego dokumentu...");
            this.buttonAddReference.UseVisualStyleBackColor = true;
            this.buttonAddReference.Click += new System.EventHandler(this.buttonAddReference_Click);
            // 
            // buttonDocumentNew
            // 
            this.buttonDocumentNew.Location = new System.Drawing.Point(15, 197);
            this.buttonDocumentNew.Name = "buttonDocumentNew";
            this.buttonDocumentNew.Size = new System.Drawing.Size(75, 23);
            this.buttonDocumentNew.TabIndex = 2;
            this.buttonDocumentNew.Text = "Nowy...";
            this.toolTip.SetToolTip(this.buttonDocumentNew, "Nowy dokument...");
            this.buttonDocumentNew.UseVisualStyleBackColor = true;
            this.buttonDocumentNew.Click += new System.EventHandler(this.buttonDocumentNew_Click);
            // 
            // buttonReferenceDelete
            // 
            this.buttonReferenceDelete.Enabled = false;
            this.buttonReferenceDelete.Location = new System.Drawing.Point(177, 197);
            this.buttonReferenceDelete.Name = "buttonReferenceDelete";
            this.buttonReferenceDelete.Size = new System.Drawing.Size(75, 23);
            this.buttonReferenceDelete.TabIndex = 4;
            this.buttonReferenceDelete.Text = "Usuń";
            this.toolTip.SetToolTip(this.buttonReferenceDelete, "Usuń referencję nowego dokumentu");
            this.buttonReferenceDelete.UseVisualStyleBackColor = true;
            this.buttonReferenceDelete.Click += new System.EventHandler(this.buttonReferenceDelete_Click);
            // 
            // labelTimeStamp
            // 
            this.labelTimeStamp.AutoSize = true;
            this.labelTimeStamp.Location = new System.Drawing.Point(12, 499);
            this.labelTimeStamp.Name = "labelTimeStamp";
            this.labelTimeStamp.Size = new System.Drawing.Size(82, 13);
            this.labelTimeStamp.TabIndex = 15;
            this.labelTimeStamp.Text = "Znacznik czasu";
            // 
            // comboBoxTSA
            // 
            this.comboBoxTSA.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxTSA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTSA.DropDownWidth = 392;
            this.comboBoxTSA.Enabled = false;
            this.comboBoxTSA.FormattingEnabled = true;
            this.comboBoxTSA.ItemHeight = 15;
            this.comboBoxTSA.Location = new System.Drawing.Point(15, 516);
            this.comboBoxTSA.Name = "comboBoxTSA";
            this.comboBoxTSA.Size = new System.Drawing.Size(392, 21);
            this.comboBoxTSA.TabIndex = 16;
            this.comboBoxTSA.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxTSA_DrawItem);
            this.comboBoxTSA.DropDownClosed += new System.EventHandler(this.comboBoxTSA_DropDownClosed);
            this.comboBoxTSA.MouseLeave += new System.EventHandler(this.comboBoxTSA_MouseLeave);
            // 
            // buttonSignerAdd
            // 
            this.buttonSignerAdd.Location = new System.Drawing.Point(413, 466);
            this.buttonSignerAdd.Name = "buttonSignerAdd";
            this.buttonSignerAdd.Size = new System.Drawing.Size(24, 23);
            this.buttonSignerAdd.TabIndex = 14;
            this.buttonSignerAdd.Text = "...";
            this.toolTip.SetToolTip(this.buttonSignerAdd,  "Certyfikaty użytkownika");
            this.buttonSignerAdd.UseVisualStyleBackColor = true;
            this.buttonSignerAdd.Click += new System.EventHandler(this.buttonSignerAdd_Click);
            // 
            // comboBoxSigners
            // 
            this.comboBoxSigners.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxSigners.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSigners.DropDownWidth = 392;
            this.comboBoxSigners.Enabled = false;
            this.comboBoxSigners.FormattingEnabled = true;
            this.comboBoxSigners.ItemHeight = 15;
            this.comboBoxSigners.Location = new System.Drawing.Point(15, 467);
            this.comboBoxSigners.Name = "comboBoxSigners";
            this.comboBoxSigners.Size = new System.Drawing.Size(392, 21);
            this.comboBoxSigners.TabIndex = 13;
            this.comboBoxSigners.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxSigners_DrawItem);
            this.comboBoxSigners.DropDownClosed += new System.EventHandler(this.comboBoxSigners_DropDownClosed);
            this.comboBoxSigners.MouseLeave += new System.EventHandler(this.comboBoxSigners_MouseLeave);
            // 
            // labelSigner
            // 
            this.labelSigner.AutoSize = true;
            this.labelSigner.Location = new System.Drawing.Point(12, 450);
            this.labelSigner.Name = "labelSigner";
            this.labelSigner.Size = new System.Drawing.Size(64, 13);
            this.labelSigner.TabIndex = 12;
            this.labelSigner.Text = "Podpisujący";
            // 
            // treeViewDocument
            // 
            this.treeViewDocument.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeViewDocument.ContextMenuStrip = this.contextMenuStripDocuments;
            this.treeViewDocument.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.treeViewDocument.FullRowSelect = true;
            this.treeViewDocument.HideSelection = false;
            this.treeViewDocument.ImageIndex = 0;
            this.treeViewDocument.ImageList = this.imageListDocument;
            this.treeViewDocument.ImeMode = System.Windows.Forms.ImeMode.AlphaFull;
            this.treeViewDocument.ItemHeight = 34;
            this.treeViewDocument.Location = new System.Drawing.Point(15, 27);
            this.treeViewDocument.Name = "treeViewDocument";
            this.treeViewDocument.SelectedImageIndex = 0;
            this.treeViewDocument.ShowLines = false;
            this.treeViewDocument.ShowPlusMinus = false;
            this.treeViewDocument.ShowRootLines = false;
            this.treeViewDocument.Size = new System.Drawing.Size(422, 164);
            this.treeViewDocument.TabIndex = 1;
            this.treeViewDocument.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeViewDocument_AfterCollapse);
            this.treeViewDocument.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewDocument_AfterSelect);
            this.treeViewDocument.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.treeViewDocument_MouseDoubleClick);
            this.treeViewDocument.MouseCaptureChanged += new System.EventHandler(this.treeViewDocument_MouseCaptureChanged);
            // 
            // treeViewSigns
            // 
            this.treeViewSigns.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeViewSigns.CheckBoxes = false;
            this.treeViewSigns.ContextMenuStrip = this.contextMenuStripSigns;
            this.treeViewSigns.Cursor = System.Windows.Forms.Cursors.Default;
            this.treeViewSigns.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
            this.treeViewSigns.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.treeViewSigns.FullRowSelect = true;
            this.treeViewSigns.HideSelection = false;
            this.treeViewSigns.ImageIndex = 0;
            this.treeViewSigns.ImageList = this.imageListStatus;
            this.treeViewSigns.ImeMode = System.Windows.Forms.ImeMode.AlphaFull;
            this.treeViewSigns.ItemHeight = 34;
            this.treeViewSigns.Location = new System.Drawing.Point(15, 247);
            this.treeViewSigns.Name = "treeViewSigns";
            this.treeViewSigns.SelectedImageIndex = 0;
            this.treeViewSigns.ShowLines = false;
            this.treeViewSigns.ShowNodeToolTips = true;
            this.treeViewSigns.ShowPlusMinus = false;
            this.treeViewSigns.ShowRootLines = false;
            this.treeViewSigns.Size = new System.Drawing.Size(422, 164);
            this.treeViewSigns.TabIndex = 8;
            this.treeViewSigns.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewSigns_AfterCheck);
            this.treeViewSigns.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeViewSigns_AfterCollapse);
            this.treeViewSigns.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.treeViewSigns_DrawNode);
            this.treeViewSigns.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewSigns_AfterSelect);
            this.treeViewSigns.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.treeViewSigns_MouseDoubleClick);
            this.treeViewSigns.MouseCaptureChanged += new System.EventHandler(this.treeViewSigns_MouseCaptureChanged);
            // 
            // imageListStatus
            // 
            this.imageListStatus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListStatus.ImageStream")));
            this.imageListStatus.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListStatus.Images.SetKeyName(0, "Status Valid.ico");
            this.imageListStatus.Images.SetKeyName(1, "Status Valid Valid.ico");
            this.imageListStatus.Images.SetKeyName(2, "Status Valid Incomplete.ico");
            this.imageListStatus.Images.SetKeyName(3, "Status Valid Not valid.ico");
            this.imageListStatus.Images.SetKeyName(4, "Status Incomplete.ico");
            this.imageListStatus.Images.SetKeyName(5, "Status Incomplete Valid.ico");
            this.imageListStatus.Images.SetKeyName(6, "Status Incomplete Incomplete.ico");
            this.imageListStatus.Images.SetKeyName(7, "Status Incomplete Not valid.ico");
            this.imageListStatus.Images.SetKeyName(8, "Status Not valid.ico");
            this.imageListStatus.Images.SetKeyName(9, "Status Not valid Valid.ico");
            this.imageListStatus.Images.SetKeyName(10, "Status Not valid Not valid.ico");
            this.imageListStatus.Images.SetKeyName(11, "Status Not valid Incomplete.ico");
            // 
            // buttonDocumentOpen
            // 
            this.buttonDocumentOpen.Location = new System.Drawing.Point(258, 197);
            this.buttonDocumentOpen.Name = "buttonDocumentOpen";
            this.buttonDocumentOpen.Size = new System.Drawing.Size(75, 23);
            this.buttonDocumentOpen.TabIndex = 5;
            this.buttonDocumentOpen.Text = "Otwórz...";
            this.toolTip.SetToolTip(this.buttonDocumentOpen,  "Otwórz dokument...");
            this.buttonDocumentOpen.UseVisualStyleBackColor = true;
            this.buttonDocumentOpen.Click += new System.EventHandler(this.buttonDocumentOpen_Click);
            // 
            // labelSignsVerification
            // 
            this.labelSignsVerification.AutoSize = true;
            this.labelSignsVerification.Location = new System.Drawing.Point(12, 230);
            this.labelSignsVerification.Name = "labelSignsVerification";
            this.labelSignsVerification.Size = new System.Drawing.Size(44, 13);
            this.labelSignsVerification.TabIndex = 7;
            this.labelSignsVerification.Text = "Podpisy";
            this.toolTip.SetToolTip(this.labelSignsVerification, "Moment weryfikacji dokumentu");
            // 
            // buttonTSACertificate
            // 
            this.buttonTSACertificate.Enabled = false;
            this.buttonTSACertificate.Location = new System.Drawing.Point(281, 417);
            this.buttonTSACertificate.Name = "buttonTSACertificate";
            this.buttonTSACertificate.Size = new System.Drawing.Size(75, 23);
            this.buttonTSACertificate.TabIndex = 10;
            this.buttonTSACertificate.Text = "Znakujący c...";
            this.toolTip.SetToolTip(this.buttonTSACertificate, "Certyfikat urzędu znakowania czasem");
            this.buttonTSACertificate.UseVisualStyleBackColor = true;
            this.buttonTSACertificate.Click += new System.EventHandler(this.buttonTSACertificate_Click);
            // 
            // buttonSignDetails
            // 
            this.buttonSignDetails.Enabled = false;
            this.buttonSignDetails.Location = new System.Drawing.Point(362, 417);
            this.buttonSignDetails.Name = "buttonSignDetails";
            this.buttonSignDetails.Size = new System.Drawing.Size(75, 23);
            this.buttonSignDetails.TabIndex = 11;
            this.buttonSignDetails.Text = "Szczegóły";
            this.toolTip.SetToolTip(this.buttonSignDetails, "Szczegóły podpisu");
            this.buttonSignDetails.UseVisualStyleBackColor = true;
            this.buttonSignDetails.Click += new System.EventHandler(this.buttonSignDetails_Click);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageSigns);
            this.tabControl.Controls.Add(this.tabPageSettings);
            this.tabControl.Controls.Add(this.tabPageAbout);
            this.tabControl.Location = new System.Drawing.Point(6, 6);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(460, 581);
            this.tabControl.TabIndex = 0;
            // 
            // tabPageSettings
            // 
            this.tabPageSettings.Controls.Add(this.checkBoxTSLRefreshCRL);
            this.tabPageSettings.Controls.Add(this.labelUpdates);
            this.tabPageSettings.Controls.Add(this.labelTLClear);
            this.tabPageSettings.Controls.Add(this.buttonTSLClear);
            this.tabPageSettings.Controls.Add(this.labelLanSettings);
            this.tabPageSettings.Controls.Add(this.buttonLanSettings);
            this.tabPageSettings.Controls.Add(this.buttonSignersClear);
            this.tabPageSettings.Controls.Add(this.labelSignersClear);
            this.tabPageSettings.Controls.Add(this.labelNtpSerwer);
            this.tabPageSettings.Controls.Add(this.comboBoxNtpSerwer);
            this.tabPageSettings.Controls.Add(this.buttonTSADelete);
            this.tabPageSettings.Controls.Add(this.buttonTSAEdit);
            this.tabPageSettings.Controls.Add(this.buttonTSAAdd);
            this.tabPageSettings.Controls.Add(this.listViewTSA);
            this.tabPageSettings.Controls.Add(this.labelTSA);
            this.tabPageSettings.Controls.Add(this.buttonCheckUpdates);
            this.tabPageSettings.Controls.Add(this.labelCheckUpdates);
            this.tabPageSettings.Controls.Add(this.checkBoxCloseAfterCrl);
            this.tabPageSettings.Controls.Add(this.checkBoxCrlRefreshAtStart);
            this.tabPageSettings.Controls.Add(this.buttonCrlRefresh);
            this.tabPageSettings.Controls.Add(this.buttonCRLDelete);
            this.tabPageSettings.Controls.Add(this.buttonCRLEdit);
            this.tabPageSettings.Controls.Add(this.buttonCRLAdd);
            this.tabPageSettings.Controls.Add(this.listViewCRL);
            this.tabPageSettings.Controls.Add(this.labelCRL);
            this.tabPageSettings.Location = new System.Drawing.Point(4, 22);
            this.tabPageSettings.Name = "tabPageSettings";
            this.tabPageSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSettings.Size = new System.Drawing.Size(452, 555);
            this.tabPageSettings.TabIndex = 1;
            this.tabPageSettings.Text = "Ustawienia";
            this.tabPageSettings.UseVisualStyleBackColor = true;
            this.tabPageSettings.Enter += new System.EventHandler(this.tabPageSettings_Enter);
            // 
            // checkBoxTSLRefreshCRL
            // 
            this.checkBoxTSLRefreshCRL.AutoSize = true;
            this.checkBoxTSLRefreshCRL.Location = new System.Drawing.Point(35, 228);
            this.checkBoxTSLRefreshCRL.Name = "checkBoxTSLRefreshCRL";
            this.checkBoxTSLRefreshCRL.Size = new System.Drawing.Size(263, 17);
            this.checkBoxTSLRefreshCRL.TabIndex = 6;
            this.checkBoxTSLRefreshCRL.Text = "Aktualizuj punkty dystrybucji CRL w oparciu o TSL";
            this.checkBoxTSLRefreshCRL.UseVisualStyleBackColor = true;
            // 
            // labelUpdates
            // 
            this.labelUpdates.AutoSize = true;
            this.labelUpdates.Location = new System.Drawing.Point(12, 182);
            this.labelUpdates.Name = "labelUpdates";
            this.labelUpdates.Size = new System.Drawing.Size(116, 13);
            this.labelUpdates.TabIndex = 5;
            this.labelUpdates.Text = "Aktualizacja TSL i CRL";
            // 
            // labelTLClear
            // 
            this.labelTLClear.AutoSize = true;
            this.labelTLClear.Location = new System.Drawing.Point(93, 499);
            this.labelTLClear.Name = "labelTLClear";
            this.labelTLClear.Size = new System.Drawing.Size(27, 13);
            this.labelTLClear.TabIndex = 19;
            this.labelTLClear.Text = "TSL";
            // 
            // buttonTSLClear
            // 
            this.buttonTSLClear.Location = new System.Drawing.Point(96, 515);
            this.buttonTSLClear.Name = "buttonTSLClear";
            this.buttonTSLClear.Size = new System.Drawing.Size(75, 23);
            this.buttonTSLClear.TabIndex = 20;
            this.buttonTSLClear.Text = "Wyczyść";
            this.toolTip.SetToolTip(this.buttonTSLClear, "Przywróć ustawienia i wyczyść repozytorium TSL");
            this.buttonTSLClear.UseVisualStyleBackColor = true;
            this.buttonTSLClear.Click += new System.EventHandler(this.buttonTSLClear_Click);
            // 
            // labelLanSettings
            // 
            this.labelLanSettings.AutoSize = true;
            this.labelLanSettings.Location = new System.Drawing.Point(12, 499);
            this.labelLanSettings.Name = "labelLanSettings";
            this.labelLanSettings.Size = new System.Drawing.Size(28, 13);
            this.labelLanSettings.TabIndex = 16;
            this.labelLanSettings.Text = "Sieć";
            // 
            // buttonLanSettings
            // 
            this.buttonLanSettings.Location = new System.Drawing.Point(15, 515);
            this.buttonLanSettings.Name = "buttonLanSettings";
            this.buttonLanSettings.Size = new System.Drawing.Size(75, 23);
            this.buttonLanSettings.TabIndex = 18;
            this.buttonLanSettings.Text = "Proxy";
            this.toolTip.SetToolTip(this.buttonLanSettings, "Ustawienia serwera proxy");
            this.buttonLanSettings.UseVisualStyleBackColor = true;
            this.buttonLanSettings.Click += new System.EventHandler(this.buttonLanSettings_Click);
            // 
            // buttonSignersClear
            // 
            this.buttonSignersClear.Location = new System.Drawing.Point(177, 515);
            this.buttonSignersClear.Name = "buttonSignersClear";
            this.buttonSignersClear.Size = new System.Drawing.Size(75, 23);
            this.buttonSignersClear.TabIndex = 22;
            this.buttonSignersClear.Text = "Wyczyść";
            this.toolTip.SetToolTip(this.buttonSignersClear, "Wyszyść listę ostatnio używanych certyfikatów");
            this.buttonSignersClear.UseVisualStyleBackColor = true;
            this.buttonSignersClear.Click += new System.EventHandler(this.buttonSignersClear_Click);
            // 
            // labelSignersClear
            // 
            this.labelSignersClear.AutoSize = true;
            this.labelSignersClear.Location = new System.Drawing.Point(174, 499);
            this.labelSignersClear.Name = "labelSignersClear";
            this.labelSignersClear.Size = new System.Drawing.Size(64, 13);
            this.labelSignersClear.TabIndex = 21;
            this.labelSignersClear.Text = "Podpisujący";
            // 
            // labelNtpSerwer
            // 
            this.labelNtpSerwer.AutoSize = true;
            this.labelNtpSerwer.Location = new System.Drawing.Point(12, 450);
            this.labelNtpSerwer.Name = "labelNtpSerwer";
            this.labelNtpSerwer.Size = new System.Drawing.Size(70, 13);
            this.labelNtpSerwer.TabIndex = 15;
            this.labelNtpSerwer.Text = "Źródło czasu";
            // 
            // comboBoxNtpSerwer
            // 
            this.comboBoxNtpSerwer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxNtpSerwer.FormattingEnabled = true;
            this.comboBoxNtpSerwer.Location = new System.Drawing.Point(15, 467);
            this.comboBoxNtpSerwer.Name = "comboBoxNtpSerwer";
            this.comboBoxNtpSerwer.Size = new System.Drawing.Size(422, 21);
            this.comboBoxNtpSerwer.TabIndex = 15;
            // 
            // buttonTSADelete
            // 
            this.buttonTSADelete.Enabled = false;
            this.buttonTSADelete.Location = new System.Drawing.Point(177, 417);
            this.buttonTSADelete.Name = "buttonTSADelete";
            this.buttonTSADelete.Size = new System.Drawing.Size(75, 23);
            this.buttonTSADelete.TabIndex = 14;
            this.buttonTSADelete.Text = "Usuń";
            this.toolTip.SetToolTip(this.buttonTSADelete, "Usuń urząd znakowania czasem");
            this.buttonTSADelete.UseVisualStyleBackColor = true;
            this.buttonTSADelete.Click += new System.EventHandler(this.buttonTSADelete_Click);
            // 
            // buttonTSAEdit
            // 
            this.buttonTSAEdit.Enabled = false;
            this.buttonTSAEdit.Location = new System.Drawing.Point(96, 417);
            this.buttonTSAEdit.Name = "buttonTSAEdit";
            this.buttonTSAEdit.Size = new System.Drawing.Size(75, 23);
            this.buttonTSAEdit.TabIndex = 13;
            this.buttonTSAEdit.Text = "Edytuj";
            this.toolTip.SetToolTip(this.buttonTSAEdit, "Edytuj urząd znakowania czasem");
            this.buttonTSAEdit.UseVisualStyleBackColor = true;
            this.buttonTSAEdit.Click += new System.EventHandler(this.buttonTSAEdit_Click);
            // 
            // buttonTSAAdd
            // 
            this.buttonTSAAdd.Location = new System.Drawing.Point(15, 417);
            this.buttonTSAAdd.Name = "buttonTSAAdd";
            this.buttonTSAAdd.Size = new System.Drawing.Size(75, 23);
            this.buttonTSAAdd.TabIndex = 12;
            this.buttonTSAAdd.Text = "Dodaj...";
            this.toolTip.SetToolTip(this.buttonTSAAdd, "Dodaj nowy urząd znakowania czasem");
            this.buttonTSAAdd.UseVisualStyleBackColor = true;
            this.buttonTSAAdd.Click += new System.EventHandler(this.buttonTSAAdd_Click);
            // 
            // listViewTSA
            // 
            this.listViewTSA.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listViewTSA.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderTSAName,
            this.columnHeaderTSAPolicy,
            this.columnHeaderTSAAddress,
            this.columnHeaderTSAMessageImprintAlgorithm,
            this.columnHeaderTSASignRequest,
            this.columnHeaderUseProxy});
            this.listViewTSA.ContextMenuStrip = this.contextMenuStripTSA;
            this.listViewTSA.Enabled = false;
            this.listViewTSA.FullRowSelect = true;
            this.listViewTSA.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewTSA.HideSelection = false;
            this.listViewTSA.Location = new System.Drawing.Point(15, 295);
            this.listViewTSA.Name = "listViewTSA";
            this.listViewTSA.Size = new System.Drawing.Size(422, 116);
            this.listViewTSA.SmallImageList = this.imageListSmallIcons;
            this.listViewTSA.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listViewTSA.TabIndex = 11;
            this.listViewTSA.UseCompatibleStateImageBehavior = false;
            this.listViewTSA.View = System.Windows.Forms.View.Details;
            this.listViewTSA.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewTSA_ItemSelectionChanged);
            this.listViewTSA.DoubleClick += new System.EventHandler(this.listViewTSA_DoubleClick);
            // 
            // columnHeaderTSAName
            // 
            this.columnHeaderTSAName.Text = "Nazwa";
            this.columnHeaderTSAName.Width = 100;
            // 
            // columnHeaderTSAPolicy
            // 
            this.columnHeaderTSAPolicy.Text = "Polityka";
            this.columnHeaderTSAPolicy.Width = 50;
            // 
            // columnHeaderTSAAddress
            // 
            this.columnHeaderTSAAddress.Text = "Adres";
            this.columnHeaderTSAAddress.Width = 100;
            // 
            // columnHeaderTSAMessageImprintAlgorithm
            // 
            this.columnHeaderTSAMessageImprintAlgorithm.Text = "Algorytm skrótu znakowanych danych";
            this.columnHeaderTSAMessageImprintAlgorithm.Width = 50;
            // 
            // columnHeaderTSASignRequest
            // 
            this.columnHeaderTSASignRequest.Text = "Wymaga autoryzacji";
            this.columnHeaderTSASignRequest.Width = 50;
            // 
            // columnHeaderUseProxy
            // 
            this.columnHeaderUseProxy.Text = "Połączenie przez serwer proxy";
            this.columnHeaderUseProxy.Width = 50;
            // 
            // contextMenuStripTSA
            // 
            this.contextMenuStripTSA.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemTSAAdd,
            this.toolStripMenuItemTSAEdit,
            this.toolStripMenuItemTSADelete,
            this.toolStripSeparatorTSASelectAll,
            this.toolStripMenuItemTSASelectAll});
            this.contextMenuStripTSA.Name = "contextMenuListViewDocuments";
            this.contextMenuStripTSA.Size = new System.Drawing.Size(211, 98);
            this.contextMenuStripTSA.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripTSA_Opening);
            // 
            // toolStripMenuItemTSAAdd
            // 
            this.toolStripMenuItemTSAAdd.Name = "toolStripMenuItemTSAAdd";
            this.toolStripMenuItemTSAAdd.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.toolStripMenuItemTSAAdd.Size = new System.Drawing.Size(210, 22);
            this.toolStripMenuItemTSAAdd.Text = "Dodaj...";
            this.toolStripMenuItemTSAAdd.Click += new System.EventHandler(this.toolStripMenuItemTSAAdd_Click);
            // 
            // toolStripMenuItemTSAEdit
            // 
            this.toolStripMenuItemTSAEdit.Name = "toolStripMenuItemTSAEdit";
            this.toolStripMenuItemTSAEdit.Size = new System.Drawing.Size(210, 22);
            this.toolStripMenuItemTSAEdit.Text = "Edytuj";
            this.toolStripMenuItemTSAEdit.Click += new System.EventHandler(this.toolStripMenuItemTSAEdit_Click);
            // 
            // toolStripMenuItemTSADelete
            // 
            this.toolStripMenuItemTSADelete.Name = "toolStripMenuItemTSADelete";
            this.toolStripMenuItemTSADelete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.toolStripMenuItemTSADelete.Size = new System.Drawing.Size(210, 22);
            this.toolStripMenuItemTSADelete.Text = "Usuń";
            this.toolStripMenuItemTSADelete.Click += new System.EventHandler(this.toolStripMenuItemTSADelete_Click);
            // 
            // toolStripSeparatorTSASelectAll
            // 
            this.toolStripSeparatorTSASelectAll.Name = "toolStripSeparatorTSASelectAll";
            this.toolStripSeparatorTSASelectAll.Size = new System.Drawing.Size(207, 6);
            // 
            // toolStripMenuItemTSASelectAll
            // 
            this.toolStripMenuItemTSASelectAll.Name = "toolStripMenuItemTSASelectAll";
            this.toolStripMenuItemTSASelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.toolStripMenuItemTSASelectAll.Size = new System.Drawing.Size(210, 22);
            this.toolStripMenuItemTSASelectAll.Text = "Zaznacz wszystkie";
            this.toolStripMenuItemTSASelectAll.Click += new System.EventHandler(this.toolStripMenuItemTSASelectAll_Click);
            // 
            // labelTSA
            // 
            this.labelTSA.AutoSize = true;
            this.labelTSA.Location = new System.Drawing.Point(12, 278);
            this.labelTSA.Name = "labelTSA";
            this.labelTSA.Size = new System.Drawing.Size(139, 13);
            this.labelTSA.TabIndex = 10;
            this.labelTSA.Text = "Urzędy znakowania czasem";
            // 
            // buttonCheckUpdates
            // 
            this.buttonCheckUpdates.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCheckUpdates.Location = new System.Drawing.Point(362, 515);
            this.buttonCheckUpdates.Name = "buttonCheckUpdates";
            this.buttonCheckUpdates.Size = new System.Drawing.Size(75, 23);
            this.buttonCheckUpdates.TabIndex = 24;
            this.buttonCheckUpdates.Text = "Sprawdź...";
            this.toolTip.SetToolTip(this.buttonCheckUpdates, "Sprawdzenie aktualności wersji aplikacji");
            this.buttonCheckUpdates.UseVisualStyleBackColor = true;
            this.buttonCheckUpdates.Click += new System.EventHandler(this.buttonCheckUpdates_Click);
            // 
            // labelCheckUpdates
            // 
            this.labelCheckUpdates.AutoSize = true;
            this.labelCheckUpdates.Location = new System.Drawing.Point(359, 499);
            this.labelCheckUpdates.Name = "labelCheckUpdates";
            this.labelCheckUpdates.Size = new System.Drawing.Size(64, 13);
            this.labelCheckUpdates.TabIndex = 23;
            this.labelCheckUpdates.Text = "Aktualizacje";
            // 
            // checkBoxCloseAfterCrl
            // 
            this.checkBoxCloseAfterCrl.AutoSize = true;
            this.checkBoxCloseAfterCrl.Location = new System.Drawing.Point(35, 252);
            this.checkBoxCloseAfterCrl.Name = "checkBoxCloseAfterCrl";
            this.checkBoxCloseAfterCrl.Size = new System.Drawing.Size(310, 17);
            this.checkBoxCloseAfterCrl.TabIndex = 8;
            this.checkBoxCloseAfterCrl.Text = "Zamykaj automatycznie okno aktualizacji po jej zakończeniu";
            this.checkBoxCloseAfterCrl.UseVisualStyleBackColor = true;
            // 
            // checkBoxCrlRefreshAtStart
            // 
            this.checkBoxCrlRefreshAtStart.AutoSize = true;
            this.checkBoxCrlRefreshAtStart.Location = new System.Drawing.Point(35, 204);
            this.checkBoxCrlRefreshAtStart.Name = "checkBoxCrlRefreshAtStart";
            this.checkBoxCrlRefreshAtStart.Size = new System.Drawing.Size(252, 17);
            this.checkBoxCrlRefreshAtStart.TabIndex = 7;
            this.checkBoxCrlRefreshAtStart.Text = "Aktualizuj TSL i CRL przy uruchomieniu aplikacji";
            this.checkBoxCrlRefreshAtStart.UseVisualStyleBackColor = true;
            // 
            // buttonCrlRefresh
            // 
            this.buttonCrlRefresh.Location = new System.Drawing.Point(362, 248);
            this.buttonCrlRefresh.Name = "buttonCrlRefresh";
            this.buttonCrlRefresh.Size = new System.Drawing.Size(75, 23);
            this.buttonCrlRefresh.TabIndex = 9;
            this.buttonCrlRefresh.Text = "Aktualizuj...";
            this.toolTip.SetToolTip(this.buttonCrlRefresh, "Aktualizuj TSL i CRL");
            this.buttonCrlRefresh.UseVisualStyleBackColor = true;
            this.buttonCrlRefresh.Click += new System.EventHandler(this.buttonCRLRefresh_Click);
            // 
            // buttonCountersign
            // 
            this.buttonCountersign.Enabled = false;
            this.buttonCountersign.Visible = false;
            this.buttonCountersign.Location = new System.Drawing.Point(224, 593);
            this.buttonCountersign.Name = "buttonCountersign";
            this.buttonCountersign.Size = new System.Drawing.Size(76, 23);
            this.buttonCountersign.TabIndex = 2;
            this.buttonCountersign.Text = "Kontrasygnuj";
            this.toolTip.SetToolTip(this.buttonCountersign, "Kontrasygnuj podpisy");
            this.buttonCountersign.UseVisualStyleBackColor = true;
            this.buttonCountersign.Click += new System.EventHandler(this.buttonCountersign_Click);
            // 
            // buttonSign
            // 
            this.buttonSign.Enabled = false;
            this.buttonSign.Location = new System.Drawing.Point(8, 593);
            this.buttonSign.Name = "buttonSign";
            this.buttonSign.Size = new System.Drawing.Size(76, 23);
            this.buttonSign.TabIndex = 1;
            this.buttonSign.Text = "Podpisz";
            this.toolTip.SetToolTip(this.buttonSign, "Złóż podpis");
            this.buttonSign.UseVisualStyleBackColor = true;
            this.buttonSign.Click += new System.EventHandler(this.buttonSign_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "sxml";
            this.saveFileDialog.Filter = "Dokument programu SYMERA.Quavelio (*.sxml)|*.sxml";
            this.saveFileDialog.RestoreDirectory = true;
            this.saveFileDialog.Title = "Nowy dokument";
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(471, 625);
            this.Controls.Add(this.buttonCountersign);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonSign);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SYMERA.Quavelio";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.Shown += new System.EventHandler(this.FormMain_Shown);
            this.contextMenuStripDocuments.ResumeLayout(false);
            this.tabPageAbout.ResumeLayout(false);
            this.tabPageAbout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSymeraQuavelio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBRILADOR)).EndInit();
            this.contextMenuStripCRL.ResumeLayout(false);
            this.contextMenuStripSigns.ResumeLayout(false);
            this.tabPageSigns.ResumeLayout(false);
            this.tabPageSigns.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.tabPageSettings.ResumeLayout(false);
            this.tabPageSettings.PerformLayout();
            this.contextMenuStripTSA.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
