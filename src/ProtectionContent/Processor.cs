/*
 * Reads each Win32_Processor instance into a Processor holding its name, identifiers, descriptions
 * and core count, each as a string.
 */
using System.Management;

namespace ProtectionContent
{
  public class Processor : DetectorBase
  {
    public string Name;
    public string PartNumber;
    public string ProcessorId;
    public string SerialNumber;
    public string UniqueId;
    public string Caption;
    public string Description;
    public string NumberOfCores;

    public static Processor[] FindAll() => WmiQuery<Processor>.Query("Select * From Win32_Processor");
  }
}
