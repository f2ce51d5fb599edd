/// <summary>
/// Extension shorthands that forward to CompressionHelper's conversions between ASCII text and
/// GZip-compressed Base64.
/// </summary>
public static class StringExtensions
{
  public static string CompressToBase64(this string source) => CompressionHelper.CompressToBase64(source);

  public static string DecompressFromBase64(this string source) => CompressionHelper.DecompressFromBase64(source);
}
