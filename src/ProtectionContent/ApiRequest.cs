/*
 * Data contract for a request carrying a token, a message and its creation time in whole Unix
 * seconds, serialized under lowercase member names.
 */
using System;
using System.Runtime.Serialization;

namespace ProtectionContent
{
  [DataContract]
  public class ApiRequest
  {
    public ApiRequest()
    {
    }

    public ApiRequest(string token, string message = "")
    {
      Token = token;
      Message = message;
      UnixTime = GetCurrentUnixTimestamp();
    }

    [DataMember(Name="token")]
    public string Token { get; set; }

    [DataMember(Name="message")]
    public string Message { get; set; }

    [DataMember(Name="unixtime")]
    public string UnixTime { get; set; }

    private string GetCurrentUnixTimestamp() => GetUnixTimestamp(DateTime.UtcNow);

    /// <summary>
    /// Seconds since the Unix epoch, truncated to int, so 90.7 seconds gives "90".
    /// </summary>
    private string GetUnixTimestamp(DateTime dateTime) => ((int)(dateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
  }
}
