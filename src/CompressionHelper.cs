/*
 * Offers two separate formats: CompressString and DecompressToString handle raw deflate bytes,
 * while the Base64 pair wraps GZip output produced by ProcessGZip. Text is encoded as ASCII before
 * compression, so characters outside ASCII do not survive a round trip.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

public sealed class CompressionHelper
{
  public static string DecompressToString(byte[] data)
  {
    using (MemoryStream memoryStream = new MemoryStream(data))
    {
      using (DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Decompress))
      {
        using (StreamReader streamReader = new StreamReader(deflateStream))
          return streamReader.ReadToEnd();
      }
    }
  }

  public static byte[] CompressString(string content)
  {
    using (MemoryStream memoryStream = new MemoryStream())
    {
      using (DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Compress))
      {
        using (StreamWriter streamWriter = new StreamWriter(deflateStream, Encoding.ASCII))
          streamWriter.Write(content);
        // Runs after the writer is disposed, which closes the deflate stream and writes its final
        // block; MemoryStream.ToArray still works on the closed stream.
        return memoryStream.ToArray();
      }
    }
  }

  public static string CompressToBase64(string input) => Convert.ToBase64String(CompressionHelper.ProcessGZip(Encoding.ASCII.GetBytes(input), CompressionMode.Compress));

  public static string DecompressFromBase64(string input) => Encoding.ASCII.GetString(CompressionHelper.ProcessGZip(Convert.FromBase64String(input), CompressionMode.Decompress));

  public static byte[] ProcessGZip(byte[] data, CompressionMode mode)
  {
    using (MemoryStream input = new MemoryStream(data))
    {
      using (MemoryStream destination = new MemoryStream())
      {
        // Compressing wraps the output buffer and copies the input into it, while decompressing
        // wraps the input and copies out; disposing the GZip stream completes the output, so
        // ToArray follows the block.
        using (GZipStream gzipStream = new GZipStream(mode == CompressionMode.Compress ? destination : input, mode))
        {
          if (mode == CompressionMode.Compress)
            input.CopyTo(gzipStream);
          else
            gzipStream.CopyTo(destination);
        }
        return destination.ToArray();
      }
    }
  }
}
