/*
 * Runs the update and activation dialogs, then builds a window that unpacks the licensed file into
 * memory and shows it in a PdfViewer. Printing, dialogs, context menus and the Ctrl+P, Ctrl+A and
 * Ctrl+C shortcuts are blocked. All settings come from ProgramEntry.productInfo and
 * ProgramEntry.licenseData, which must be filled before the form is constructed. A background
 * thread waits for the form to become visible, then a 250 ms timer keeps setting the monitor
 * display affinity and exits the process if it does not hold. Links in the document are opened
 * only for http and https addresses.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Foxit.PDF.Viewer;
using System.Drawing;
using System.Threading;
using System.Timers;
using System.Diagnostics;
using System.IO;
using Enigma;

public sealed class ViewerForm : Form
{
    private PdfViewer axPdfViewer;
    private System.ComponentModel.IContainer components;

    public ViewerForm()
    {
        // Lets the timer callback, which runs on another thread, read Handle and Visible without
        // cross-thread exceptions.
        CheckForIllegalCrossThreadCalls = false;

        UpdateForm oUpdate = new UpdateForm();
        // Activation runs only when the update dialog returns Yes. Any other result skips
        // activation and goes straight on to build the viewer.
        if (oUpdate.ShowDialog() == DialogResult.Yes)
        {
            SerialActivationForm oActivation = new SerialActivationForm();
            if (oActivation.ShowDialog() != DialogResult.Yes)
            {
                // Declining activation ends the process before the window is built.
                Environment.Exit(0);
            }
        }

        // Started before the form is shown. The thread polls Visible itself and waits for the form
        // to appear.
        new Thread(ReverseSnapShotHook).Start();

        this.SuspendLayout();

        this.Icon = ProgramEntry.AppIcon;
        this.AutoScaleMode = AutoScaleMode.Font;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.RightToLeftLayout = ProgramEntry.productInfo.GetRightToLeft();
        this.StartPosition = FormStartPosition.CenterScreen;
        this.RightToLeft = ProgramEntry.productInfo.GetRightToLeft()
            ? System.Windows.Forms.RightToLeft.Yes
            : System.Windows.Forms.RightToLeft.No;
        this.ClientSize = new System.Drawing.Size(ProgramEntry.productInfo.GetFormWidth(), ProgramEntry.productInfo.GetFormHeight());
        // The title is the file name of the content path plus the form name: for example,
        // "C:\x\book.pdf" gives "book.pdf - " followed by the product's form name.
        this.Text = Path.GetFileName(ProgramEntry.licenseData.GetPath()) + " - " + ProgramEntry.productInfo.GetFormName();

        ContentMode fileType = ProgramEntry.licenseData.GetContentType();
        // Only PDF content is handled. Any other mode throws from the constructor, so the form is
        // never shown.
        if (fileType == ContentMode.Pdf)
        {
            LoadPdf();
        }
        else
            throw new Exception("Content Type not supported!");
        
        this.ResumeLayout(false);
    }
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        // Tests the Control bit and the key code, so extra modifiers such as Shift still match.
        // Returning true swallows the key so the viewer never receives it.
        if ((keyData & Keys.Control) == Keys.Control && (keyData & Keys.KeyCode) == Keys.P)
        {
            return true;
        }
        else if ((keyData & Keys.Control) == Keys.Control && (keyData & Keys.KeyCode) == Keys.A)
        {
            return true;
        }
        else if ((keyData & Keys.Control) == Keys.Control && (keyData & Keys.KeyCode) == Keys.C)
        {
            return true;
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void LoadPdf()
    {
        this.axPdfViewer = new PdfViewer();
        this.axPdfViewer.Dock = System.Windows.Forms.DockStyle.Fill;

        // Hides toolbar items by position (0-3 and 12-14), so this depends on the order of the
        // PdfViewer's own toolbar.
        this.axPdfViewer.ToolStrip.Items[0].Visible = false;
        this.axPdfViewer.ToolStrip.Items[1].Visible = false;
        this.axPdfViewer.ToolStrip.Items[2].Visible = false;
        this.axPdfViewer.ToolStrip.Items[3].Visible = false;
        this.axPdfViewer.ToolStrip.Items[12].Visible = false;
        this.axPdfViewer.ToolStrip.Items[13].Visible = false;
        this.axPdfViewer.ToolStrip.Items[14].Visible = false;

        axPdfViewer.LinkClicked += new LinkClickEventHandler(OnLinkClicked);

        // Cancelling these four events stops the viewer's own dialogs, its right-click menu, and
        // both per-page and whole-document printing.
        axPdfViewer.DialogShowing += (sender, args) => args.Cancel = true;
        axPdfViewer.ContextMenuShowing += (sender, args) => args.Cancel = true;
        axPdfViewer.PagePrinting += (sender, args) => args.CancelPrintingPage = true;
        axPdfViewer.DocumentPrinting += (sender, args) => args.CancelPrinting = true;

        // Compares the extension without its dot, lowercased, to the product's extension:
        // "Book.ABC" gives "abc". A path with no extension makes Substring(1) throw.
        if (Path.GetExtension(ProgramEntry.licenseData.GetPath()).ToLower().Substring(1)
            .Equals(ProgramEntry.productInfo.GetExtension()))
        {
            MemoryStream memoryStream = new MemoryStream();

            // The license's Keys string is Base64. Its decoded bytes are the key that UnpackFile
            // uses, with memoryStream as the output.
            byte[] keypdf = Convert.FromBase64String(ProgramEntry.licenseData.GetLicense().Keys);
            int unpackResult = SecureFileLoader.UnpackFile(ProgramEntry.licenseData.GetPath(), memoryStream, keypdf);
            // UnpackFile's return values -1 and -2 each lead to their own error message.
            if (unpackResult == -1)
            {
                ErrorHandler.ShowCorruptFile();
            }
            if (unpackResult == -2)
            {
                ErrorHandler.ShowDisplayError();
            }

            // The stream is handed to the viewer's PdfDocument and is not disposed here.
            axPdfViewer.Open(new PdfDocument(memoryStream));
        }
        else
            ErrorHandler.ShowUnsupportedType();

        this.Controls.Add(this.axPdfViewer);
    }

    private void ReverseSnapShotHook()
    {
        // Waits in 100 ms steps until the form is shown, so the timer starts only once the window
        // exists.
        while (!this.Visible)
        {
            Thread.Sleep(100);
        }

        // Records the leading bytes of user32's GetWindowDisplayAffinity, so a patched function
        // fails the tick below.
        MemoryPatchChecker oPatchChecker = new MemoryPatchChecker(
            NativeMethods.GetModuleHandle("user32.dll"), "GetWindowDisplayAffinity");

        // https://docs.microsoft.com/en-us/dotnet/api/system.timers.timer
        System.Timers.Timer oTimer = new System.Timers.Timer(250);
        // Elapsed fires on a thread-pool thread every 250 ms. Each tick re-applies WDA_MONITOR and
        // reads the affinity back to confirm it took.
        oTimer.Elapsed += new ElapsedEventHandler((source, e) =>
        {
            // Skips ticks while the form is not visible.
            if (!this.Visible)
                return;

            NativeMethods.SetWindowDisplayAffinity(
                this.Handle, NativeMethods.ScreenFlag.WDA_MONITOR);
            if (NativeMethods.GetWindowDisplayAffinity(this.Handle) !=
                NativeMethods.ScreenFlag.WDA_MONITOR || oPatchChecker.IsModified())
            {
                // Stopped before the message box, so further ticks do not raise more boxes while
                // it waits. The process then exits with code -2000.
                oTimer.Stop();

                MessageBoxHelper.ShowError("Invalid Screen!");
                Environment.Exit(-2000);
            }
        });
        oTimer.Start();
    }

    /// <summary>
    /// Cancels the viewer's own link handling and passes the link's URI path on. args is read
    /// dynamically, so a missing Cancel or Action.URIpath member throws at run time.
    /// </summary>
    private void OnLinkClicked(object sender, object args)
    {
        ((dynamic)args).Cancel = true;
        OpenLinkLocation(((dynamic)args).Action.URIpath);
    }

    private void OpenLinkLocation(string location)
    {
        // Only http and https links, matched case-insensitively, are opened. Anything else, such
        // as a file or mailto link, is ignored.
        if (location.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
            location.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            ProcessStartInfo psi = new ProcessStartInfo()
            {
                FileName = location,
                UseShellExecute = true
            };

            try
            {
                // With UseShellExecute, the address goes to the system's default handler for that
                // scheme.
                Process.Start(psi);
            }
            catch
            {
                /* Do nothing if the link cannot be navigated. */
            }
        }
    }
}
