/*
 * Queries Win32_DesktopMonitor and copies each monitor's same-named properties, such as type,
 * manufacturer and logical-inch pixel densities, into Monitor fields as text.
 */
using System.Management;

namespace ProtectionContent
{
  public class Monitor : DetectorBase
  {
    public string Availability;
    public string Caption;
    public string Description;
    public string DeviceID;
    public string MonitorManufacturer;
    public string MonitorType;
    public string Name;
    public string PixelsPerXLogicalInch;
    public string PixelsPerYLogicalInch;
    public string PNPDeviceID;

    public static Monitor[] FindAll() => WmiQuery<Monitor>.Query("Select * From Win32_DesktopMonitor");
  }
}
