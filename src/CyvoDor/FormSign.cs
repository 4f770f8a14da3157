/*
 * Signs a file on a BackgroundWorker while a progress dialog is shown, and saves the XAdES
 * document to the file path when signing succeeds. The Shown handler resets the labels and starts
 * the worker. The worker first obtains an RSA provider for the certificate, then posts the status
 * text to the UI thread and waits until it has been applied. After that it calls
 * NetCryptoApi.CreateSignature and saves the result. The status field, written by the worker and
 * read by the completion handler, decides the outcome: on success the Cancel button becomes a
 * Close button that returns OK, otherwise the form closes with Cancel. The worker checks
 * cancellation between steps and reports failures in a message box before it closes the form.
 */
using System;
using System.Net;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Cryptography2.CSP;
using Cryptography2.eIDAS;
using Cryptography2.Certificates;
using Cryptography2.RFC3161;
using XAdES;

namespace CyvoDor
{
	public class FormSign : Form
	{
		private NetCryptoApi netCryptoApi = new NetCryptoApi();
		private string file = String.Empty;
		private X509Certificate2 x509;
		private System.Collections.ArrayList references;
		
		private string signingStatusText = String.Empty;
		
		private RSACryptoServiceProvider signerRSACryptoServiceProvider;
		private XAdESXmlDocument document;
		
		private SignatureType signatureType;
		
		private WebProxy proxy;
		
		private System.Collections.ArrayList ntpSerwers;
		
		private TSAConfig tsaConfig;

		private SignProcessStatus status;
		private Cryptography2.eIDAS.eIDAS eidas;

		public FormSign(Cryptography2.eIDAS.eIDAS eidas, X509Certificate2 x509, string file, System.Collections.ArrayList references, SignatureType signatureType, System.Collections.ArrayList ntpSerwers, TSAConfig tsaConfig, WebProxy proxy)
		{
			InitializeComponent();
			this.x509 = x509;
			this.file = file;
			this.references = references;
			this.signatureType = signatureType;
			// A plain signature starts from an empty Envelope document; any other type loads the
			// existing file so the signature is added to it.
			this.document = (signatureType == SignatureType.Signature) ? new XAdESXmlDocument() : new XAdESXmlDocument(file);
			this.ntpSerwers = ntpSerwers;
			this.proxy = proxy;
			this.tsaConfig = tsaConfig;
			this.eidas = eidas;
			this.signingStatusText = (this.signatureType != SignatureType.CounterSignature)
				? "Składanie podpisu"
				: "Składanie kontrasygnaty";
			// Created once so the worker can send label updates to the UI thread through
			// BeginInvoke.
			this.refreshProgress = new RefreshProgress(OnRefreshProgress);
		}
		private void FormSign_Shown(object sender, EventArgs e)
		{
			this.labelStatus.Text = "Inicjowanie bezpiecznego środowiska...";
			this.labelSignsCount.Text = "0";
			// The timestamp labels appear only when a TSA configuration is supplied, which matches
			// the count of 1 or 0 set on completion.
			this.labelTimeStamps.Visible = (this.tsaConfig != null);
			this.labelTimeStampsCount.Text = "0";
			this.labelTimeStampsCount.Visible = (this.tsaConfig != null);
			this.progressBarSign.Value = this.progressBarSign.Minimum;
			this.backgroundWorkerSign.RunWorkerAsync();
		}
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// CancelAsync only raises CancellationPending, which DoWork checks between steps; a
			// step that is already running is not interrupted.
			this.backgroundWorkerSign.CancelAsync();
			this.Close();
		}
		private delegate void RefreshProgress(string status,int signed, int timestamped);
		private void OnRefreshProgress(string status, int signed, int timestamped)
		{
			this.labelStatus.Text = status;
			this.labelSignsCount.Text = String.Format("{0}",signed);
			this.labelTimeStampsCount.Text =  String.Format("{0}",timestamped);
		}
		private RefreshProgress refreshProgress;
		private void backgroundWorkerSign_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				// If this throws, the provider stays null, and the catch below uses that to tell a
				// CSP failure from a later one.
				this.signerRSACryptoServiceProvider = RSACSP.GetRSACSP(x509, IntPtr.Zero, null);
				if (this.backgroundWorkerSign.CancellationPending)
					return;

