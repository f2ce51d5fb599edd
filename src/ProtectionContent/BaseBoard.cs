/*
 * Reads every Win32_BaseBoard instance, copying manufacturer, product and serial into BaseBoard
 * objects.
 */
using System.Management;

namespace ProtectionContent
{
  public class BaseBoard : DetectorBase
  {
    public string Manufacturer;
    public string Product;
    public string SerialNumber;

    public static BaseBoard[] FindAll() => WmiQuery<BaseBoard>.Query("Select * From Win32_BaseBoard");
  }
}
