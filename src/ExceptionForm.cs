/*
 * Shows an exception's message and stack trace in a fixed dialog, filling two labels once the
 * designer layout is built.
 */
using System;
using System.Windows.Forms;

public sealed class ExceptionForm : Form
{
    private System.ComponentModel.IContainer components;
    private Label label1;
    private Label labelMessage;
    private Label labelStack;
    private Button buttonCopy;

    public ExceptionForm(string pMessage, string pStackTrace)
    {
        // Must run before the labels are set, because it creates them.
        InitializeComponent();

        this.labelMessage.Text = pMessage;
        this.labelStack.Text = pStackTrace;
    }

    private void buttonCopy_Click(object sender, EventArgs e)
    {
        Clipboard.SetText(this.labelMessage.Text + Environment.NewLine + this.labelStack.Text);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.label1 = new System.Windows.Forms.Label();
        this.labelMessage = new System.Windows.Forms.Label();
        this.labelStack = new System.Windows.Forms.Label();
        this.buttonCopy = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(12, 9);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(53, 13);
        this.label1.TabIndex = 0;
        this.label1.Text = "Message:";
        // 
        // labelMessage
        // 
        this.labelMessage.AutoSize = true;
        this.labelMessage.Location = new System.Drawing.Point(71, 9);
        this.labelMessage.Name = "labelMessage";
        this.labelMessage.Size = new System.Drawing.Size(10, 13);
        this.labelMessage.TabIndex = 0;
        this.labelMessage.Text = "-";
        // 
        // labelStack
        // 
        this.labelStack.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
        this.labelStack.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.labelStack.Location = new System.Drawing.Point(12, 34);
        this.labelStack.Name = "labelStack";
        this.labelStack.Size = new System.Drawing.Size(560, 181);
        this.labelStack.TabIndex = 0;
        // 
        // buttonCopy
        // 
        this.buttonCopy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.buttonCopy.Location = new System.Drawing.Point(12, 226);
        this.buttonCopy.Name = "buttonCopy";
        this.buttonCopy.Size = new System.Drawing.Size(75, 23);
        this.buttonCopy.TabIndex = 1;
        this.buttonCopy.Text = "Copy";
        this.buttonCopy.UseVisualStyleBackColor = true;
        this.buttonCopy.Click += new System.EventHandler(this.buttonCopy_Click);
        // 
        // ExceptionForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(584, 261);
        this.Controls.Add(this.buttonCopy);
        this.Controls.Add(this.labelMessage);
        this.Controls.Add(this.labelStack);
        this.Controls.Add(this.label1);
        this.Name = "FormException";
        this.ShowIcon = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Exception";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
