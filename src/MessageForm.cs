/*
 * A small right-to-left dialog with two labels and two buttons whose texts and click actions come
 * from the caller. The constructor overwrites the placeholder texts that InitializeComponent sets.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class MessageForm : RightToLeftBaseForm
{
  private System.ComponentModel.IContainer components;
  private System.Windows.Forms.Label firstLabel;
  private System.Windows.Forms.Label secondLabel;
  private System.Windows.Forms.Button firstButton;
  private System.Windows.Forms.Button secondButton;

  public MessageForm(string title, string text1, string text2, string button1Text, Action button1Action, string button2Text, Action button2Action)
  {
    this.InitializeComponent();
    this.Text = title;
    this.firstLabel.Text = text1;
    this.secondLabel.Text = text2;
    this.firstButton.Text = button1Text;
    this.secondButton.Text = button2Text;
    // Neither button closes the form itself, so the dialog stays open until an action ends it or
    // the user closes the window. A null action makes the click do nothing.
    this.firstButton.Click += (sender, e) => button1Action?.Invoke();
    this.secondButton.Click += (sender, e) => button2Action?.Invoke();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    this.firstLabel = new System.Windows.Forms.Label();
    this.secondLabel = new System.Windows.Forms.Label();
    this.firstButton = new System.Windows.Forms.Button();
    this.secondButton = new System.Windows.Forms.Button();
    this.SuspendLayout();
    this.firstLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
    this.firstLabel.Font = new Font("Tahoma", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
    this.firstLabel.Location = new Point(12, 10);
    this.firstLabel.Name = "label1";
    this.firstLabel.Size = new Size(310, 25);
    this.firstLabel.TabIndex = 1;
    this.firstLabel.Text = "امکان ارتباط با سرور نمی باشد.";
    this.firstLabel.TextAlign = ContentAlignment.MiddleLeft;
    this.secondLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
    this.secondLabel.Font = new Font("Tahoma", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
    this.secondLabel.Location = new Point(12, 36);
    this.secondLabel.Name = "label2";
    this.secondLabel.Size = new Size(310, 23);
    this.secondLabel.TabIndex = 1;
    this.secondLabel.Text = "لطفا فیلتر شکن خود را بسته و مجدد سعی نمایید.";
    this.secondLabel.TextAlign = ContentAlignment.MiddleLeft;
    this.firstButton.Font = new Font("Tahoma", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
    this.firstButton.Location = new Point(15, 75);
    this.firstButton.Name = "button1";
    this.firstButton.Size = new Size(109, 25);
    this.firstButton.TabIndex = 0;
    this.firstButton.Text = "سعی مجدد";
    this.firstButton.UseVisualStyleBackColor = true;
    this.secondButton.Font = new Font("Tahoma", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
    this.secondButton.Location = new Point(213, 75);
    this.secondButton.Name = "button2";
    this.secondButton.Size = new Size(109, 25);
    this.secondButton.TabIndex = 1;
    this.secondButton.Text = "راهنمایی";
    this.secondButton.UseVisualStyleBackColor = true;
    this.AutoScaleDimensions = new SizeF(6f, 13f);
    this.ClientSize = new Size(334, 113);
    this.Controls.Add(this.secondButton);
    this.Controls.Add(this.firstButton);
    this.Controls.Add(this.secondLabel);
    this.Controls.Add(this.firstLabel);
    this.Name = "FormMessage";
    this.Text = "خطا";
    this.ResumeLayout(false);
  }
}
