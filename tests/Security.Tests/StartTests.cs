// The built Security.exe in a child process, started as the README starts it, with its dialogs
// driven under X. Exit codes are read as a process sees them (Desktop.Code).
using System;
using System.IO;
using System.Linq;
using ProtectionContent;
using Xunit;

/// <summary>
/// Each test gets a fresh temporary folder for its files and recorders. Dispose deletes the folder
/// with everything in it.
/// </summary>
public abstract class ChildTests : IDisposable
{
  internal const string Notice = "توجه";
  internal const string Activation = "فعال سازی";
  internal readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

  protected ChildTests() => Directory.CreateDirectory(folder);

  public void Dispose() => Directory.Delete(folder, true);

  /// <summary>
  /// Packs a file under an id with no licence in the store, which leads the program to the
  /// activation window.
  /// </summary>
  internal string Unlicensed(Guid id) => Packed.Pack(Path.Combine(folder, "new.sec"), Packed.Pdf("Page"), ViewerTests.Key, id);

  /// <summary>
  /// The viewer's expected title: the file name, " - ", then the product's form name.
  /// </summary>
  internal static string ViewerTitle(string name) => name + " - " + ProgramEntry.productInfo.GetFormName();

  /// <summary>Closes the one dialog with this title and gives the exit code.</summary>
  internal static int CloseDialog(string title, string[] args, params string[] environment)
  {
    // Waits up to 60 s for the window, then sends it WM_DELETE_WINDOW. Returns the exit code as
    // the process reports it.
    using (Desktop program = new Desktop(args, environment))
    {
      program.Close(program.WaitForWindow(title));
      return program.WaitForExit();
    }
  }
}

public class StartTests : ChildTests
{
  [Fact]
  public void NoFileShowsFileNotFound()
  {
    using (Desktop program = new Desktop(new string[0]))
    {
      // Without arguments the program shows a notice, and dismissing it exits with 0. A path to a
      // missing file gives -1 once its notice is closed.
      Desktop.Xdotool(program.WaitForWindow(Notice), "key", "space");
      Assert.Equal(0, program.WaitForExit());
    }
    Assert.Equal(Desktop.Code(-1), CloseDialog(Notice, new[] { Path.Combine(folder, "missing.sec") }));
  }

  [Fact]
  public void FileShorterThanTheHeaderShowsCorruptFile()
  {
    string path = Path.Combine(folder, "short.sec");
    // 40 bytes is shorter than the 76-byte header, so the file is reported corrupt with -3.
    File.WriteAllBytes(path, new byte[40]);

    Assert.Equal(Desktop.Code(-3), CloseDialog(Notice, new[] { path }));
  }

  [Fact]
  public void PackedFileChecksTheVersionThenAsksForActivationOrShowsTheViewer()
  {
    using (TestServer server = new TestServer("1.0"))
    {
      // Leaving the using block kills the child once activation shows; by then the version check
      // has already been made.
      using (Desktop program = new Desktop(new[] { Unlicensed(Guid.NewGuid()) }))
        program.WaitForWindow(Activation);
      // Single() asserts exactly one request arrived. It must be the version check, carrying the
      // product uid as token and 1.0 as the current version.
      ApiRequest check = server.Requests.Single().Value;
      Assert.Equal("/api/version", server.Requests.Single().Key);
      Assert.Equal(ProgramEntry.productInfo.GetUid(), check.Token);
      Assert.Equal("1.0", check.Message);

      string licensed = ViewerTests.Licensed(folder, "book.sec", Packed.Pdf("Page"));
      using (Desktop program = new Desktop(new[] { licensed }))
      {
        // A file whose licence is in the store skips activation and opens the viewer under
        // ViewerTitle.
        program.WaitForWindow(ViewerTitle("book.sec"));
        // The display affinity holds, so the snapshot guard lets the window run.
        System.Threading.Thread.Sleep(1500);
        Assert.False(program.HasExited);
        Assert.False(program.HasWindow(Activation));
      }
    }
  }

  [Fact]
  public void ScreenThatRefusesTheAffinityEndsTheViewer()
  {
    // WDA_UNSUPPORTED=1 is set in the child's environment. The program must then end on its own
    // with -2000, read as 48, after an "Invalid Screen!" message.
    using (new TestServer("1.0"))
    using (Desktop program = new Desktop(new[] { ViewerTests.Licensed(folder, "book.sec", Packed.Pdf("Page")) }, "WDA_UNSUPPORTED", "1"))
    {
      Assert.Equal(Desktop.Code(-2000), program.WaitForExit());
      // The expected text is an mshta command running a VBScript MsgBox, as it appears in standard
      // error.
      Assert.Contains("mshta: vbscript:(MsgBox(کاربر گرامی: Invalid Screen!,1577008,خطا))(window.close)", program.Errors);
    }
  }

  [Fact]
  public void ExceptionOutOfTheViewerShowsItsMessageAndStackToCopy()
  {
    // A file name without an extension makes the viewer's extension test throw.
    using (new TestServer("1.0"))
    using (Desktop program = new Desktop(new[] { ViewerTests.Licensed(folder, "book", Packed.Pdf("Page")) }))
    {
      // An exception from the viewer's constructor is shown in a window titled "Exception".
      IntPtr window = program.WaitForWindow("Exception");
      Desktop.Xdotool(window, "key", "space");
      System.Threading.Thread.Sleep(500);
      // Space in that window copies the text, which xclip reads back. It must name the startIndex
      // argument and the ViewerForm constructor frame.
      string copied = Desktop.Run("xclip", "-o -selection clipboard");
      Assert.Contains("startIndex", copied);
      Assert.Contains("at ViewerForm..ctor", copied);
      program.Close(window);
      // Closing the exception window ends the program with a non-zero code.
      Assert.NotEqual(0, program.WaitForExit());
    }
  }
}
