/*
 * Unpacks a publisher's file: the 76-byte ProductKeyBlob header, DummySize filler bytes, then the
 * PDF in AES-256-CBC with PKCS7 padding, whose IV is the header's password. The header carries
 * 64-bit SHA-256 prefixes of the cipher text and of the PDF, and both must match.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

public static class SecureFileLoader
{
  private const int HeaderSize = 76;

  /// <summary>
  /// 0 with the PDF written to output and output rewound; -1 when either hash does not match; -2
  /// when the file cannot be read or decrypted.
  /// </summary>
  public static int UnpackFile(string path, Stream output, byte[] key)
  {
    try
    {
      byte[] data = File.ReadAllBytes(path);
      ProductKeyBlob header = new ProductKeyBlob(data.Take(HeaderSize).ToArray());
      int start = HeaderSize + header.GetDummySize();
      byte[] cipher = new byte[data.Length - start];
      Array.Copy(data, start, cipher, 0, cipher.Length);
      if (SecureFileLoader.Hash64(cipher) != header.GetHashEncrypted())
        return -1;
      byte[] plain;
      using (Aes aes = Aes.Create())
      {
        aes.Key = key;
        aes.IV = header.GetPassword();
        using (ICryptoTransform decryptor = aes.CreateDecryptor())
          plain = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
      }
      if (SecureFileLoader.Hash64(plain) != header.GetHashDecrypted())
        return -1;
      output.Write(plain, 0, plain.Length);
      output.Position = 0;
      return 0;
    }
    catch (Exception)
    {
      return -2;
    }
  }

  private static ulong Hash64(byte[] data)
  {
    using (SHA256 sha = SHA256.Create())
      return BitConverter.ToUInt64(sha.ComputeHash(data), 0);
  }
}
