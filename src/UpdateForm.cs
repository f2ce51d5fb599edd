/*
 * Asks the publisher's server for the newest version when shown, and offers the download when it
 * is newer than this one. Then looks up the licence of the open file in the store: a stored
 * licence becomes licenseData's and the dialog returns No; none returns Yes, so that ViewerForm
 * runs the activation.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Enigma;
using ProtectionContent;

public sealed class UpdateForm : RightToLeftBaseForm
{
  private System.ComponentModel.IContainer components;
  private System.Windows.Forms.Label messageLabel;

  public UpdateForm()
  {
    this.InitializeComponent();
    this.Shown += (sender, e) => this.CheckVersionAndLicense();
  }

  private void CheckVersionAndLicense()
  {
    this.Refresh();
    string version = ProgramEntry.licenseData.GetVersion();
    ApiResponse response = ApiClient.Send(ProgramEntry.productInfo.GetWebsiteUrl() + "/api/version", new ApiRequest(ProgramEntry.productInfo.GetUid(), version));
    float newest;
    if (!float.TryParse(response.Message, NumberStyles.Float, CultureInfo.InvariantCulture, out newest))
      ErrorHandler.ShowInvalidResult();
    if (newest > float.Parse(version, CultureInfo.InvariantCulture))
      ErrorHandler.ShowUpdateAvailable(newest);

    string license = ProgramEntry.licenseStore[ProgramEntry.licenseData.GetLicense().Id];
    if (license != null)
    {
      ProgramEntry.licenseData.SetLicense(AppConfig.FromXml<EnigmaLicense>(license));
      this.DialogResult = DialogResult.No;
    }
    else
      this.DialogResult = DialogResult.Yes;
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    this.messageLabel = new System.Windows.Forms.Label();
    this.SuspendLayout();
    this.messageLabel.Dock = DockStyle.Fill;
    this.messageLabel.Font = new Font("Tahoma", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
    this.messageLabel.Name = "messageLabel";
    this.messageLabel.TabIndex = 0;
    this.messageLabel.Text = "در حال بررسی نسخه جدید ...";
    this.messageLabel.TextAlign = ContentAlignment.MiddleCenter;
    this.AutoScaleDimensions = new SizeF(6f, 13f);
    this.ClientSize = new Size(284, 61);
    this.ControlBox = false;
    this.Controls.Add(this.messageLabel);
    this.Name = "FormUpdate";
    this.Text = "بررسی نسخه";
    this.ResumeLayout(false);
  }
}
