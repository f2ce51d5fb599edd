// Packed files that cannot be shown, each with its own dialog, in a child process.
using System;
using System.IO;
using Xunit;

public class FileErrorTests : ChildTests
{
  [Fact]
  public void DamagedWronglyKeyedOrRenamedFilesShowTheirDialogs()
  {
    // A server answering 1.0 lets the version check pass, so each run reaches the error of its own
    // file.
    using (new TestServer("1.0"))
    {
      string damaged = ViewerTests.Licensed(folder, "damaged.sec", Packed.Pdf("Page"));
      byte[] bytes = File.ReadAllBytes(damaged);
      // Flipping one bit 20 bytes from the end leaves the 76-byte header intact but damages the
      // encrypted body. This gives -3, read as 253.
      bytes[bytes.Length - 20] ^= 1;
      File.WriteAllBytes(damaged, bytes);
      Assert.Equal(Desktop.Code(-3), CloseDialog(Notice, new[] { damaged }));

      Guid id = Guid.NewGuid();
      string wrongKey = Packed.Pack(Path.Combine(folder, "key.sec"), Packed.Pdf("Page"), ViewerTests.Key, id);
      // The stored licence carries 32 zero bytes as its key, not the key the file was packed with,
      // which gives -4.
      ProgramEntry.licenseStore[id.ToString()] = Packed.LicenseXml(id, new byte[32]);
      Assert.Equal(Desktop.Code(-4), CloseDialog(Notice, new[] { wrongKey }));

      string renamed = Path.Combine(folder, "book.pdf");
      // A correctly licensed packed file renamed to .pdf gives -5.
      File.Move(ViewerTests.Licensed(folder, "book.sec", Packed.Pdf("Page")), renamed);
      Assert.Equal(Desktop.Code(-5), CloseDialog(Notice, new[] { renamed }));
    }
  }
}
