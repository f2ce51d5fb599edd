// Drives the program's windows under X as a user would: finds a top-level window by its title,
// types and presses keys through xdotool, and closes a window as a window manager's close button
// does (WM_DELETE_WINDOW). Runs Security.exe in a child process and reads its exit code.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Xunit;

internal sealed class Desktop : IDisposable
{
  [DllImport("libX11")] private static extern IntPtr XOpenDisplay(IntPtr name);
  [DllImport("libX11")] private static extern int XCloseDisplay(IntPtr display);
  [DllImport("libX11")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
  [DllImport("libX11")] private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
  [DllImport("libX11")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
  [DllImport("libX11")] private static extern int XGetWindowProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr offset, IntPtr length, bool delete, IntPtr type, out IntPtr actualType, out int format, out IntPtr items, out IntPtr after, out IntPtr data);
  [DllImport("libX11")] private static extern int XGetWindowAttributes(IntPtr display, IntPtr window, int[] attributes);
  [DllImport("libX11")] private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, long[] xevent);
  [DllImport("libX11")] private static extern int XFlush(IntPtr display);
  [DllImport("libX11")] private static extern int XFree(IntPtr data);
  [DllImport("libX11")] private static extern IntPtr XSetErrorHandler(XErrorHandler handler);

  private delegate int XErrorHandler(IntPtr display, IntPtr error);

  // A window may close between listing and reading it. Xlib's own handler would end the test
  // process on the error that gives, so the error is ignored and the window skipped.
  private static readonly XErrorHandler ignoreErrors = (display, error) => 0;

  private readonly IntPtr display = XOpenDisplay(IntPtr.Zero);
  private readonly Process process;
  private readonly StringBuilder errors = new StringBuilder();

  /// <summary>Starts Security.exe from the test output with the arguments and extra environment.</summary>
  public Desktop(string[] args, params string[] environment)
  {
    XSetErrorHandler(ignoreErrors);
    ProcessStartInfo start = new ProcessStartInfo("mono", "Security.exe " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
    {
      WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
      UseShellExecute = false,
      RedirectStandardError = true,
      RedirectStandardOutput = true
    };
    for (int i = 0; i < environment.Length; i += 2)
      start.EnvironmentVariables[environment[i]] = environment[i + 1];
    process = Process.Start(start);
    process.ErrorDataReceived += (sender, e) => { lock (errors) errors.AppendLine(e.Data); };
    process.OutputDataReceived += (sender, e) => { };
    process.BeginErrorReadLine();
    process.BeginOutputReadLine();
  }

  /// <summary>What the program and the programs it started wrote to standard error so far.</summary>
  public string Errors { get { lock (errors) return errors.ToString(); } }

  /// <summary>The mapped top-level window with this title, waited for up to 60 s.</summary>
  public IntPtr WaitForWindow(string title)
  {
    for (Stopwatch watch = Stopwatch.StartNew(); watch.Elapsed.TotalSeconds < 60; Thread.Sleep(200))
    {
      if (process.HasExited)
        throw new Exception("exited with " + process.ExitCode + " before showing " + title + "\n" + Errors);
      foreach (IntPtr window in TopWindows())
        if (Title(window) == title)
          return window;
    }
    throw new TimeoutException("no window " + title + "\n" + Errors);
  }

  public bool HasWindow(string title) => TopWindows().Exists(window => Title(window) == title);

  private List<IntPtr> TopWindows()
  {
    List<IntPtr> windows = new List<IntPtr>();
    IntPtr root, parent, children;
    int count;
    XQueryTree(display, XDefaultRootWindow(display), out root, out parent, out children, out count);
    int[] attributes = new int[34];
    for (int i = 0; i < count; i++)
    {
      IntPtr window = Marshal.ReadIntPtr(children, i * IntPtr.Size);
      // map_state, at byte 92 of XWindowAttributes, is IsViewable (2) for a shown window.
      if (XGetWindowAttributes(display, window, attributes) != 0 && attributes[23] == 2)
        windows.Add(window);
    }
    if (children != IntPtr.Zero)
      XFree(children);
    return windows;
  }

  private string Title(IntPtr window)
  {
    IntPtr type, items, after, data;
    int format;
    if (XGetWindowProperty(display, window, XInternAtom(display, "_NET_WM_NAME", false), IntPtr.Zero, (IntPtr) 1024, false, IntPtr.Zero, out type, out format, out items, out after, out data) != 0 || data == IntPtr.Zero)
      return null;
    byte[] bytes = new byte[(int) items];
    Marshal.Copy(data, bytes, 0, bytes.Length);
    XFree(data);
    return Encoding.UTF8.GetString(bytes);
  }

  /// <summary>Focuses the window, then runs xdotool with the arguments, such as "type", "abc".</summary>
  public static void Xdotool(IntPtr window, params string[] args)
  {
    Run("xdotool", "windowfocus --sync " + window);
    Run("xdotool", string.Join(" ", Array.ConvertAll(args, a => "'" + a + "'")));
  }

  /// <summary>Puts an executable at file that adds the path it was called by to marker.</summary>
  public static void Recorder(string file, string marker)
  {
    Directory.CreateDirectory(Path.GetDirectoryName(file));
    File.WriteAllText(file, "#!/bin/sh\necho \"$0\" >> '" + marker + "'\n");
    Run("chmod", "+x '" + file + "'");
  }

  public static string Run(string file, string arguments)
  {
    using (Process tool = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
    {
      string output = tool.StandardOutput.ReadToEnd();
      tool.WaitForExit();
      return output;
    }
  }

  /// <summary>Asks the window to close, as the close button of a window manager does.</summary>
  public void Close(IntPtr window)
  {
    long[] message = new long[24];
    message[0] = 33; // ClientMessage
    message[4] = (long) window;
    message[5] = (long) XInternAtom(display, "WM_PROTOCOLS", false);
    message[6] = 32;
    message[7] = (long) XInternAtom(display, "WM_DELETE_WINDOW", false);
    XSendEvent(display, window, false, IntPtr.Zero, message);
    XFlush(display);
  }

  /// <summary>The exit code as a process sees it: its low byte, so -3 reads as 253.</summary>
  public static int Code(int exitCode) => exitCode & 0xFF;

  public int WaitForExit()
  {
    Assert.True(process.WaitForExit(60000), "still running\n" + Errors);
    process.WaitForExit();
    return process.ExitCode;
  }

  public bool HasExited => process.HasExited;

  public void Dispose()
  {
    if (!process.HasExited)
      process.Kill();
    process.WaitForExit();
    XCloseDisplay(display);
  }
}
