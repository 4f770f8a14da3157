namespace CyvoDor
{
  partial class FormCrlRefresh
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose (bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent ()
    {
      this.buttonCancel = new System.Windows.Forms.Button();
      this.progressBarCrlRefresh = new System.Windows.Forms.ProgressBar();
      this.backgroundWorkerCrlRefresh = new System.ComponentModel.BackgroundWorker();
      this.labelFriendlyNameValue = new System.Windows.Forms.Label();
      this.checkBoxCloseAfter = new System.Windows.Forms.CheckBox();
      this.labelFriendlyName = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(313, 225);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 0;
      this.buttonCancel.Text = "Anuluj";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // progressBarCrlRefresh
      // 
      this.progressBarCrlRefresh.Location = new System.Drawing.Point(12, 111);
      this.progressBarCrlRefresh.Name = "progressBarCrlRefresh";
      this.progressBarCrlRefresh.Size = new System.Drawing.Size(376, 12);
      this.progressBarCrlRefresh.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
      this.progressBarCrlRefresh.TabIndex = 1;
      // 
      // backgroundWorkerCrlRefresh
      // 
      this.backgroundWorkerCrlRefresh.WorkerReportsProgress = true;
      this.backgroundWorkerCrlRefresh.WorkerSupportsCancellation = true;
      this.backgroundWorkerCrlRefresh.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerCrlRefresh_DoWork);
      this.backgroundWorkerCrlRefresh.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerCrlRefresh_RunWorkerCompleted);
      // 
      // labelFriendlyNameValue
      // 
      this.labelFriendlyNameValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.labelFriendlyNameValue.Location = new System.Drawing.Point(29, 30);
      this.labelFriendlyNameValue.Name = "labelFriendlyNameValue";
      this.labelFriendlyNameValue.Size = new System.Drawing.Size(359, 73);
      this.labelFriendlyNameValue.TabIndex = 4;
      this.labelFriendlyNameValue.Text = "Przyjazna nazwa punktu dystrybucji crl";
      // 
      // checkBoxCloseAfter
      // 
      this.checkBoxCloseAfter.AutoSize = true;
      this.checkBoxCloseAfter.Location = new System.Drawing.Point(12, 184);
      this.checkBoxCloseAfter.Name = "checkBoxCloseAfter";
      this.checkBoxCloseAfter.Size = new System.Drawing.Size(294, 17);
      this.checkBoxCloseAfter.TabIndex = 6;
      this.checkBoxCloseAfter.Text = "Zamknij automatycznie okno po zakończeniu aktualizacji";
      this.checkBoxCloseAfter.UseVisualStyleBackColor = true;
      // 
      // labelFriendlyName
      // 
      this.labelFriendlyName.AutoSize = true;
      this.labelFriendlyName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.labelFriendlyName.Location = new System.Drawing.Point(9, 13);
      this.labelFriendlyName.Name = "labelFriendlyName";
      this.labelFriendlyName.Size = new System.Drawing.Size(101, 13);
      this.labelFriendlyName.TabIndex = 7;
      this.labelFriendlyName.Text = "Aktualizowany TSL:";
      // 
      // FormCrlRefresh
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(400, 261);
      this.ControlBox = false;
      this.Controls.Add(this.labelFriendlyName);
      this.Controls.Add(this.checkBoxCloseAfter);
      this.Controls.Add(this.labelFriendlyNameValue);
      this.Controls.Add(this.progressBarCrlRefresh);
      this.Controls.Add(this.buttonCancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "FormCrlRefresh";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Aktualizacja TSL";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormCrlRefreshProgress_FormClosing);
      this.Shown += new System.EventHandler(this.FormCrlRefreshProgress_Shown);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.ProgressBar progressBarCrlRefresh;
    private System.Windows.Forms.Label labelFriendlyNameValue;
    private System.Windows.Forms.CheckBox checkBoxCloseAfter;
    private System.Windows.Forms.Label labelFriendlyName;
    private System.ComponentModel.BackgroundWorker backgroundWorkerCrlRefresh;
  }
}
