/*
 * Builds an XML description of the machine and returns it deflate-compressed and passed through
 * HashingExtensions.ToHexString. The root deviceInfoCollection element carries yes/no attributes
 * for the virtual machine and remote session checks, plus OS name and install date. Each WMI
 * hardware class then adds one child element per device through AppendItems. Every probe sits in
 * its own try block, so a failing check leaves its attribute empty or its device group absent
 * instead of stopping the collection.
 */
using System.Xml;

internal sealed class SystemInfoCollector
{
  [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetSystemMetrics", CharSet = System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
  public static extern int GetSystemMetrics(int index);

  public static bool IsRemoteSession() => (SystemInfoCollector.GetSystemMetrics(4096) & 1) != 0;

  internal static string CollectSystemInfo()
  {
    XmlDocument xmlDocument = new XmlDocument();
    XmlDeclaration declaration = xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", "yes");
    xmlDocument.AppendChild(declaration);
    XmlElement element = xmlDocument.CreateElement("deviceInfoCollection");
    XmlAttribute attribute = xmlDocument.CreateAttribute("IsHyperV");
    // The attribute is appended even when the check throws, and it then appears with an empty
    // value.
    try
    {
      attribute.Value = VirtualMachineDetector.IsHyperV() ? "yes" : "no";
    }
    catch
    {
    }
    element.Attributes.Append(attribute);
    attribute = xmlDocument.CreateAttribute("IsVMWare");
    try
    {
      attribute.Value = VirtualMachineDetector.IsVMware() ? "yes" : "no";
    }
    catch
    {
    }
    element.Attributes.Append(attribute);
    attribute = xmlDocument.CreateAttribute("IsVirtualBox");
    try
    {
      attribute.Value = VirtualMachineDetector.IsVirtualBox() ? "yes" : "no";
    }
    catch
    {
    }
    element.Attributes.Append(attribute);
    attribute = xmlDocument.CreateAttribute("IsRemoteDesktopSession");
    try
    {
      attribute.Value = SystemInfoCollector.IsRemoteSession() ? "yes" : "no";
    }
    catch
    {
    }
    element.Attributes.Append(attribute);
    // If reading the OS info throws, OSName remains only when it was appended before the failure;
    // OSInstallDate is then missing.
    try
    {
      InstallInfo installInfo = HashingExtensions.GetWindowsInfo();
      attribute = xmlDocument.CreateAttribute("OSName");
      attribute.Value = installInfo.GetProductName();
      element.Attributes.Append(attribute);
      attribute = xmlDocument.CreateAttribute("OSInstallDate");
      attribute.Value = UnixTime.ToTimestampText(installInfo.GetInstallDate());
      element.Attributes.Append(attribute);
    }
    catch
    {
    }
    // The root is attached before the device groups are added, which is fine because the children
    // go onto the element itself and the serialized result is the same.
    xmlDocument.AppendChild(element);
    try
    {
      SystemInfoCollector.AppendItems(xmlDocument, element, ProtectionContent.BIOS.FindAll());
    }
    catch
    {
    }
    try
    {
      SystemInfoCollector.AppendItems(xmlDocument, element, ProtectionContent.BaseBoard.FindAll());
    }
    catch
    {
    }
    try
    {
      SystemInfoCollector.AppendItems(xmlDocument, element, ProtectionContent.DiskDrive.FindAll());
    }
    catch
    {
    }
    try
    {
      SystemInfoCollector.AppendItems(xmlDocument, element, ProtectionContent.Processor.FindAll());
    }
    catch
    {
    }
    try
    {
      SystemInfoCollector.AppendItems(xmlDocument, element, ProtectionContent.NetworkAdapter.FindAll());
    }
    catch
    {
    }
    try
    {
      SystemInfoCollector.AppendItems(xmlDocument, element, ProtectionContent.PhysicalMemory.FindAll());
    }
    catch
    {
    }
    try
    {
      SystemInfoCollector.AppendItems(xmlDocument, element, ProtectionContent.VideoController.FindAll());
    }
    catch
    {
    }
    try
    {
      SystemInfoCollector.AppendItems(xmlDocument, element, ProtectionContent.SoundDevice.FindAll());
    }
    catch
    {
    }
    try
    {
      SystemInfoCollector.AppendItems(xmlDocument, element, ProtectionContent.PointingDevice.FindAll());
    }
    catch
    {
    }
    try
    {
      SystemInfoCollector.AppendItems(xmlDocument, element, ProtectionContent.Monitor.FindAll());
    }
    catch
    {
    }
    try
    {
      SystemInfoCollector.AppendItems(xmlDocument, element, ProtectionContent.Keyboard.FindAll());
    }
    catch
    {
    }
    // The whole document, including the declaration, is serialized with OuterXml and compressed
    // with raw deflate before the final conversion.
    return HashingExtensions.ToHexString(CompressionHelper.CompressString(xmlDocument.OuterXml));
  }

  /// <summary>
  /// Writes one element per item, named after the first item's runtime type, with one attribute per
  /// public field. For example, a BIOS array of two adds two BIOS elements, each with ReleaseDate,
  /// Manufacturer and SerialNumber plus any public fields inherited from DetectorBase. An empty
  /// array adds nothing, so the fallback name is never written.
  /// </summary>
  private static void AppendItems(XmlDocument xml, XmlNode parentNode, DetectorBase[] items)
  {
    string name = items.Length >= 1 ? items[0].GetType().Name : "defualtNodeName";
    foreach (DetectorBase item in items)
    {
      XmlElement element = xml.CreateElement(name);
      foreach (System.Reflection.FieldInfo field in item.GetType().GetFields())
      {
        XmlAttribute attribute = xml.CreateAttribute(field.Name);
        attribute.Value = field.GetValue(item)?.ToString();
        element.Attributes.Append(attribute);
      }
      parentNode.AppendChild(element);
    }
  }
}
