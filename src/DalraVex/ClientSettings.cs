/*
 * Data contract holding a string-keyed map of serials, which starts empty when created with new.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DalraVex
{
  [DataContract]
  internal class ClientSettings
  {
    [DataMember]
    public Dictionary<string, string> Serials { get; set; } = new Dictionary<string, string>();
  }
}
