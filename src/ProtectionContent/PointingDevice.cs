/*
 * Queries Win32_PointingDevice and copies each device's identifiers, descriptive names and
 * hardware type into PointingDevice fields, truncated like all WmiQuery values.
 */
using System.Management;

namespace ProtectionContent
{
  public class PointingDevice : DetectorBase
  {
    public string DeviceID;
    public string Caption;
    public string Description;
    public string HardwareType;
    public string InfSection;
    public string Manufacturer;
    public string Name;
    public string PNPDeviceID;

    public static PointingDevice[] FindAll() => WmiQuery<PointingDevice>.Query("Select * From Win32_PointingDevice");
  }
}
