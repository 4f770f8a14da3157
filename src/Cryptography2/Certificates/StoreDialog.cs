/*
 * Lets the user pick one certificate from a Windows certificate store and exposes it after the
 * dialog closes with OK. On load it lists the store's certificates, optionally only valid ones,
 * and sorts them into a qualified or a non-qualified group from the eIDAS service type. It then
 * preselects the item whose thumbprint matches the one given. Each item's Tag holds its
 * thumbprint, which is the key used to fetch the certificate again on an OK close and for the
 * details dialog. An OK close is refused, and the dialog stays open, when nothing is selected, a
 * non-qualified certificate is chosen while only qualified ones are allowed, or the certificate's
 * cryptography check fails.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

using Cryptography2.eIDAS;
using Cryptography2.CSP;
using Cryptography2.CertificatesStore;

namespace Cryptography2.Certificates
{
	public class StoreDialog : Form
	{
		#region Properties
		private StoreName storeName;
		
		private StoreLocation storeLocation;
		
		
		private StoreName crlStoreName;
		
		private StoreLocation crlStoreLocation;
		
		
		/// <summary>
		/// Thumbprint to preselect; an empty string means no preselection. It is compared with
		/// upper-cased item thumbprints, so it matches only when given in upper case.
		/// </summary>
		private string thumbprint = String.Empty;
		/// <summary>
		/// Wraps x509, which is set only by an accepted OK close and reset to null when that close
		/// is refused.
		/// </summary>
		public Certificate Certificate
		{
			get
			{ return new Certificate(x509); }
		}
		private X509Certificate2 x509;
		
		/// <summary>
		/// onlyValid filters the store listing; onlyQualified makes an OK close refuse any item
		/// outside Groups[0].
		/// </summary>
		private bool onlyQualified,onlyValid;
		
		private eIDAS.eIDAS eidas;

		#endregion
		#region constructors
		public StoreDialog(StoreName storeName, StoreLocation storeLocation, StoreName crlStoreName, StoreLocation crlStoreLocation, string thumbprint,eIDAS.eIDAS eidas,bool onlyValid, bool onlyQualified)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			this.storeName = storeName;
			this.storeLocation = storeLocation;
			
			this.crlStoreName = crlStoreName;
			this.crlStoreLocation = crlStoreLocation;
			
			this.thumbprint = thumbprint;
			
			this.onlyValid = onlyValid;
			this.onlyQualified = onlyQualified;
			
			this.eidas = eidas;
		}
		#endregion
		#region receipient certificates
		private void FormStore_Load(object sender, System.EventArgs e)
		{
			foreach (X509Certificate2 x509 in Store.Certificates(storeName, storeLocation, onlyValid))
			{
				Certificate cer = new Certificate(x509);
				ListViewItem item = new ListViewItem(cer.SubjectSimpleName);
				item.SubItems.Add(cer.IssuerSimpleName);
				TimeZone.TimeZoneConverter tzc = new TimeZone.TimeZoneConverter();
				DateTime date = tzc.ToLocalTime(cer.NotAfter.ToLocalTime());
				item.SubItems.Add(date.ToString("dd MMMM yyyy"));
				item.SubItems.Add(cer.FriendlyName);
				item.ImageIndex = 0;
				// The thumbprint, not the certificate, is kept on the item; FormClosing and
				// buttonCertificate_Click look the certificate up in the store again by this
				// value.
				item.Tag = x509.Thumbprint;
				// Groups[0] is the qualified group and Groups[1] the non-qualified one, in the
				// order InitializeComponent adds them; any service type other than Qualified lands
				// in Groups[1].
				item.Group = (TSL.TrustService.GetType(eidas.GetX509CertificateType(cer)).Equals(TSL.ServiceType.Qualified))
					? this.listViewCertificates.Groups[0]
					: this.listViewCertificates.Groups[1];
					
				this.listViewCertificates.Items.Add(item);
			}
			// Selects and focuses the first matching item, then stops; when nothing matches,
			// nothing is selected.
			if (thumbprint != String.Empty)
				for (int i = 0; i < listViewCertificates.Items.Count; i++)
					if (listViewCertificates.Items[i].Tag.ToString().ToUpper() == thumbprint)
					{
						listViewCertificates.Items[i].Selected = true;
						listViewCertificates.Items[i].Focused = true;
						break;
					}

			// With no certificates the list stays disabled, so nothing can be selected and the
			// details button stays off.
			listViewCertificates.Enabled = listViewCertificates.Items.Count > 0;
			listViewCertificates.Focus();
		}
		private void StoreDialog_Shown(object sender, EventArgs e)
		{
			listViewCertificates.Refresh();
		}
		private void FormStore_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Only an OK close is checked; a Cancel close passes straight through.
			if (DialogResult == DialogResult.OK)
				try
				{
					// Each check throws an exception whose message is a key for the switch below,
					// so each message must equal its case label exactly.
					if (this.listViewCertificates.SelectedItems.Count == 0)
						throw new Exception("NotSelectedItems");

					if (this.onlyQualified && this.listViewCertificates.SelectedItems[0].Group != this.listViewCertificates.Groups[0])
						throw new Exception("NotQualified");

					this.x509 =Store.FindCertificate(this.storeName, this.storeLocation,(string)this.listViewCertificates.SelectedItems[0].Tag);
					Certificate cer = new Certificate(x509);
					if (!cer.CryptographyValid())
						throw new Exception("CryptographyNotValid");
				}
				catch (Exception exception)
				{
					// Any other exception, such as one thrown by FindCertificate, shows no message
					// but still clears x509 and refuses the close.
					switch (exception.Message)
					{
						case "NotSelectedItems":
							MessageBox.Show("Nie wybrano certyfikatu.\r\n\r\nInformacja nie może być zapisana.",
							                "Informacja",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
							break;
						case "NotQualified":
							MessageBox.Show("Wskazany certyfikat nie jest lub nie udało się potwierdzić, że jest certyfikatem kwalifikowanym.\nZaktualizuj listy TSL i CRL i spróbuj ponownie.\r\n\r\nInformacja nie może być zapisana.",
							                "Informacja",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
							break;
						case "CryptographyNotValid":
							MessageBox.Show("Wskazany certyfikat jest podpisany skompromitowanym algorytmem, w konsekwencji jest niezaufany.\r\n\r\nInformacja nie może być zapisana.",
							                "Informacja",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
							break;
					}
					this.x509 = null;
					// Refusing the close keeps the dialog open so the user can choose another
					// certificate.
					e.Cancel = true;
				}
		}
		private void listViewCertificates_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			// MultiSelect is off, so at most one item can be selected, and the button reflects
			// whether there is one.
			this.buttonCertificate.Enabled = this.listViewCertificates.SelectedItems.Count > 0;
		}
		private void listViewCertificates_DoubleClick(object sender, EventArgs e)
		{
			this.buttonCertificate_Click(sender,e);
		}
		private void buttonCertificate_Click(object sender, EventArgs e)
		{
			// SelectedItems[0] needs a selected item; the button is enabled only while one exists.
			X509Certificate2 x509 = Cryptography2.CertificatesStore.Store.FindCertificate(this.storeName,this.storeLocation,listViewCertificates.SelectedItems[0].Tag.ToString());
			if (x509 != null)
			{
				var dialog = new CertificateDialog(new Certificate(x509),eidas);
				dialog.ShowDialog();
			}
		}
		#endregion
		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("Kwalifikowane", System.Windows.Forms.HorizontalAlignment.Left);
			System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup("Niekwalifikowane", System.Windows.Forms.HorizontalAlignment.Left);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StoreDialog));
			this.columnHeaderValidTo = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderIssuer = new System.Windows.Forms.ColumnHeader();
			this.buttonCertificate = new System.Windows.Forms.Button();
			this.columnHeaderFriendlyName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderSubject = new System.Windows.Forms.ColumnHeader();
			this.listViewCertificates = new System.Windows.Forms.ListView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonSubmit = new System.Windows.Forms.Button();
			this.labelStore = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// columnHeaderValidTo
			// 
			this.columnHeaderValidTo.Text = "Ważny do";
			this.columnHeaderValidTo.Width = 100;
			// 
			// columnHeaderIssuer
			// 
			this.columnHeaderIssuer.Text = "Wydawca";
			this.columnHeaderIssuer.Width = 100;
			// 
			// buttonCertificate
			// 
			this.buttonCertificate.Enabled = false;
			this.buttonCertificate.Location = new System.Drawing.Point(12, 532);
			this.buttonCertificate.Name = "buttonCertificate";
			this.buttonCertificate.Size = new System.Drawing.Size(75, 23);
			this.buttonCertificate.TabIndex = 2;
			this.buttonCertificate.Text = "Szczegóły";
			this.toolTip.SetToolTip(this.buttonCertificate, "Certyfikat");
			this.buttonCertificate.UseVisualStyleBackColor = true;
			this.buttonCertificate.Click += new System.EventHandler(this.buttonCertificate_Click);
			// 
			// columnHeaderFriendlyName
			// 
			this.columnHeaderFriendlyName.Text = "Przyjazna nazwa";
			this.columnHeaderFriendlyName.Width = 100;
			// 
			// columnHeaderSubject
			// 
			this.columnHeaderSubject.Text = "Właściciel";
			this.columnHeaderSubject.Width = 100;
			// 
			// listViewCertificates
			// 
			this.listViewCertificates.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.columnHeaderSubject,
									this.columnHeaderIssuer,
									this.columnHeaderValidTo,
									this.columnHeaderFriendlyName});
			this.listViewCertificates.Enabled = false;
			this.listViewCertificates.FullRowSelect = true;
			listViewGroup1.Header = "Kwalifikowane";
			listViewGroup1.Name = "listViewGroupQualified";
			listViewGroup2.Header = "Niekwalifikowane";
			listViewGroup2.Name = "listViewGroupNotQualified";
			this.listViewCertificates.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
									listViewGroup1,
									listViewGroup2});
			this.listViewCertificates.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewCertificates.HideSelection = false;
			this.listViewCertificates.Location = new System.Drawing.Point(12, 30);
			this.listViewCertificates.MultiSelect = false;
			this.listViewCertificates.Name = "listViewCertificates";
			this.listViewCertificates.Size = new System.Drawing.Size(422, 493);
			this.listViewCertificates.SmallImageList = this.imageList;
			this.listViewCertificates.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewCertificates.TabIndex = 1;
			this.listViewCertificates.UseCompatibleStateImageBehavior = false;
			this.listViewCertificates.View = System.Windows.Forms.View.Details;
			this.listViewCertificates.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewCertificates_ItemSelectionChanged);
			this.listViewCertificates.DoubleClick += new System.EventHandler(this.listViewCertificates_DoubleClick);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "CER icon.png");
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(360, 532);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Anuluj";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonSubmit
			// 
			this.buttonSubmit.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonSubmit.Location = new System.Drawing.Point(279, 532);
			this.buttonSubmit.Name = "buttonSubmit";
			this.buttonSubmit.Size = new System.Drawing.Size(75, 23);
			this.buttonSubmit.TabIndex = 3;
			this.buttonSubmit.Text = "Zapisz";
			this.buttonSubmit.UseVisualStyleBackColor = true;
			// 
			// labelStore
			// 
			this.labelStore.AutoSize = true;
			this.labelStore.Location = new System.Drawing.Point(8, 13);
			this.labelStore.Name = "labelStore";
			this.labelStore.Size = new System.Drawing.Size(56, 13);
			this.labelStore.TabIndex = 0;
			this.labelStore.Text = "Certyfikaty";
			// 
			// StoreDialog
			// 
			this.AcceptButton = this.buttonSubmit;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(447, 567);
			this.Controls.Add(this.buttonCertificate);
			this.Controls.Add(this.listViewCertificates);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonSubmit);
			this.Controls.Add(this.labelStore);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StoreDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Certyfikaty";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormStore_FormClosing);
			this.Load += new System.EventHandler(this.FormStore_Load);
			this.Shown += new System.EventHandler(this.StoreDialog_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private System.Windows.Forms.ColumnHeader columnHeaderValidTo;
		private System.Windows.Forms.ColumnHeader columnHeaderIssuer;
		private System.Windows.Forms.Button buttonCertificate;
		private System.Windows.Forms.ColumnHeader columnHeaderFriendlyName;
		private System.Windows.Forms.ColumnHeader columnHeaderSubject;
		private System.Windows.Forms.ListView listViewCertificates;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonSubmit;
		private System.Windows.Forms.Label labelStore;
		#endregion
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolTip toolTip;
	}
}
