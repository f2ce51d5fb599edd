/// <summary>
/// Extension shorthands that forward to CompressionHelper2's conversions between ASCII text and
/// GZip-compressed Base64.
/// </summary>
public static class StringExtensions
{
  public static string CompressToBase64(this string source) => CompressionHelper2.CompressToBase64(source);

  public static string DecompressFromBase64(this string source) => CompressionHelper2.DecompressFromBase64(source);
}