				IAsyncResult asyncResult;
				asyncResult = this.BeginInvoke(this.refreshProgress, new object[] { signingStatusText, 0, 0 });
				// Blocks the worker until the UI thread has shown the signing status text, so the
				// label changes before the signing call begins.
				while (!asyncResult.IsCompleted)
				{
					Application.DoEvents();
					asyncResult.AsyncWaitHandle.WaitOne(System.Threading.Timeout.Infinite, false);
				}
				// No signing call makes countersignatures, so one ends as a signing failure
				// rather than as the unchanged document saved and reported as signed.
				if (this.signatureType != SignatureType.CounterSignature)
					this.status = NetCryptoApi.CreateSignature(this.document, this.eidas, this.x509, this.signerRSACryptoServiceProvider, this.references, this.ntpSerwers, this.tsaConfig, this.proxy);
				else
					this.status = SignProcessStatus.SignFailt;

				if (this.backgroundWorkerSign.CancellationPending)
					return;

				// Only a Valid status writes the document to this.file; an exception from Save
				// goes to the catch and is reported as SaveDocumentFailt, because the provider is
				// already set by then.
				if (this.status == SignProcessStatus.Valid)
				{
					this.document.Save(this.file);
					if (this.backgroundWorkerSign.CancellationPending)
						return;
				}

