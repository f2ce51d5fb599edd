/*
 * Holds the Windows product name and install date that HashingExtensions.GetWindowsInfo reads.
 */
using System;

public sealed class InstallInfo
{
  private String _ProductName;
  private DateTime _InstallDate;

  public String GetProductName()
  {
    return _ProductName;
  }
  public void SetProductName(String pValue)
  {
    _ProductName = pValue;
  }

  public DateTime GetInstallDate()
  {
    return _InstallDate;
  }
  public void SetInstallDate(DateTime pValue)
  {
    _InstallDate = pValue;
  }
}
