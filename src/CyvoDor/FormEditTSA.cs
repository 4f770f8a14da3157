/*
 * A modal dialog edits one time-stamping authority entry: its name, policy, URL, message imprint
 * hash algorithm, authorization mode and proxy flag. The constructor fills the controls and
 * backing fields from the caller's values and from the list row being edited. Event handlers keep
 * those fields in step with the controls, and read-only properties expose the fields. Closing with
 * OK runs validation in FormClosing, which keeps the dialog open with a message if a field is
 * blank, a required certificate is missing, the URL is rejected, or another row repeats the name,
 * policy or URL.
 */
using Cryptography2.Certificates;
using Cryptography2.eIDAS;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace CyvoDor
{
	public class FormEditTSA : Form
	{
		private IContainer components;

		private Button buttonSubmit;

		private Button buttonCancel;

		public TextBox textBoxTSAURL;

		public TextBox textBoxTSAName;

		private Label labelTSAURL;

		private Label labelTSAName;

		public TextBox textBoxTSAPolicy;

		private Label labelTSAPolicy;

		private CheckBox checkBoxUseProxy;

		private GroupBox groupBoxAuthorize;

		private Button buttonSelectAuthorizingCertificate;

		private RadioButton radioButtonTSADontAuthorize;

		private RadioButton radioButtonAuthorization;

		private RadioButton radioButtonSignerAuthorization;

		private Label labelTSAMessageImprintAlgorithm;

		private ComboBox comboBoxMessageImprintAlgorithm;

		/// <summary>
		/// Position of the edited row in listViewItems; the duplicate check skips this row so an
		/// entry can be saved with its own values.
		/// </summary>
		private int itemIndex;

		private ListView.ListViewItemCollection listViewItems;

		private ToolTip toolTip;

		/// <summary>
		/// Thumbprint of the chosen authorizing certificate, or empty when none is chosen.
		/// </summary>
		private string authorizationCertificateFingerprint;

		/// <summary>
		/// Holds the numeric Tag of the last clicked authorization radio button and is compared
		/// against TspAuthorization members.
		/// </summary>
		private int authorize;

		/// <summary>
		/// Set only by the combo box handler, so it stays null until an item is selected.
		/// </summary>
		private string messageImprintAlgorithm;

		private bool useProxy;

		private eIDAS eidas;

		public int ItemIndex
		{
			get
			{
				return this.itemIndex;
			}
			set
			{
				this.itemIndex = value;
			}
		}

		public ListView.ListViewItemCollection ListViewItems
		{
			get
			{
				return this.listViewItems;
			}
			set
			{
				this.listViewItems = value;
			}
		}

		public string AuthorizationCertificateFingerprint
		{
			get
			{
				return this.authorizationCertificateFingerprint;
			}
		}

		public int Authorize
		{
			get
			{
				return this.authorize;
			}
		}

		public string MessageImprintAlgorithm
		{
			get
			{
				return this.messageImprintAlgorithm;
			}
		}

		public bool UseProxy
		{
			get
			{
				return this.useProxy;
			}
		}

		public FormEditTSA(eIDAS eidas, int index, ListView.ListViewItemCollection items, string strTsaName, string strTsaPolicy, string strTsaUrl, string messageImprintAlgorithm, int authorize, bool useProxy)
		{
			this.InitializeComponent();
			this.itemIndex = index;
			this.listViewItems = items;
			this.textBoxTSAName.Text = strTsaName;
			this.textBoxTSAPolicy.Text = strTsaPolicy;
			this.textBoxTSAURL.Text = strTsaUrl;
			// The combo box handler is attached in InitializeComponent, so setting SelectedIndex
			// here runs it and fills messageImprintAlgorithm. A null or unrecognised OID leaves
			// nothing selected and the field null.
			if (messageImprintAlgorithm != null)
			{
				if (messageImprintAlgorithm == "1.3.14.3.2.26")
				{
					this.comboBoxMessageImprintAlgorithm.SelectedIndex = 0;
				}
				else
				{
					if (messageImprintAlgorithm == "2.16.840.1.101.3.4.2.1")
					{
						this.comboBoxMessageImprintAlgorithm.SelectedIndex = 1;
					}
					else
					{
						if (messageImprintAlgorithm == "2.16.840.1.101.3.4.2.3")
						{
							this.comboBoxMessageImprintAlgorithm.SelectedIndex = 2;
						}
					}
				}
			}
			this.authorize = authorize;
			this.radioButtonTSADontAuthorize.Checked = (this.authorize == 0);
			this.radioButtonSignerAuthorization.Checked = (this.authorize == (int)TspAuthorization.UseCertificateDigitalSignature);
			this.radioButtonAuthorization.Checked = (this.authorize == (int)TspAuthorization.UseCertificateLocalStore);
			// Only in local-store mode is the stored thumbprint read from the Tag of column 3 of
			// the edited row, so index must address an existing row in that mode.
			this.authorizationCertificateFingerprint = ((this.authorize == (int)TspAuthorization.UseCertificateLocalStore) ? ((string)this.listViewItems[index].SubItems[3].Tag) : string.Empty);
			this.buttonSelectAuthorizingCertificate.Enabled = (this.authorize == (int)TspAuthorization.UseCertificateLocalStore);
			this.useProxy = useProxy;
			this.checkBoxUseProxy.Checked = useProxy;
			this.eidas = eidas;
		}

		/// <summary>
		/// Maps the combo box position to an OID, the inverse of the constructor's mapping;
		/// positions follow the Items order SHA1, SHA256, SHA512. A position of -1 leaves the field
		/// unchanged.
		/// </summary>
		private void comboBoxMessageImprintAlgorithm_SelectedIndexChanged(object sender, EventArgs e)
		{
			int selectedIndex = this.comboBoxMessageImprintAlgorithm.SelectedIndex;
			if (selectedIndex != 0)
			{
				if (selectedIndex != 1)
				{
					if (selectedIndex == 2)
					{
						this.messageImprintAlgorithm = "2.16.840.1.101.3.4.2.3";
					}
				}
				else
				{
					this.messageImprintAlgorithm = "2.16.840.1.101.3.4.2.1";
				}
			}
			else
			{
				this.messageImprintAlgorithm = "1.3.14.3.2.26";
			}
		}

		private void radioButtonAuthorize_Click(object sender, EventArgs e)
		{
			// The Tags are "0", "1" and "2", so clicking the second radio button sets authorize to
			// 1.
			this.authorize = Convert.ToInt32((sender as RadioButton).Tag);
			this.buttonSelectAuthorizingCertificate.Enabled = (this.authorize == (int)TspAuthorization.UseCertificateLocalStore);
		}

		/// <summary>
		/// The store dialog preselects the current thumbprint when there is one.
		/// </summary>
		private void buttonSelectAuthorizingCertificate_Click(object sender, EventArgs e)
		{
			StoreDialog storeDialog;
			if (!this.authorizationCertificateFingerprint.Equals(string.Empty))
			{
				storeDialog = new StoreDialog(StoreName.My, StoreLocation.CurrentUser, StoreName.CertificateAuthority, StoreLocation.CurrentUser, this.authorizationCertificateFingerprint, this.eidas, true, false);
			}
			else
			{
				storeDialog = new StoreDialog(StoreName.My, StoreLocation.CurrentUser, StoreName.CertificateAuthority, StoreLocation.CurrentUser, string.Empty, this.eidas, true, false);
			}
			if (storeDialog.ShowDialog() == DialogResult.OK)
			{
				// Only an OK result replaces the thumbprint; cancelling keeps the previous choice.
				this.authorizationCertificateFingerprint = storeDialog.Certificate.X509Certificate2.Thumbprint;
			}
			storeDialog.Dispose();
		}

		private void checkBoxUseProxy_Click(object sender, EventArgs e)
		{
			this.useProxy = this.checkBoxUseProxy.Checked;
		}

		private void FormEditTSA_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Only an OK close is validated; Cancel or closing the window skips every check.
			if (base.DialogResult == DialogResult.OK)
			{
				// Trim makes a whitespace-only field count as empty.
				if (this.textBoxTSAName.Text.ToUpper().Trim() == string.Empty || this.textBoxTSAPolicy.Text.ToUpper().Trim() == string.Empty || this.textBoxTSAURL.Text.ToUpper().Trim() == string.Empty)
				{
					MessageBox.Show("Brak wszystkich parametrów opisujących urząd znakowania czasem.\nInformacja nie może być zapisana.", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					e.Cancel = true;
					return;
				}
				// Local-store mode cannot be saved until a certificate has been picked.
				if (this.authorize == (int)TspAuthorization.UseCertificateLocalStore && this.authorizationCertificateFingerprint.Equals(string.Empty))
				{
					MessageBox.Show("Nie wskazano certyfikatu uwierzytelniającego żądania znakowania czasem.\nInformacja nie może być zapisana.", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					e.Cancel = true;
					return;
				}
				if (FileIO.ValidUrl(this.textBoxTSAURL.Text))
				{
					for (int i = 0; i < this.listViewItems.Count; i++)
					{
						if (i != this.itemIndex && (this.listViewItems[i].SubItems[0].Text.ToUpper().Trim() == this.textBoxTSAName.Text.ToUpper().Trim() || this.listViewItems[i].SubItems[1].Text.ToUpper().Trim() == this.textBoxTSAPolicy.Text.ToUpper().Trim() || this.listViewItems[i].SubItems[2].Text.ToUpper().Trim() == this.textBoxTSAURL.Text.ToUpper().Trim()))
						{
							MessageBox.Show("Urząd znakowania czasem o podanym adresie jest już na liście.\nInformacja nie może być zapisana.", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							e.Cancel = true;
							return;
						}
					}
					// Returning without setting Cancel lets the dialog close with OK.
					return;
				}
				MessageBox.Show("Niepoprawny adres urzędu znakowania czasem.\nInformacja nie może być zapisana.", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				e.Cancel = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout and wires the handlers. The submit button's DialogResult of OK is what
		/// triggers validation in FormClosing. The three radio buttons sit in one group box, so
		/// checking one clears the others.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.buttonSubmit = new Button();
			this.buttonCancel = new Button();
			this.toolTip = new ToolTip(this.components);
			this.textBoxTSAURL = new TextBox();
			this.textBoxTSAName = new TextBox();
			this.textBoxTSAPolicy = new TextBox();
			this.buttonSelectAuthorizingCertificate = new Button();
			this.labelTSAURL = new Label();
			this.labelTSAName = new Label();
			this.labelTSAPolicy = new Label();
			this.checkBoxUseProxy = new CheckBox();
			this.groupBoxAuthorize = new GroupBox();
			this.radioButtonTSADontAuthorize = new RadioButton();
			this.radioButtonAuthorization = new RadioButton();
			this.radioButtonSignerAuthorization = new RadioButton();
			this.labelTSAMessageImprintAlgorithm = new Label();
			this.comboBoxMessageImprintAlgorithm = new ComboBox();
			this.groupBoxAuthorize.SuspendLayout();
			base.SuspendLayout();
			this.buttonSubmit.DialogResult = DialogResult.OK;
			this.buttonSubmit.Location = new Point(280, 521);
			this.buttonSubmit.Margin = new Padding(4, 5, 4, 5);
			this.buttonSubmit.Name = "buttonSubmit";
			this.buttonSubmit.Size = new Size(112, 35);
			this.buttonSubmit.TabIndex = 10;
			this.buttonSubmit.Text = "Zapisz";
			this.buttonSubmit.UseVisualStyleBackColor = true;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(402, 521);
			this.buttonCancel.Margin = new Padding(4, 5, 4, 5);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(112, 35);
			this.buttonCancel.TabIndex = 11;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.textBoxTSAURL.Location = new Point(18, 194);
			this.textBoxTSAURL.Margin = new Padding(4, 5, 4, 5);
			this.textBoxTSAURL.Name = "textBoxTSAURL";
			this.textBoxTSAURL.Size = new Size(494, 26);
			this.textBoxTSAURL.TabIndex = 5;
			this.toolTip.SetToolTip(this.textBoxTSAURL, "Adres punktu dystrybucji crl");
			this.textBoxTSAName.Location = new Point(18, 46);
			this.textBoxTSAName.Margin = new Padding(4, 5, 4, 5);
			this.textBoxTSAName.Name = "textBoxTSAName";
			this.textBoxTSAName.Size = new Size(494, 26);
			this.textBoxTSAName.TabIndex = 1;
			this.toolTip.SetToolTip(this.textBoxTSAName, "Nazwa punktu dystrybucji crl");
			this.textBoxTSAPolicy.Location = new Point(18, 120);
			this.textBoxTSAPolicy.Margin = new Padding(4, 5, 4, 5);
			this.textBoxTSAPolicy.Name = "textBoxTSAPolicy";
			this.textBoxTSAPolicy.Size = new Size(494, 26);
			this.textBoxTSAPolicy.TabIndex = 3;
			this.toolTip.SetToolTip(this.textBoxTSAPolicy, "Adres punktu dystrybucji crl");
			this.buttonSelectAuthorizingCertificate.Enabled = false;
			this.buttonSelectAuthorizingCertificate.Location = new Point(444, 102);
			this.buttonSelectAuthorizingCertificate.Margin = new Padding(4, 5, 4, 5);
			this.buttonSelectAuthorizingCertificate.Name = "buttonSelectAuthorizingCertificate";
			this.buttonSelectAuthorizingCertificate.Size = new Size(38, 35);
			this.buttonSelectAuthorizingCertificate.TabIndex = 3;
			this.buttonSelectAuthorizingCertificate.Text = "...";
			this.toolTip.SetToolTip(this.buttonSelectAuthorizingCertificate, "Certyfikaty użytkownika");
			this.buttonSelectAuthorizingCertificate.UseVisualStyleBackColor = true;
			this.buttonSelectAuthorizingCertificate.Click += new EventHandler(this.buttonSelectAuthorizingCertificate_Click);
			this.labelTSAURL.AutoSize = true;
			this.labelTSAURL.Location = new Point(14, 168);
			this.labelTSAURL.Margin = new Padding(4, 0, 4, 0);
			this.labelTSAURL.Name = "labelTSAURL";
			this.labelTSAURL.Size = new Size(51, 20);
			this.labelTSAURL.TabIndex = 4;
			this.labelTSAURL.Text = "Adres";
			this.labelTSAName.AutoSize = true;
			this.labelTSAName.Location = new Point(14, 20);
			this.labelTSAName.Margin = new Padding(4, 0, 4, 0);
			this.labelTSAName.Name = "labelTSAName";
			this.labelTSAName.Size = new Size(57, 20);
			this.labelTSAName.TabIndex = 0;
			this.labelTSAName.Text = "Nazwa";
			this.labelTSAPolicy.AutoSize = true;
			this.labelTSAPolicy.Location = new Point(14, 94);
			this.labelTSAPolicy.Margin = new Padding(4, 0, 4, 0);
			this.labelTSAPolicy.Name = "labelTSAPolicy";
			this.labelTSAPolicy.Size = new Size(63, 20);
			this.labelTSAPolicy.TabIndex = 2;
			this.labelTSAPolicy.Text = "Polityka";
			this.checkBoxUseProxy.AutoSize = true;
			this.checkBoxUseProxy.Location = new Point(48, 485);
			this.checkBoxUseProxy.Margin = new Padding(4, 5, 4, 5);
			this.checkBoxUseProxy.Name = "checkBoxUseProxy";
			this.checkBoxUseProxy.Size = new Size(248, 24);
			this.checkBoxUseProxy.TabIndex = 9;
			this.checkBoxUseProxy.Text = "Połączenie przez serwer proxy";
			this.checkBoxUseProxy.UseVisualStyleBackColor = true;
			this.checkBoxUseProxy.Click += new EventHandler(this.checkBoxUseProxy_Click);
			this.groupBoxAuthorize.Controls.Add(this.buttonSelectAuthorizingCertificate);
			this.groupBoxAuthorize.Controls.Add(this.radioButtonTSADontAuthorize);
			this.groupBoxAuthorize.Controls.Add(this.radioButtonAuthorization);
			this.groupBoxAuthorize.Controls.Add(this.radioButtonSignerAuthorization);
			this.groupBoxAuthorize.Location = new Point(18, 316);
			this.groupBoxAuthorize.Margin = new Padding(4, 5, 4, 5);
			this.groupBoxAuthorize.Name = "groupBoxAuthorize";
			this.groupBoxAuthorize.Padding = new Padding(4, 5, 4, 5);
			this.groupBoxAuthorize.Size = new Size(496, 152);
			this.groupBoxAuthorize.TabIndex = 8;
			this.groupBoxAuthorize.TabStop = false;
			this.groupBoxAuthorize.Text = "Autoryzacja";
			this.radioButtonTSADontAuthorize.AutoSize = true;
			this.radioButtonTSADontAuthorize.Checked = true;
			this.radioButtonTSADontAuthorize.Location = new Point(30, 35);
			this.radioButtonTSADontAuthorize.Margin = new Padding(4, 5, 4, 5);
			this.radioButtonTSADontAuthorize.Name = "radioButtonTSADontAuthorize";
			this.radioButtonTSADontAuthorize.Size = new Size(67, 24);
			this.radioButtonTSADontAuthorize.TabIndex = 0;
			this.radioButtonTSADontAuthorize.TabStop = true;
			this.radioButtonTSADontAuthorize.Tag = "0";
			this.radioButtonTSADontAuthorize.Text = "Brak";
			this.radioButtonTSADontAuthorize.UseVisualStyleBackColor = true;
			this.radioButtonTSADontAuthorize.Click += new EventHandler(this.radioButtonAuthorize_Click);
			this.radioButtonAuthorization.AutoSize = true;
			this.radioButtonAuthorization.Location = new Point(30, 106);
			this.radioButtonAuthorization.Margin = new Padding(4, 5, 4, 5);
			this.radioButtonAuthorization.Name = "radioButtonAuthorization";
			this.radioButtonAuthorization.Size = new Size(257, 24);
			this.radioButtonAuthorization.TabIndex = 2;
			this.radioButtonAuthorization.Tag = "2";
			this.radioButtonAuthorization.Text = "Certyfikatem uwierzytelniającym";
			this.radioButtonAuthorization.UseVisualStyleBackColor = true;
			this.radioButtonAuthorization.Click += new EventHandler(this.radioButtonAuthorize_Click);
			this.radioButtonSignerAuthorization.AutoSize = true;
			this.radioButtonSignerAuthorization.Location = new Point(30, 71);
			this.radioButtonSignerAuthorization.Margin = new Padding(4, 5, 4, 5);
			this.radioButtonSignerAuthorization.Name = "radioButtonSignerAuthorization";
			this.radioButtonSignerAuthorization.Size = new Size(230, 24);
			this.radioButtonSignerAuthorization.TabIndex = 1;
			this.radioButtonSignerAuthorization.Tag = "1";
			this.radioButtonSignerAuthorization.Text = "Certyfikatem podpisującego";
			this.radioButtonSignerAuthorization.UseVisualStyleBackColor = true;
			this.radioButtonSignerAuthorization.Click += new EventHandler(this.radioButtonAuthorize_Click);
			this.labelTSAMessageImprintAlgorithm.AutoSize = true;
			this.labelTSAMessageImprintAlgorithm.Location = new Point(14, 242);
			this.labelTSAMessageImprintAlgorithm.Margin = new Padding(4, 0, 4, 0);
			this.labelTSAMessageImprintAlgorithm.Name = "labelTSAMessageImprintAlgorithm";
			this.labelTSAMessageImprintAlgorithm.Size = new Size(274, 20);
			this.labelTSAMessageImprintAlgorithm.TabIndex = 6;
			this.labelTSAMessageImprintAlgorithm.Text = "Algorytm skrótu znakowanych danych";
			this.comboBoxMessageImprintAlgorithm.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxMessageImprintAlgorithm.FormattingEnabled = true;
			this.comboBoxMessageImprintAlgorithm.Items.AddRange(new object[]
			{
				"SHA1",
				"SHA256",
				"SHA512"
			});
			this.comboBoxMessageImprintAlgorithm.Location = new Point(18, 268);
			this.comboBoxMessageImprintAlgorithm.Name = "comboBoxMessageImprintAlgorithm";
			this.comboBoxMessageImprintAlgorithm.Size = new Size(494, 28);
			this.comboBoxMessageImprintAlgorithm.TabIndex = 7;
			this.comboBoxMessageImprintAlgorithm.SelectedIndexChanged += new EventHandler(this.comboBoxMessageImprintAlgorithm_SelectedIndexChanged);
			base.AcceptButton = this.buttonSubmit;
			base.AutoScaleDimensions = new SizeF(9f, 20f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.buttonCancel;
			base.ClientSize = new Size(534, 574);
			base.Controls.Add(this.comboBoxMessageImprintAlgorithm);
			base.Controls.Add(this.labelTSAMessageImprintAlgorithm);
			base.Controls.Add(this.checkBoxUseProxy);
			base.Controls.Add(this.textBoxTSAPolicy);
			base.Controls.Add(this.labelTSAPolicy);
			base.Controls.Add(this.textBoxTSAURL);
			base.Controls.Add(this.textBoxTSAName);
			base.Controls.Add(this.labelTSAURL);
			base.Controls.Add(this.labelTSAName);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.buttonSubmit);
			base.Controls.Add(this.groupBoxAuthorize);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.Margin = new Padding(4, 5, 4, 5);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FormEditTSA";
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Edycja urzędu znakowania czasem";
			base.FormClosing += new FormClosingEventHandler(this.FormEditTSA_FormClosing);
			this.groupBoxAuthorize.ResumeLayout(false);
			this.groupBoxAuthorize.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
