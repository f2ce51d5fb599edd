// The product key record, both compression formats, the machine fingerprint and FromXml.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using Enigma;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests in this class run inside the test process. The assembly attribute above turns off parallel
/// runs because tests here and elsewhere change process-wide state, such as SSH_CONNECTION and
/// PATH, that a test running alongside would see.
/// </summary>
public class CoreTests
{
  [Fact]
  public void ProductKeyRecordGoesTo76BytesAndBack()
  {
    // Every field is set, some at extremes such as ulong.MaxValue, so the equality check after the
    // round trip covers the whole record.
    ProductKeyBlob blob = new ProductKeyBlob();
    blob.SetId(Guid.NewGuid().ToByteArray());
    blob.SetHashDecrypted(ulong.MaxValue);
    blob.SetHashEncrypted(42);
    blob.SetProductId(7);
    blob.SetOwnerName("publisher");
    blob.SetDateTime(new DateTime(2026, 12, 16, 8, 30, 0));
    blob.SetPassword(Enumerable.Range(1, 16).Select(i => (byte) i).ToArray());
    blob.SetDummySize(300);

    byte[] bytes = blob.ToBytes();
    ProductKeyBlob read = new ProductKeyBlob(bytes);

    // The record has one fixed size both ways: ToBytes gives exactly 76 bytes, and a 75-byte array
    // is refused with "Invalid Length!".
    Assert.Equal(76, bytes.Length);
    Assert.Equal(blob, read);
    Assert.Equal("publisher", read.GetOwnerName());
    Assert.Equal("Invalid Length!", Assert.Throws<Exception>(() => new ProductKeyBlob(new byte[75])).Message);
    // A 17-character owner name is refused, while the 9-character "publisher" fits.
    Assert.Throws<Exception>(() => blob.SetOwnerName(new string('x', 17)));
  }

  [Fact]
  public void BothCompressionFormatsRoundTrip()
  {
    string text = "<deviceInfoCollection IsHyperV=\"no\" />";

    // Three pairings are checked: the static Base64 pair, the same pair called as extension
    // methods, and the byte-based CompressString with DecompressToString.
    Assert.Equal(text, CompressionHelper.DecompressFromBase64(CompressionHelper.CompressToBase64(text)));
    Assert.Equal(text, text.CompressToBase64().DecompressFromBase64());
    Assert.Equal(text, CompressionHelper.DecompressToString(CompressionHelper.CompressString(text)));
  }

  /// <summary>
  /// CollectSystemInfo returns a hex string. Each pair of digits becomes one byte, so "3F" becomes
  /// 63. The bytes are raw deflate data holding XML, and the root element of that XML is returned.
  /// </summary>
  internal static XmlElement Fingerprint()
  {
    string hex = SystemInfoCollector.CollectSystemInfo();
    byte[] bytes = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
    XmlDocument document = new XmlDocument();
    using (StreamReader reader = new StreamReader(new DeflateStream(new MemoryStream(bytes), CompressionMode.Decompress)))
      document.LoadXml(reader.ReadToEnd());
    return document.DocumentElement;
  }

  [Fact]
  public void FingerprintIsHexOfDeflatedXml()
  {
    XmlElement root = Fingerprint();

    Assert.Equal("deviceInfoCollection", root.Name);
    foreach (string name in new[] { "IsHyperV", "IsVMWare", "IsVirtualBox", "IsRemoteDesktopSession" })
      Assert.Contains(root.GetAttribute(name), new[] { "yes", "no" });
  }

  [Fact]
  public void FingerprintTellsAnSshSession()
  {
    // Clearing SSH_CONNECTION first makes the "no" case independent of how the test run was
    // started. The finally block clears it again so later fingerprints in this process read "no".
    Environment.SetEnvironmentVariable("SSH_CONNECTION", null);
    Assert.Equal("no", Fingerprint().GetAttribute("IsRemoteDesktopSession"));
    try
    {
      Environment.SetEnvironmentVariable("SSH_CONNECTION", "127.0.0.1 50000 127.0.0.1 22");
      Assert.Equal("yes", Fingerprint().GetAttribute("IsRemoteDesktopSession"));
    }
    finally
    {
      Environment.SetEnvironmentVariable("SSH_CONNECTION", null);
    }
  }

  [Fact]
  public void FromXmlReadsALicenceAndRefusesMalformedXml()
  {
    // ProductId comes back as the string "12". The Owner element, absent here, is not needed for
    // the read.
    EnigmaLicense license = AppConfig.FromXml<EnigmaLicense>("<EnigmaLicense><Id>a1</Id><Keys>AAEC</Keys><ProductId>12</ProductId></EnigmaLicense>");

    Assert.Equal("a1", license.Id);
    Assert.Equal("AAEC", license.Keys);
    Assert.Equal("12", license.ProductId);
    // An unclosed Id element makes FromXml throw InvalidOperationException instead of returning a
    // partial licence.
    Assert.Throws<InvalidOperationException>(() => AppConfig.FromXml<EnigmaLicense>("<EnigmaLicense><Id>a1</EnigmaLicense>"));
  }

  [Fact]
  public void PatchCheckerSeesNoChangeAndRefusesAnUnknownFunction()
  {
    // With nothing patched in user32's GetWindowDisplayAffinity, IsModified is false. A function
    // name user32 does not export makes the constructor throw "Init failed!".
    IntPtr user32 = NativeMethods.GetModuleHandle("user32.dll");

    Assert.False(new MemoryPatchChecker(user32, "GetWindowDisplayAffinity").IsModified());
    Assert.Equal("Init failed!", Assert.Throws<Exception>(() => new MemoryPatchChecker(user32, "NoSuchFunction")).Message);
  }
}
