/*
 * A dialog for editing a WebProxy's address and network credentials. The constructor copies the
 * proxy into the text boxes, the designer-built buttons close the form with OK or Cancel, and
 * FormClosing keeps the form open on OK while a non-empty address does not parse as an absolute
 * URI.
 */
using System;
using System.Net;
using System.Windows.Forms;

namespace CyvoDor
{
	/// <summary>
	/// Ustawienia serwera proxy sieci lokalnej. The caller reads the three text boxes after
	/// DialogResult.OK; an empty address means no proxy.
	/// </summary>
	public class FormProxy : Form
	{
		#region Styl okien dialogowych - formatka Visual Studio

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Public so the caller can read the entered values straight from the controls.
		/// </summary>
		public TextBox textBoxProxyAddress;
		public TextBox textBoxProxyLogin;
		public TextBox textBoxProxyPassword;
		private Button buttonCancel;
		private Button buttonSubmit;
		private Label labelProxyAddress;
		private Label labelProxyLogin;
		private Label labelProxyPassword;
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
			this.textBoxProxyAddress = new System.Windows.Forms.TextBox();
			this.textBoxProxyLogin = new System.Windows.Forms.TextBox();
			this.textBoxProxyPassword = new System.Windows.Forms.TextBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonSubmit = new System.Windows.Forms.Button();
			this.labelProxyAddress = new System.Windows.Forms.Label();
			this.labelProxyLogin = new System.Windows.Forms.Label();
			this.labelProxyPassword = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// textBoxProxyAddress
			// 
			this.textBoxProxyAddress.Location = new System.Drawing.Point(12, 30);
			this.textBoxProxyAddress.Name = "textBoxProxyAddress";
			this.textBoxProxyAddress.Size = new System.Drawing.Size(331, 20);
			this.textBoxProxyAddress.TabIndex = 1;
			this.toolTip.SetToolTip(this.textBoxProxyAddress, "Adres serwera proxy, np. http://proxy:8080/");
			// 
			// textBoxProxyLogin
			// 
			this.textBoxProxyLogin.Location = new System.Drawing.Point(12, 78);
			this.textBoxProxyLogin.Name = "textBoxProxyLogin";
			this.textBoxProxyLogin.Size = new System.Drawing.Size(331, 20);
			this.textBoxProxyLogin.TabIndex = 3;
			this.toolTip.SetToolTip(this.textBoxProxyLogin, "Nazwa użytkownika serwera proxy");
			// 
			// textBoxProxyPassword
			// 
			this.textBoxProxyPassword.Location = new System.Drawing.Point(12, 126);
			this.textBoxProxyPassword.Name = "textBoxProxyPassword";
			this.textBoxProxyPassword.Size = new System.Drawing.Size(331, 20);
			this.textBoxProxyPassword.TabIndex = 5;
			this.textBoxProxyPassword.UseSystemPasswordChar = true;
			this.toolTip.SetToolTip(this.textBoxProxyPassword, "Hasło użytkownika serwera proxy");
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(268, 155);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "Anuluj";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonSubmit
			// 
			this.buttonSubmit.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonSubmit.Location = new System.Drawing.Point(187, 155);
			this.buttonSubmit.Name = "buttonSubmit";
			this.buttonSubmit.Size = new System.Drawing.Size(75, 23);
			this.buttonSubmit.TabIndex = 6;
			this.buttonSubmit.Text = "Zapisz";
			this.buttonSubmit.UseVisualStyleBackColor = true;
			// 
			// labelProxyAddress
			// 
			this.labelProxyAddress.AutoSize = true;
			this.labelProxyAddress.Location = new System.Drawing.Point(9, 13);
			this.labelProxyAddress.Name = "labelProxyAddress";
			this.labelProxyAddress.Size = new System.Drawing.Size(34, 13);
			this.labelProxyAddress.TabIndex = 0;
			this.labelProxyAddress.Text = "Adres";
			// 
			// labelProxyLogin
			// 
			this.labelProxyLogin.AutoSize = true;
			this.labelProxyLogin.Location = new System.Drawing.Point(9, 61);
			this.labelProxyLogin.Name = "labelProxyLogin";
			this.labelProxyLogin.Size = new System.Drawing.Size(62, 13);
			this.labelProxyLogin.TabIndex = 2;
			this.labelProxyLogin.Text = "Użytkownik";
			// 
			// labelProxyPassword
			// 
			this.labelProxyPassword.AutoSize = true;
			this.labelProxyPassword.Location = new System.Drawing.Point(9, 109);
			this.labelProxyPassword.Name = "labelProxyPassword";
			this.labelProxyPassword.Size = new System.Drawing.Size(36, 13);
			this.labelProxyPassword.TabIndex = 4;
			this.labelProxyPassword.Text = "Hasło";
			// 
			// FormProxy
			// 
			this.AcceptButton = this.buttonSubmit;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(355, 191);
			this.Controls.Add(this.textBoxProxyAddress);
			this.Controls.Add(this.textBoxProxyLogin);
			this.Controls.Add(this.textBoxProxyPassword);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonSubmit);
			this.Controls.Add(this.labelProxyAddress);
			this.Controls.Add(this.labelProxyLogin);
			this.Controls.Add(this.labelProxyPassword);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormProxy";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Ustawienia serwera proxy";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormProxy_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		#region Formatka okna - inicjalizacja
		public FormProxy(WebProxy proxy)
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

			// A null proxy, or one with no address, leaves the address box at its empty default.
			if (proxy != null && proxy.Address != null)
				this.textBoxProxyAddress.Text = proxy.Address.AbsoluteUri;
			// Credentials of any other type than NetworkCredential give null through the as cast,
			// so login and password stay empty.
			NetworkCredential credential = proxy != null ? proxy.Credentials as NetworkCredential : null;
			if (credential != null)
			{
				this.textBoxProxyLogin.Text = credential.UserName;
				// UseSystemPasswordChar only masks the box; its Text still holds the plain
				// password.
				this.textBoxProxyPassword.Text = credential.Password;
			}
		}
		#endregion

		#region Formatka okna - zdarzenia
		private void FormProxy_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The caller makes a Uri of a non-empty address, so only one it can make may leave.
			Uri uri;
			// Cancel skips the check, so the user can always leave without fixing a bad address.
			if (this.DialogResult == DialogResult.OK && this.textBoxProxyAddress.Text != string.Empty &&
				!Uri.TryCreate(this.textBoxProxyAddress.Text, UriKind.Absolute, out uri))
			{
				MessageBox.Show("Niepoprawny adres serwera proxy.\nInformacja nie może być zapisana.", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				// Cancelling the close keeps the dialog and the typed text, so the user can
				// correct it.
				e.Cancel = true;
			}
		}
		#endregion
	}
}
