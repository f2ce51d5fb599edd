/*
 * Reads each Win32_Keyboard instance into a Keyboard whose public string fields mirror the WMI
 * properties of the same names.
 */
using System.Management;

namespace ProtectionContent
{
  public class Keyboard : DetectorBase
  {
    public string Caption;
    public string Description;
    public string DeviceID;
    public string Layout;
    public string Name;
    public string NumberOfFunctionKeys;
    public string PNPDeviceID;

    public static Keyboard[] FindAll() => WmiQuery<Keyboard>.Query("Select * From Win32_Keyboard");
  }
}
