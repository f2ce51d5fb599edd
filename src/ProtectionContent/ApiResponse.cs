/*
 * Data contract for a server reply holding time, token and message strings under lowercase names.
 */
using System.Runtime.Serialization;

namespace ProtectionContent
{
  [DataContract]
  public class ApiResponse
  {
    [DataMember(Name="time")]
    public string Time { get; set; }

    [DataMember(Name="token")]
    public string Token { get; set; }

    [DataMember(Name="message")]
    public string Message { get; set; }
  }
}
