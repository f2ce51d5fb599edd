/*
 * Shows a message box from a separate mshta process that runs a one-line VBScript MsgBox. The call
 * therefore returns at once without waiting for the user, and any failure to start the process is
 * swallowed.
 */
using System;
using System.Diagnostics;

public sealed class MessageBoxHelper
{
  public static void ShowError(string text)
  {
    MessageBoxHelper.ShowMessage("خطا", "کاربر گرامی: " + text, MessageFlags.Exclamation | MessageFlags.SystemModal | MessageFlags.Right | MessageFlags.RtlReading);
  }

  public static void ShowMessage(string title, string text, MessageFlags flags)
  {
    try
    {
      string arguments = string.Format("vbscript:(MsgBox(\"{0}\",{1},\"{2}\"))(window.close)", MessageBoxHelper.EscapeVbString(text), (int) flags, MessageBoxHelper.EscapeVbString(title));
      Process.Start("mshta", arguments);
    }
    catch
    {
    }
  }

  /// <summary>
  /// Doubles each quote so the text cannot end the VBScript string literal early; null passes
  /// through unchanged.
  /// </summary>
  private static string EscapeVbString(string value) => value == null ? null : value.Replace("\"", "\"\"");
}
