// Makes packed files as a publisher's packer lays them out, and the licences that open them.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

internal static class Packed
{

  /// <summary>A PDF with one page a text; a page's text that is an address becomes a link too.</summary>
  public static byte[] Pdf(params string[] pages)
  {
    PdfDocumentBuilder builder = new PdfDocumentBuilder();
    PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
    foreach (string text in pages)
    {
      PdfPageBuilder page = builder.AddPage(595, 842);
      page.AddText(text, 12, new PdfPoint(50, 700), font);
      if (Uri.IsWellFormedUriString(text, UriKind.Absolute))
        page.AddLink(text, new PdfRectangle(50, 690, 400, 715));
    }
    // The builder gives each document a random ID; a fixed one keeps the packed bytes the same.
    Encoding latin1 = Encoding.GetEncoding(28591);
    return latin1.GetBytes(Regex.Replace(latin1.GetString(builder.Build()), "<[0-9A-F]{32}>", "<" + new string('0', 32) + ">"));
  }

  /// <summary>Header, 5 filler bytes, then the PDF in AES-256-CBC under key.</summary>
  public static string Pack(string path, byte[] pdf, byte[] key, Guid id)
  {
    byte[] iv = new byte[16];
    new Random(7).NextBytes(iv);
    byte[] cipher;
    using (Aes aes = Aes.Create())
    using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
      cipher = encryptor.TransformFinalBlock(pdf, 0, pdf.Length);
    ProductKeyBlob header = new ProductKeyBlob();
    header.SetId(id.ToByteArray());
    header.SetHashDecrypted(Hash64(pdf));
    header.SetHashEncrypted(Hash64(cipher));
    header.SetProductId(12);
    header.SetOwnerName("publisher");
    header.SetDateTime(new DateTime(2026, 1, 1));
    header.SetPassword(iv);
    header.SetDummySize(5);
    using (FileStream file = File.Create(path))
    {
      file.Write(header.ToBytes(), 0, 76);
      file.Write(new byte[5], 0, 5);
      file.Write(cipher, 0, cipher.Length);
    }
    return path;
  }

  public static string LicenseXml(Guid id, byte[] key) =>
    "<EnigmaLicense><Id>" + id + "</Id><Keys>" + Convert.ToBase64String(key) + "</Keys><Owner>reader</Owner></EnigmaLicense>";

  private static ulong Hash64(byte[] data)
  {
    using (SHA256 sha = SHA256.Create())
      return BitConverter.ToUInt64(sha.ComputeHash(data), 0);
  }
}
