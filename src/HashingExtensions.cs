/*
 * Shared helpers of the licence and fingerprint code: one random generator for the whole process,
 * a null-safe substring test, the Windows version key and a hex dump of bytes.
 */
using Microsoft.Win32;
using System;
using System.Text;

public static class HashingExtensions
{
  public static readonly Random Rng = new Random();

  /// <summary>
  /// False for a null source; otherwise whether value occurs in it under the given comparison.
  /// </summary>
  public static bool ContainsWithComparison(this string source, string value, StringComparison comparison) => source != null && source.IndexOf(value, comparison) >= 0;

  /// <summary>
  /// Reads ProductName and InstallDate (Unix seconds) from HKLM's Windows version key. A missing
  /// key throws, which the caller catches.
  /// </summary>
  public static InstallInfo GetWindowsInfo()
  {
    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
    {
      InstallInfo installInfo = new InstallInfo();
      installInfo.SetProductName((string) key.GetValue("ProductName"));
      installInfo.SetInstallDate(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Convert.ToInt64(key.GetValue("InstallDate"))));
      return installInfo;
    }
  }

  /// <summary>
  /// Two upper-case hex digits a byte.
  /// </summary>
  public static string ToHexString(this byte[] data)
  {
    StringBuilder builder = new StringBuilder(data.Length * 2);
    foreach (byte value in data)
      builder.Append(value.ToString("X2"));
    return builder.ToString();
  }
}
