/*
 * Queries Win32_VideoController and stores each adapter's name, compatibility, caption,
 * description and video processor text in a VideoController.
 */
using System.Management;

namespace ProtectionContent
{
  public class VideoController : DetectorBase
  {
    public string Name;
    public string AdapterCompatibility;
    public string Caption;
    public string Description;
    public string VideoProcessor;

    public static VideoController[] FindAll() => WmiQuery<VideoController>.Query("Select * From Win32_VideoController");
  }
}
