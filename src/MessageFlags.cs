/*
 * VBScript MsgBox style values that MessageBoxHelper combines into the box's flags.
 */
using System;

[Flags]
public enum MessageFlags
{
  Exclamation = 48,
  SystemModal = 4096,
  Right = 524288,
  RtlReading = 1048576,
}
