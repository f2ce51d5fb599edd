/*
 * Windows API entry points of user32 and kernel32 that the viewer's screen-capture guard and
 * MemoryPatchChecker call.
 */
using System;
using System.Runtime.InteropServices;

internal static class NativeMethods
{
  public enum ScreenFlag : uint
  {
    WDA_NONE = 0,
    WDA_MONITOR = 1,
  }

  [DllImport("user32.dll", SetLastError = true)]
  public static extern bool SetWindowDisplayAffinity(IntPtr hWnd, ScreenFlag dwAffinity);

  [DllImport("user32.dll", SetLastError = true)]
  public static extern bool GetWindowDisplayAffinity(IntPtr hWnd, out uint pdwAffinity);

  /// <summary>
  /// The affinity the window holds; WDA_NONE when the call fails.
  /// </summary>
  public static ScreenFlag GetWindowDisplayAffinity(IntPtr hWnd)
  {
    uint affinity;
    if (!NativeMethods.GetWindowDisplayAffinity(hWnd, out affinity))
      return ScreenFlag.WDA_NONE;
    return (ScreenFlag) affinity;
  }

  [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
  public static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

  [DllImport("kernel32.dll", SetLastError = true)]
  public static extern bool ReadProcessMemory(IntPtr hProcess, IntPtr lpBaseAddress, byte[] lpBuffer, int dwSize, out IntPtr lpNumberOfBytesRead);

  [DllImport("kernel32.dll", SetLastError = true)]
  public static extern bool CloseHandle(IntPtr hObject);

  [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
  public static extern IntPtr GetModuleHandle(string lpModuleName);
}
