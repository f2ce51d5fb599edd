// The test's own publisher server on the product's WebsiteUrl: answers the version it is given,
// with the request's token or another, refuses every serial, and keeps the requests it got.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Threading;
using ProtectionContent;

/// <summary>
/// Listens on the product's WebsiteUrl with a prefix ending in "/". While a test drives the
/// program, requests are answered on a background thread.
/// </summary>
internal sealed class TestServer : IDisposable
{
  private readonly HttpListener listener = new HttpListener();
  private readonly string version;
  private readonly string token;
  /// <summary>
  /// Holds each request's path and parsed body in arrival order, so tests can check which calls
  /// were made and what they carried.
  /// </summary>
  public readonly List<KeyValuePair<string, ApiRequest>> Requests = new List<KeyValuePair<string, ApiRequest>>();

  public TestServer(string version, string token = null)
  {
    this.version = version;
    this.token = token;
    listener.Prefixes.Add(ProgramEntry.productInfo.GetWebsiteUrl() + "/");
    listener.Start();
    // The thread is a background thread, so it never holds the test process open.
    new Thread(Serve) { IsBackground = true }.Start();
  }

  private void Serve()
  {
    while (listener.IsListening)
    {
      HttpListenerContext context;
      try
      {
        // Close in Dispose makes a blocked GetContext throw HttpListenerException, which ends the
        // loop.
        context = listener.GetContext();
      }
      catch (HttpListenerException)
      {
        return;
      }
      ApiRequest request = (ApiRequest) new DataContractJsonSerializer(typeof(ApiRequest)).ReadObject(context.Request.InputStream);
      lock (Requests)
        Requests.Add(new KeyValuePair<string, ApiRequest>(context.Request.Url.AbsolutePath, request));
      // Every path other than /api/version gets compressed SerialNotFound, so each activation is
      // refused.
      string message = context.Request.Url.AbsolutePath == "/api/version" ? version : ResultCode.SerialNotFound.ToString().CompressToBase64();
      // A token passed to the constructor replaces the echoed one, so the program sees a reply
      // that does not match its request.
      ApiResponse response = new ApiResponse { Time = "0", Token = token ?? request.Token, Message = message };
      new DataContractJsonSerializer(typeof(ApiResponse)).WriteObject(context.Response.OutputStream, response);
      context.Response.Close();
    }
  }

  public void Dispose() => listener.Close();
}
