/*
 * Asks for the serial of the open file and sends it, with the file's Id, hash and product id and
 * this machine's fingerprint, to the publisher's server. A ResultCode answer is shown and the
 * dialog stays open for another try; a licence answer is stored under the file's Id, becomes
 * licenseData's, and the dialog returns Yes. The exit button and closing return any other result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Enigma;
using ProtectionContent;

public sealed class SerialActivationForm : RightToLeftBaseForm
{
  private System.ComponentModel.IContainer components;
  private System.Windows.Forms.Label serialLabel;
  private System.Windows.Forms.TextBox serialTextBox;
  private System.Windows.Forms.Button activateButton;
  private System.Windows.Forms.Button exitButton;

  public SerialActivationForm()
  {
    this.InitializeComponent();
  }

  private void activateButton_Click(object sender, EventArgs e)
  {
    // Trim makes a serial of only spaces count as empty, so the user is asked again and no request
    // goes out.
    string serial = this.serialTextBox.Text.Trim();
    if (serial.Length == 0)
    {
      MessageBoxHelper.ShowError("لطفا سریال را وارد کنید.");
      return;
    }
    EnigmaLicense fileLicense = ProgramEntry.licenseData.GetLicense();
    License license = new License()
    {
      Id = fileLicense.Id,
      Hash = fileLicense.HashEncrypted,
      Serial = serial,
      SysInfo = SystemInfoCollector.CollectSystemInfo(),
      ProductId = fileLicense.ProductId
    };
    // The licence goes as JSON, then GZip and Base64 through CompressToBase64, inside an
    // ApiRequest with the Uid. Send deals with an unreachable server or a bad answer through
    // ErrorHandler before Message is read here.
    ApiResponse response = ApiClient.Send(ProgramEntry.productInfo.GetWebsiteUrl() + "/api/activate", new ApiRequest(ProgramEntry.productInfo.GetUid(), ApiClient.ToJson(license).CompressToBase64()));
    string answer = response.Message.DecompressFromBase64();
    // The decompressed answer is either a ResultCode name, which leaves the dialog open for
    // another try, or licence XML; Enum.IsDefined matches the name with case.
    if (Enum.IsDefined(typeof (ResultCode), answer))
    {
      MessageBoxHelper.ShowError("فعال سازی انجام نشد: " + answer);
      return;
    }
    // Parsing comes before the store write, so an answer that is not valid licence XML throws
    // before anything is saved.
    EnigmaLicense activated = AppConfig.FromXml<EnigmaLicense>(answer);
    ProgramEntry.licenseStore[fileLicense.Id] = answer;
    ProgramEntry.licenseData.SetLicense(activated);
    this.DialogResult = DialogResult.Yes;
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }

  /// <summary>
  /// AcceptButton makes Enter click activate, and CancelButton, with the exit button's Cancel
  /// result, lets Escape close the dialog.
  /// </summary>
  private void InitializeComponent()
  {
    this.serialLabel = new System.Windows.Forms.Label();
    this.serialTextBox = new System.Windows.Forms.TextBox();
    this.activateButton = new System.Windows.Forms.Button();
    this.exitButton = new System.Windows.Forms.Button();
    this.SuspendLayout();
    this.serialLabel.Font = new Font("Tahoma", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
    this.serialLabel.Location = new Point(12, 10);
    this.serialLabel.Name = "serialLabel";
    this.serialLabel.Size = new Size(310, 23);
    this.serialLabel.TabIndex = 3;
    this.serialLabel.Text = "لطفا سریال خود را وارد کنید:";
    this.serialLabel.TextAlign = ContentAlignment.MiddleLeft;
    this.serialTextBox.Font = new Font("Tahoma", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
    this.serialTextBox.Location = new Point(15, 38);
    this.serialTextBox.Name = "serialTextBox";
    this.serialTextBox.Size = new Size(307, 22);
    this.serialTextBox.TabIndex = 0;
    this.activateButton.Font = new Font("Tahoma", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
    this.activateButton.Location = new Point(15, 75);
    this.activateButton.Name = "activateButton";
    this.activateButton.Size = new Size(109, 25);
    this.activateButton.TabIndex = 1;
    this.activateButton.Text = "فعال سازی";
    this.activateButton.UseVisualStyleBackColor = true;
    this.activateButton.Click += new EventHandler(this.activateButton_Click);
    this.exitButton.DialogResult = DialogResult.Cancel;
    this.exitButton.Font = new Font("Tahoma", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
    this.exitButton.Location = new Point(213, 75);
    this.exitButton.Name = "exitButton";
    this.exitButton.Size = new Size(109, 25);
    this.exitButton.TabIndex = 2;
    this.exitButton.Text = "خروج";
    this.exitButton.UseVisualStyleBackColor = true;
    this.AcceptButton = (IButtonControl) this.activateButton;
    this.AutoScaleDimensions = new SizeF(6f, 13f);
    this.CancelButton = (IButtonControl) this.exitButton;
    this.ClientSize = new Size(334, 113);
    this.Controls.Add(this.exitButton);
    this.Controls.Add(this.activateButton);
    this.Controls.Add(this.serialTextBox);
    this.Controls.Add(this.serialLabel);
    this.Name = "FormSerialActivation";
    this.Text = "فعال سازی";
    this.ResumeLayout(false);
    this.PerformLayout();
  }
}
