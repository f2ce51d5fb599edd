/*
 * Reads each installed memory module from Win32_PhysicalMemory, keeping capacity, serial,
 * manufacturer and part number as text.
 */
using System.Management;

namespace ProtectionContent
{
  public class PhysicalMemory : DetectorBase
  {
    public string Capacity;
    public string SerialNumber;
    public string Manufacturer;
    public string PartNumber;

    public static PhysicalMemory[] FindAll() => WmiQuery<PhysicalMemory>.Query("Select * From Win32_PhysicalMemory");
  }
}
