/*
 * Keeps a text that the code hands it masked in memory: the UTF-8 bytes are XORed with random
 * bytes made in the constructor, and the explicit cast to string gives the text back.
 */
using System.Security.Cryptography;
using System.Text;

public sealed class EncodedString
{
  private readonly byte[] mask;
  private readonly byte[] masked;

  public EncodedString(string value)
  {
    byte[] data = Encoding.UTF8.GetBytes(value);
    this.mask = new byte[data.Length];
    using (RandomNumberGenerator random = RandomNumberGenerator.Create())
      random.GetBytes(this.mask);
    this.masked = EncodedString.Xor(data, this.mask);
  }

  private static byte[] Xor(byte[] data, byte[] mask)
  {
    byte[] result = new byte[data.Length];
    for (int i = 0; i < data.Length; i++)
      result[i] = (byte) (data[i] ^ mask[i]);
    return result;
  }

  public static explicit operator string(EncodedString value) => value == null ? null : Encoding.UTF8.GetString(EncodedString.Xor(value.masked, value.mask));
}
