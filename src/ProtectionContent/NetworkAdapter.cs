/*
 * Lists network adapters through WMI but keeps only those whose PNPDeviceID starts with PCI\ or
 * BTH\. The rest map to null, and RunQuery drops them.
 */
using System.Management;

namespace ProtectionContent
{
  public class NetworkAdapter : DetectorBase
  {
    public string Name;
    public string Caption;
    public string MACAddress;
    public string ProductName;
    public string Description;
    public string PNPDeviceID;
    public string Manufacturer;
    public string NetConnectionID;
    public string NetConnectionStatus;

    public static NetworkAdapter[] FindAll() => WmiQuery<NetworkAdapter>.RunQuery("Select * From Win32_NetworkAdapter", NetworkAdapter.FindNetworkAdapter);

    private static NetworkAdapter FindNetworkAdapter(ManagementObject managementObject)
    {
      try
      {
        PropertyData property = managementObject.Properties["PNPDeviceID"];
        if (property != null)
        {
          if (property.Value == null)
            return null;
          string deviceId = property.Value.ToString();
          // An ID beginning USB\, for example, is rejected, as is an adapter whose PNPDeviceID
          // value is null. A missing property throws, is caught and also gives null.
          if (deviceId.StartsWith("PCI\\") || deviceId.StartsWith("BTH\\"))
            return WmiQuery<NetworkAdapter>.MapToObject(managementObject);
        }
      }
      catch
      {
      }
      return null;
    }
  }
}
