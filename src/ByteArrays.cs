/*
 * Byte array helpers.
 */
using System.Linq;

public static class ByteArrays
{
  /// <summary>
  /// True when both arrays have the same length and the same bytes.
  /// </summary>
  public static bool ArrayEquals(byte[] first, byte[] second) => first.Length == second.Length && first.SequenceEqual(second);
}
