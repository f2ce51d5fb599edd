/*
 * Runs a WMI query and turns each result into a DetectorBase subtype. It uses either a
 * caller-supplied filter or a default mapping that copies same-named properties into the type's
 * public string fields.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Reflection;

public static class WmiQuery<T> where T : DetectorBase, new()
{
  private static readonly int MaxValueLength = 100;

  public static T[] RunQuery(string queryString, Func<ManagementObject, T> findByManagementObject)
  {
    List<T> objList = new List<T>();
    using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(queryString))
    {
      // An exception from the mapper skips only that object, and a null result means the filter
      // rejected it.
      using (ManagementObjectCollection managementObjects = managementObjectSearcher.Get())
      foreach (ManagementObject managementObject in managementObjects)
      using (managementObject)
      {
        try
        {
          T obj = findByManagementObject(managementObject);
          if (obj != null)
            objList.Add(obj);
        }
        catch
        {
        }
      }
      return objList.ToArray();
    }
  }

  public static T[] Query(string queryString) => WmiQuery<T>.RunQuery(queryString, WmiQuery<T>.MapToObject);

  public static T MapToObject(ManagementObject managementObject)
  {
    T instance = new T();
    foreach (FieldInfo field in typeof (T).GetFields())
    {
      try
      {
        object propertyValue = managementObject.GetPropertyValue(field.Name);
        if (propertyValue != null)
        {
          string str = propertyValue.ToString();
          // Values longer than MaxValueLength are cut, so a 150-character value keeps its first
          // 100. A field with no matching WMI property throws here and keeps its default of null.
          field.SetValue(instance, str.Length > WmiQuery<T>.MaxValueLength ? str.Substring(0, WmiQuery<T>.MaxValueLength) : str);
        }
      }
      catch
      {
      }
    }
    return instance;
  }
}
