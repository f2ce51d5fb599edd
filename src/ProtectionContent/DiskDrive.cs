/*
 * Lists disk drives through WMI and keeps only those whose MediaType reads exactly Fixed hard disk
 * media; others map to null and are dropped.
 */
using System.Management;

namespace ProtectionContent
{
  public class DiskDrive : DetectorBase
  {
    public string Caption;
    public string Model;
    public string SerialNumber;
    public string Size;

    public static DiskDrive[] FindAll() => WmiQuery<DiskDrive>.RunQuery("Select * From Win32_DiskDrive", DiskDrive.FindFixedHardDisk);

    private static DiskDrive FindFixedHardDisk(ManagementObject managementObject)
    {
      try
      {
        // A null MediaType value throws inside the try block, so such a drive is skipped as well.
        PropertyData property = managementObject.Properties["MediaType"];
        if (property != null && property.Value.ToString() == "Fixed hard disk media")
          return WmiQuery<DiskDrive>.MapToObject(managementObject);
      }
      catch
      {
      }
      return null;
    }
  }
}
