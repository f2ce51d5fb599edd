/*
 * Detects changes to the leading bytes of an exported native function. The constructor records a
 * baseline copy read from the function's address in this process, and IsModified rereads the same
 * number of bytes and compares them.
 */
using System;
using System.Diagnostics;

public sealed class MemoryPatchChecker
{
  private readonly byte[] originalBytes;
  private readonly IntPtr moduleHandle;
  private readonly string functionName;

  public MemoryPatchChecker(IntPtr moduleHandle, string functionName, int byteCount = 40)
  {
    this.moduleHandle = moduleHandle;
    this.functionName = functionName;
    this.originalBytes = this.ReadFunctionBytes(byteCount);
  }

  private byte[] ReadFunctionBytes(int count)
  {
    byte[] buffer = new byte[count];
    IntPtr currentProcess = Process.GetCurrentProcess().Handle;
    IntPtr procAddress = NativeMethods.GetProcAddress(this.moduleHandle, this.functionName);
    IntPtr bytesRead;
    if (!NativeMethods.ReadProcessMemory(currentProcess, procAddress, buffer, count, out bytesRead))
      throw new Exception("Init failed!");
    NativeMethods.CloseHandle(currentProcess);
    return buffer;
  }

  /// <summary>
  /// Compares against the bytes present at construction, so a change made before the checker was
  /// created goes unnoticed. A failed reread throws Init failed! here too.
  /// </summary>
  public bool IsModified() => !ByteArrays.ArrayEquals(this.originalBytes, this.ReadFunctionBytes(this.originalBytes.Length));
}
