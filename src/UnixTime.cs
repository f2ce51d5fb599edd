/*
 * Turns a point in time into the text of whole Unix seconds, counted as ApiRequest counts them.
 */
using System;

public static class UnixTime
{
  public static string ToTimestampText(DateTime dateTime) => ((int) (dateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
}
