// The update check and the serial activation against the test's own server, in a child process.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using ProtectionContent;
using Xunit;

public class ServerDialogTests : ChildTests
{
  [Fact]
  public void NewerVersionOffersItsDownload()
  {
    // Mono looks a shell-executed address up on PATH: an executable there records the hand-off.
    string marker = Path.Combine(folder, "opened");
    // The doubled slash after the scheme becomes one so the address maps to a nested file path
    // under bin, where the recorder sits as the update address.
    Desktop.Recorder(Path.Combine(folder, "bin", ProgramEntry.productInfo.GetWebsiteUrl().Replace("//", "/") + "/update"), marker);
    string[] args = { Unlicensed(Guid.NewGuid()) };

    using (new TestServer("2.5"))
    {
      // bin is put first on PATH for the child process only, so the address the program hands on
      // is found there.
      using (Desktop program = new Desktop(args, "PATH", Path.Combine(folder, "bin") + ":" + Environment.GetEnvironmentVariable("PATH")))
      {
        // Space accepts the notice about version 2.5. The program then opens the download address
        // and exits with 0.
        Desktop.Xdotool(program.WaitForWindow(Notice), "key", "space");
        Assert.Equal(0, program.WaitForExit());
      }
      // The recorder writes the path it was called by. This proves the program opened WebsiteUrl
      // followed by "/update".
      Assert.Equal(Path.Combine(folder, "bin") + "/" + ProgramEntry.productInfo.GetWebsiteUrl() + "/update", File.ReadAllText(marker).Trim());
      // Closing the same notice instead of accepting it also exits with 0.
      Assert.Equal(0, CloseDialog(Notice, args));
    }
  }

  [Fact]
  public void UnreachableServerOrAWrongAnswerShowsItsDialog()
  {
    string[] args = { Unlicensed(Guid.NewGuid()) };

    // With no server listening the check ends with -2. A reply carrying a token other than the one
    // sent, or a version that is not a number, each give -6.
    Assert.Equal(Desktop.Code(-2), CloseDialog(Notice, args));
    using (new TestServer("1.0", "another token"))
      Assert.Equal(Desktop.Code(-6), CloseDialog(Notice, args));
    using (new TestServer("one point two"))
      Assert.Equal(Desktop.Code(-6), CloseDialog(Notice, args));
  }

  [Fact]
  public void RefusedSerialIsShownAndTheDialogStaysOpen()
  {
    Guid id = Guid.NewGuid();
    string path = Unlicensed(id);
    using (TestServer server = new TestServer("1.0"))
    using (Desktop program = new Desktop(new[] { path }))
    {
      IntPtr window = program.WaitForWindow(Activation);
      // Return with the serial field empty puts a prompt into standard error. No activation
      // request is sent, so the server holds only the version check.
      Desktop.Xdotool(window, "key", "Return");
      for (int i = 0; i < 50 && !program.Errors.Contains("لطفا سریال را وارد کنید."); i++)
        Thread.Sleep(100);
      Assert.Contains("لطفا سریال را وارد کنید.", program.Errors);
      Assert.Single(server.Requests);

      // The click at (160, 48) in window coordinates places the focus where the typed serial
      // lands.
      Desktop.Xdotool(window, "mousemove", "--window", window.ToString(), "160", "48", "click", "1", "type", "SERIAL-1234");
      Desktop.Xdotool(window, "key", "Return");
      for (int i = 0; i < 100 && !program.Errors.Contains("SerialNotFound"); i++)
        Thread.Sleep(100);
      // The server's SerialNotFound is shown in a message box, and the activation window stays
      // open.
      Assert.Contains("MsgBox(کاربر گرامی: فعال سازی انجام نشد: SerialNotFound,1577008,خطا)", program.Errors);
      Assert.True(program.HasWindow(Activation));

      ApiRequest request = server.Requests.Last().Value;
      Assert.Equal("/api/activate", server.Requests.Last().Key);
      // The activation message is compressed Base64 of a JSON licence, read here the same way the
      // server reads it. It must carry the typed serial, product 12, the file's id, the header's
      // encrypted-content hash and a hex fingerprint.
      License license = (License) new DataContractJsonSerializer(typeof(License)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(request.Message.DecompressFromBase64())));
      ProductKeyBlob header = new ProductKeyBlob(File.ReadAllBytes(path).Take(76).ToArray());
      Assert.Equal("SERIAL-1234", license.Serial);
      Assert.Equal("12", license.ProductId);
      Assert.Equal(id.ToString(), license.Id);
      Assert.Equal(header.GetHashEncrypted().ToString(), license.Hash);
      Assert.Matches("^([0-9A-F]{2})+$", license.SysInfo);

      // Escape leaves activation with 0. Because the serial was refused, nothing was stored under
      // the file's id.
      Desktop.Xdotool(window, "key", "Escape");
      Assert.Equal(0, program.WaitForExit());
      Assert.Null(ProgramEntry.licenseStore[id.ToString()]);
    }
  }
}
