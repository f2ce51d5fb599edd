/*
 * Posts an ApiRequest as JSON to the publisher's server and reads its ApiResponse. An unreachable
 * server, an answer that is no ApiResponse, or one whose token is not the request's ends the
 * process through ErrorHandler.
 */
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ProtectionContent
{
  internal static class ApiClient
  {
    public static ApiResponse Send(string address, ApiRequest request)
    {
      byte[] answer = null;
      try
      {
        using (WebClient client = new WebClient())
        {
          client.Headers[HttpRequestHeader.ContentType] = "application/json";
          answer = client.UploadData(address, "POST", Encoding.UTF8.GetBytes(ApiClient.ToJson(request)));
        }
      }
      catch (WebException)
      {
        ErrorHandler.ShowServerUnreachable();
      }
      ApiResponse response = null;
      try
      {
        using (MemoryStream stream = new MemoryStream(answer))
          response = (ApiResponse) new DataContractJsonSerializer(typeof (ApiResponse)).ReadObject(stream);
      }
      catch (SerializationException)
      {
      }
      if (response == null || response.Token != request.Token)
        ErrorHandler.ShowInvalidResult();
      return response;
    }

    /// <summary>
    /// The data contract as JSON text.
    /// </summary>
    public static string ToJson<T>(T value)
    {
      using (MemoryStream stream = new MemoryStream())
      {
        new DataContractJsonSerializer(typeof (T)).WriteObject(stream, value);
        return Encoding.UTF8.GetString(stream.ToArray());
      }
    }
  }
}
