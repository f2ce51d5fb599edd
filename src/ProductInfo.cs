/*
 * Reads the product's settings from the appSettings of App.config.
 */
using System;
using System.Configuration;

/// <summary>
/// Each getter reads its value from App.config again on every call, since nothing is cached, so a
/// change to the loaded settings shows up on the next call.
/// </summary>
public sealed class ProductInfo
{
  /// <summary>
  /// AppSettings gives null for a key that is absent, and the text getters pass that null on to
  /// their callers.
  /// </summary>
  private static string Read(string name) => ConfigurationManager.AppSettings[name];

  public String GetUid() => ProductInfo.Read("Uid");

  public String GetVersion() => ProductInfo.Read("Version");

  public String GetSupportUrl() => ProductInfo.Read("SupportUrl");

  public String GetWebsiteUrl() => ProductInfo.Read("WebsiteUrl");

  public String GetFormName() => ProductInfo.Read("FormName");

  /// <summary>
  /// A missing key makes int.Parse throw ArgumentNullException, and text such as "800px" throws
  /// FormatException; the same holds for the height, and for RightToLeft, whose bool.Parse accepts
  /// only true or false in any letter case.
  /// </summary>
  public int GetFormWidth() => int.Parse(ProductInfo.Read("FormWidth"));

  public int GetFormHeight() => int.Parse(ProductInfo.Read("FormHeight"));

  public bool GetRightToLeft() => bool.Parse(ProductInfo.Read("RightToLeft"));

  /// <summary>
  /// Lower case, without the dot: "sec".
  /// </summary>
  public String GetExtension() => ProductInfo.Read("Extension").TrimStart('.').ToLower();
}
