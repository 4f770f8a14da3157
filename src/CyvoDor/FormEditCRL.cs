/*
 * A dialog for entering or editing a CRL distribution point's name and address, checked against
 * the other entries of a ListView before it can close with OK. The caller passes the item index,
 * the list's items and the current values. The FormClosing handler cancels the close with a
 * message when a field is empty, when the address fails FileIO.ValidUrl, or when another row has
 * the same name or address. TsaComboBoxItem pairs display text with an arbitrary tag for list
 * controls.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace CyvoDor
{
	/// <summary>
	/// ToString returns the text, which is what ComboBox and ListBox display for plain objects.
	/// </summary>
	class TsaComboBoxItem
	{
		private string content;
		public string Content 
		{
			get { return content; }
			set { content = value; }
		}

		private object tag;
		public object Tag 
		{
			get { return tag; }
			set { tag = value; }
		}

		public TsaComboBoxItem(string content, object tag)
		{
			this.content = content;
			this.tag = tag;
		}

		public override string ToString()
		{
			return this.content;
		}
	}

	public class FormEditCRL : Form
	{
		/// <summary>
		/// The row of the entry being edited, which the duplicate check skips.
		/// </summary>
		int itemIndex;
		public int ItemIndex 
		{
			get { return itemIndex; }
			set { itemIndex = value; }
		}

		/// <summary>
		/// The items of the list the entry belongs to; sub-item 0 holds the name and sub-item 1 the
		/// address.
		/// </summary>
		private ListView.ListViewItemCollection listViewItems;
		public ListView.ListViewItemCollection ListViewItems 
		{
			get { return listViewItems; }
			set { listViewItems = value; }
		}
		
		#region Styl okien dialogowych - formatka Visual Studio

		private System.ComponentModel.IContainer components;
		public TextBox textBoxCRLURL;
		public TextBox textBoxCRLName;
		private Button buttonCancel;
		private Button buttonSubmit;
		private Label labelCRLURL;
		private Label labelCRLName;
		private ToolTip toolTip;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.textBoxCRLURL = new System.Windows.Forms.TextBox();
			this.textBoxCRLName = new System.Windows.Forms.TextBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonSubmit = new System.Windows.Forms.Button();
			this.labelCRLURL = new System.Windows.Forms.Label();
			this.labelCRLName = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// textBoxCRLURL
			// 
			this.textBoxCRLURL.Location = new System.Drawing.Point(12, 78);
			this.textBoxCRLURL.Name = "textBoxCRLURL";
			this.textBoxCRLURL.Size = new System.Drawing.Size(331, 20);
			this.textBoxCRLURL.TabIndex = 3;
			this.toolTip.SetToolTip(this.textBoxCRLURL, "Adres punktu dystrybucji crl");
			// 
			// textBoxCRLName
			// 
			this.textBoxCRLName.Location = new System.Drawing.Point(12, 30);
			this.textBoxCRLName.Name = "textBoxCRLName";
			this.textBoxCRLName.Size = new System.Drawing.Size(331, 20);
			this.textBoxCRLName.TabIndex = 1;
			this.toolTip.SetToolTip(this.textBoxCRLName, "Nazwa punktu dystrybucji crl");
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(268, 107);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Anuluj";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonSubmit
			// 
			this.buttonSubmit.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonSubmit.Location = new System.Drawing.Point(187, 107);
			this.buttonSubmit.Name = "buttonSubmit";
			this.buttonSubmit.Size = new System.Drawing.Size(75, 23);
			this.buttonSubmit.TabIndex = 4;
			this.buttonSubmit.Text = "Zapisz";
			this.buttonSubmit.UseVisualStyleBackColor = true;
			// 
			// labelCRLURL
			// 
			this.labelCRLURL.AutoSize = true;
			this.labelCRLURL.Location = new System.Drawing.Point(9, 61);
			this.labelCRLURL.Name = "labelCRLURL";
			this.labelCRLURL.Size = new System.Drawing.Size(34, 13);
			this.labelCRLURL.TabIndex = 2;
			this.labelCRLURL.Text = "Adres";
			// 
			// labelCRLName
			// 
			this.labelCRLName.AutoSize = true;
			this.labelCRLName.Location = new System.Drawing.Point(9, 13);
			this.labelCRLName.Name = "labelCRLName";
			this.labelCRLName.Size = new System.Drawing.Size(40, 13);
			this.labelCRLName.TabIndex = 0;
			this.labelCRLName.Text = "Nazwa";
			// 
			// FormEditCRL
			// 
			this.AcceptButton = this.buttonSubmit;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(355, 143);
			this.Controls.Add(this.textBoxCRLURL);
			this.Controls.Add(this.textBoxCRLName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonSubmit);
			this.Controls.Add(this.labelCRLURL);
			this.Controls.Add(this.labelCRLName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormEditCRL";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edycja punktu dystrybucji crl";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormEditCRL_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		
		#region Formatka okna - inicjalizacja
		/// <summary>
		/// The list is kept by reference, so the duplicate check sees the rows as they are when the
		/// dialog closes.
		/// </summary>
		public FormEditCRL(int index, ListView.ListViewItemCollection items, string strCRLName, string strCRLURL)
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

			this.itemIndex = index;
			this.listViewItems = items;
			this.textBoxCRLName.Text = strCRLName;
			this.textBoxCRLURL.Text = strCRLURL;
		}
		#endregion
		
		#region Formatka okna - zdarzenia
		private void FormEditCRL_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Validation runs only for OK; any other dialog result closes without checks.
			if (this.DialogResult == DialogResult.OK) 
			{
				// Setting e.Cancel keeps the dialog open so the user can correct the fields.
				if (this.textBoxCRLName.Text.ToUpper().Trim() == string.Empty || this.textBoxCRLURL.Text.ToUpper().Trim() == string.Empty)
				{
					MessageBox.Show("Brak wszystkich parametrów opisujących punkt dyskrybucji crl.\nInformacja nie może być zapisana.", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					e.Cancel = true;
					return;
				}

				if (FileIO.ValidUrl(this.textBoxCRLURL.Text))
				{
					for (int i=0;i<this.listViewItems.Count;i++) 
					{
						if(i!=itemIndex) 
						{
							// The comparison ignores case and surrounding spaces, and a match on
							// either the name or the address alone blocks saving.
							if (this.ListViewItems[i].SubItems[0].Text.ToUpper().Trim() == this.textBoxCRLName.Text.ToUpper().Trim() ||
								this.ListViewItems[i].SubItems[1].Text.ToUpper().Trim() == this.textBoxCRLURL.Text.ToUpper().Trim())
							{
								MessageBox.Show("Punkt dystrybucji crl o podanej nazwie lub adresie jest już na liście.\nInformacja nie może być zapisana.", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
								e.Cancel = true;
								return;
							}
						}
					}
				}
				else 
				{
					MessageBox.Show("Niepoprawny adres punkt dystrybucji crl.\nInformacja nie może być zapisana.", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					e.Cancel = true;
					return;
				}
			}
			
		}
		#endregion
	}
}
