/*
 * Reads every Win32_SoundDevice instance, copying its name, manufacturer, caption, description and
 * product name as strings.
 */
using System.Management;

namespace ProtectionContent
{
  public class SoundDevice : DetectorBase
  {
    public string Name;
    public string Manufacturer;
    public string Caption;
    public string Description;
    public string ProductName;

    public static SoundDevice[] FindAll() => WmiQuery<SoundDevice>.Query("Select * From Win32_SoundDevice");
  }
}
