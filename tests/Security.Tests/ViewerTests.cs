// The viewer window in this process, as the start joins it: a licence in the store, the file's
// header in licenseData, the update check against the test's server, then ViewerForm.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Foxit.PDF.Viewer;
using Xunit;

/// <summary>
/// Runs ViewerForm in the test thread itself. Each test gets its own folder and its own server
/// answering 1.0 on the product's address.
/// </summary>
public class ViewerTests : IDisposable
{
  /// <summary>
  /// The AES-256 key, bytes 1 to 32, that Licensed packs files under and puts in their licences;
  /// FileErrorTests and ChildTests pack with it too.
  /// </summary>
  internal static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte) i).ToArray();
  private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
  private readonly TestServer server = new TestServer("1.0");
  private ViewerForm form;

  public ViewerTests() => Directory.CreateDirectory(folder);

  public void Dispose()
  {
    // The form is closed first, then the server stops and the folder is deleted.
    form?.Close();
    server.Dispose();
    Directory.Delete(folder, true);
  }

  /// <summary>Packs the PDF as a licensed file of that name.</summary>
  internal static string Licensed(string folder, string name, byte[] pdf)
  {
    Guid id = Guid.NewGuid();
    // The licence is stored under the new id before packing, so loading the file finds its key.
    ProgramEntry.licenseStore[id.ToString()] = Packed.LicenseXml(id, Key);
    return Packed.Pack(Path.Combine(folder, name), pdf, Key, id);
  }

  private PdfViewer Open(params string[] pages)
  {
    // LoadFile readies the packed file and ViewerForm is then shown. The 300 ms pump lets the
    // pages lay out before the single PdfViewer is looked up.
    ProgramEntry.LoadFile(Licensed(folder, "book.sec", Packed.Pdf(pages)));
    form = new ViewerForm();
    form.Show();
    Pump(300);
    return Descendants(form).OfType<PdfViewer>().Single();
  }

  private static void Pump(int milliseconds)
  {
    // Processes pending window messages for the given time, because no Application.Run loop runs
    // in the test thread.
    for (Stopwatch watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < milliseconds; Thread.Sleep(20))
      Application.DoEvents();
  }

  /// <summary>
  /// Walks the control tree depth first, yielding each control before its own children.
  /// </summary>
  private static IEnumerable<Control> Descendants(Control control) =>
    control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));

  [Fact]
  public void PackedPdfOfTwoPagesShowsBothPages()
  {
    PdfViewer viewer = Open("First page text", "Second page text");

    Assert.Equal("book.sec - " + ProgramEntry.productInfo.GetFormName(), form.Text);
    // Each page's text is expected as a Label somewhere inside the viewer.
    List<string> texts = Descendants(viewer).OfType<Label>().Select(label => label.Text).ToList();
    Assert.Contains("First page text", texts);
    Assert.Contains("Second page text", texts);
  }

  [Fact]
  public void PrintingMenusDialogsAndShortcutsAreBlocked()
  {
    PdfViewer viewer = Open("First page text", "Second page text");
    // Collects, in order, what the viewer window's handlers decided for each event raised. All
    // five decisions must be a cancel.
    List<bool> cancelled = new List<bool>();
    // Subscribed after the viewer window's handlers: records what they decided, then goes on as a
    // user would not be let: printing proceeds to the pages, and no dialog is left open.
    viewer.DocumentPrinting += (sender, e) => { cancelled.Add(e.CancelPrinting); e.CancelPrinting = false; };
    // PagePrinting's decision is recorded but not overridden, so cancelled pages leave
    // PrintedPages at 0.
    viewer.PagePrinting += (sender, e) => cancelled.Add(e.CancelPrintingPage);
    viewer.DialogShowing += (sender, e) => { cancelled.Add(e.Cancel); e.Cancel = true; };
    viewer.ContextMenuShowing += (sender, e) => cancelled.Add(e.Cancel);

    viewer.ToolStrip.Items.Cast<ToolStripItem>().Single(item => item.Text == "Print").PerformClick();
    viewer.ToolStrip.Items.Cast<ToolStripItem>().Single(item => item.Text == "Properties").PerformClick();
    // The first label with a context menu is a page. The menu must already be hidden again after
    // the pump.
    Label page = Descendants(viewer).OfType<Label>().First(label => label.ContextMenuStrip != null);
    page.ContextMenuStrip.Show(page, new System.Drawing.Point(5, 5));
    Pump(100);

    Assert.Equal(new[] { true, true, true, true, true }, cancelled);
    Assert.Equal(0, viewer.PrintedPages);
    Assert.False(page.ContextMenuStrip.Visible);
    // ProcessCmdKey is not public, so it is invoked through reflection. True means the form took
    // the key: Ctrl+P, Ctrl+A and Ctrl+C must be taken, while Down and Ctrl+Q must pass on.
    MethodInfo processCmdKey = typeof(ViewerForm).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance);
    foreach (Keys keys in new[] { Keys.Control | Keys.P, Keys.Control | Keys.A, Keys.Control | Keys.C })
      Assert.True((bool) processCmdKey.Invoke(form, new object[] { new Message(), keys }), keys + " reached the viewer");
    foreach (Keys keys in new[] { Keys.Down, Keys.Control | Keys.Q })
      Assert.False((bool) processCmdKey.Invoke(form, new object[] { new Message(), keys }), keys + " was swallowed");
  }

  [Fact]
  public void OnlyHttpLinksAreHandedToTheSystem()
  {
    // Mono looks a shell-executed address up on PATH: an executable at that path records that
    // the address was handed on.
    string marker = Path.Combine(folder, "opened");
    // A recorder is placed for each address, so a hand-off of either would be recorded.
    foreach (string address in new[] { "http:/localhost/page", "mailto:reader@localhost" })
      Desktop.Recorder(Path.Combine(folder, "bin", address), marker);
    string path = Environment.GetEnvironmentVariable("PATH");
    // PATH is changed in this process because the viewer runs here. The finally block restores it.
    Environment.SetEnvironmentVariable("PATH", Path.Combine(folder, "bin") + ":" + path);
    try
    {
      PdfViewer viewer = Open("http://localhost/page", "mailto:reader@localhost");
      List<LinkClickEventArgs> clicks = new List<LinkClickEventArgs>();
      viewer.LinkClicked += (sender, e) => clicks.Add(e);

      // OnLinkClicked is not public. Invoking it on each LinkLabel's first link acts as a user's
      // click.
      foreach (LinkLabel link in Descendants(viewer).OfType<LinkLabel>())
        typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
          .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
      // Waits up to 5 s for the first record, then 300 ms more so that a second hand-off would
      // also be recorded.
      for (Stopwatch watch = Stopwatch.StartNew(); !File.Exists(marker) && watch.ElapsedMilliseconds < 5000; )
        Thread.Sleep(50);
      Thread.Sleep(300);

      // Both links raise LinkClicked and the viewer window cancels each one. Only the http address
      // reaches the system.
      Assert.Equal(2, clicks.Count);
      Assert.All(clicks, click => Assert.True(click.Cancel));
      Assert.Equal(new[] { "http://localhost/page" }, File.ReadAllLines(marker).Select(line => line.Substring(folder.Length + 5)));
    }
    finally
    {
      Environment.SetEnvironmentVariable("PATH", path);
    }
  }
}