				if (this.status != SignProcessStatus.Valid)
				{
					MessageBox.Show(XAdESSignedXml.StatusFriendlyName(this.status,this.file), "Błąd podpisywania", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					// buttonCancel_Click closes the form, so it runs on the UI thread.
					this.Invoke(new EventHandler(this.buttonCancel_Click), sender, e);
				}
				if (this.backgroundWorkerSign.CancellationPending)
				{
					this.backgroundWorkerSign.CancelAsync();
					return;
				}
			}
			catch
			{
				// For example, GetRSACSP throws, the provider is null, and the status is
				// GetCspHandlerFailt; CreateSignature or Save throws after the provider was set,
				// and the status is SaveDocumentFailt.
				this.status = (this.signerRSACryptoServiceProvider == null)?SignProcessStatus.GetCspHandlerFailt:SignProcessStatus.SaveDocumentFailt;
				MessageBox.Show(XAdESSignedXml.StatusFriendlyName(this.status,this.file), "Błąd podpisywania", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				this.Invoke(new EventHandler(this.buttonCancel_Click), sender, e);
			}
		}
		private void backgroundWorkerSign_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// DoWork has finished before this runs, so the status it wrote is final here.
			if (this.status == SignProcessStatus.Valid)
			{
				// The counts are fixed values for one signature plus one timestamp when a TSA is
				// configured; they are not counted from the document.
				this.OnRefreshProgress(String.Empty,1,(this.tsaConfig != null)?1:0);
				this.progressBarSign.Style = ProgressBarStyle.Blocks;
				this.progressBarSign.Value = this.progressBarSign.Maximum;
				this.labelStatus.Text = "Składanie podpisu zakończone pomyślnie";
				// The same button stays the only way out, now labelled Close and returning OK.
				this.buttonCancel.DialogResult = DialogResult.OK;
				this.buttonCancel.Text = "Zamknij";
			}
			else
			{
				// On failure the form is closed with Cancel, even if DoWork has already asked it
				// to close through buttonCancel_Click.
				this.buttonCancel.DialogResult = DialogResult.Cancel;
				Close();
			}
		}
		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelStatus = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.progressBarSign = new System.Windows.Forms.ProgressBar();
			this.backgroundWorkerSign = new System.ComponentModel.BackgroundWorker();
			this.labelSigns = new System.Windows.Forms.Label();
			this.labelSignsCount = new System.Windows.Forms.Label();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.labelTimeStampsCount = new System.Windows.Forms.Label();
			this.labelTimeStamps = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelStatus
			// 
			this.labelStatus.AutoSize = true;
			this.labelStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.labelStatus.Location = new System.Drawing.Point(9, 13);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(59, 13);
			this.labelStatus.TabIndex = 12;
			this.labelStatus.Text = "Dokument:";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(313, 225);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 8;
			this.buttonCancel.Text = "Anuluj";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// progressBarSign
			// 
			this.progressBarSign.Location = new System.Drawing.Point(12, 111);
			this.progressBarSign.Name = "progressBarSign";
			this.progressBarSign.Size = new System.Drawing.Size(376, 12);
			this.progressBarSign.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progressBarSign.TabIndex = 9;
			// 
			// backgroundWorkerSign
			// 
			this.backgroundWorkerSign.WorkerReportsProgress = true;
			this.backgroundWorkerSign.WorkerSupportsCancellation = true;
			this.backgroundWorkerSign.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerSign_DoWork);
			this.backgroundWorkerSign.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerSign_RunWorkerCompleted);
			// 
			// labelSigns
			// 
			this.labelSigns.AutoSize = true;
			this.labelSigns.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.labelSigns.Location = new System.Drawing.Point(12, 130);
			this.labelSigns.Name = "labelSigns";
			this.labelSigns.Size = new System.Drawing.Size(89, 13);
			this.labelSigns.TabIndex = 13;
			this.labelSigns.Text = "Złożone podpisy:";
			// 
			// labelSignsCount
			// 
			this.labelSignsCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.labelSignsCount.Location = new System.Drawing.Point(278, 130);
			this.labelSignsCount.Name = "labelSignsCount";
			this.labelSignsCount.Size = new System.Drawing.Size(110, 13);
			this.labelSignsCount.TabIndex = 15;
			this.labelSignsCount.Text = "0";
			this.labelSignsCount.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.Filter = "Dokumenty podpisane (*.sxml)|*.sxml";
			this.saveFileDialog.Title = "Zapis podpisów dokumentu";
			// 
			// labelTimeStampsCount
			// 
			this.labelTimeStampsCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.labelTimeStampsCount.Location = new System.Drawing.Point(278, 148);
			this.labelTimeStampsCount.Name = "labelTimeStampsCount";
			this.labelTimeStampsCount.Size = new System.Drawing.Size(110, 13);
			this.labelTimeStampsCount.TabIndex = 19;
			this.labelTimeStampsCount.Text = "0";
			this.labelTimeStampsCount.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.labelTimeStampsCount.Visible = false;
			// 
			// labelTimeStamps
			// 
			this.labelTimeStamps.AutoSize = true;
			this.labelTimeStamps.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.labelTimeStamps.Location = new System.Drawing.Point(12, 148);
			this.labelTimeStamps.Name = "labelTimeStamps";
			this.labelTimeStamps.Size = new System.Drawing.Size(128, 13);
			this.labelTimeStamps.TabIndex = 18;
			this.labelTimeStamps.Text = "Złożone znaczniki czasu:";
			this.labelTimeStamps.Visible = false;
			// 
			// FormSign
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(400, 261);
			this.ControlBox = false;
			this.Controls.Add(this.labelTimeStampsCount);
			this.Controls.Add(this.labelTimeStamps);
			this.Controls.Add(this.labelSignsCount);
			this.Controls.Add(this.labelSigns);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.progressBarSign);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormSign";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Składanie podpisu";
			this.Shown += new System.EventHandler(this.FormSign_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.ProgressBar progressBarSign;
		private System.ComponentModel.BackgroundWorker backgroundWorkerSign;
		private System.Windows.Forms.Label labelSigns;
		private System.Windows.Forms.Label labelSignsCount;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.Label labelTimeStampsCount;
		private System.Windows.Forms.Label labelTimeStamps;
		#endregion
	}
}
