/*
 * Data contract grouping a license id, hash, serial, system info text and product id, all held as
 * strings.
 */
using System.Runtime.Serialization;

namespace ProtectionContent
{
  [DataContract]
  internal class License
  {
    [DataMember]
    public string Id { get; set; }

    [DataMember]
    public string Hash { get; set; }

    [DataMember]
    public string Serial { get; set; }

    [DataMember]
    public string SysInfo { get; set; }

    [DataMember]
    public string ProductId { get; set; }
  }
}
