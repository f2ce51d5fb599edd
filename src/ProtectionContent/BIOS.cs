/*
 * Reads every Win32_BIOS instance into BIOS objects holding release date, manufacturer and serial.
 */
using System.Management;

namespace ProtectionContent
{
  public class BIOS : DetectorBase
  {
    public string ReleaseDate;
    public string Manufacturer;
    public string SerialNumber;

    public static BIOS[] FindAll() => WmiQuery<BIOS>.Query("Select * From Win32_BIOS");
  }
}
