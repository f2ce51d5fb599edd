/*
 * Stand-in for the publisher's update and licence server, on HttpListener:
 * mono Server.exe [newest-version] [prefix], by default 1.0 and http://localhost:5080/.
 * /api/version answers the newest version. /api/activate prints the serial and product id of the
 * licence it is sent and, as a licence server stand-in, always refuses: SerialNotFound.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using ProtectionContent;

internal static class Program
{
  private static void Main(string[] args)
  {
    string newest = args.Length > 0 ? args[0] : "1.0";
    HttpListener listener = new HttpListener();
    listener.Prefixes.Add(args.Length > 1 ? args[1] : "http://localhost:5080/");
    listener.Start();
    Console.WriteLine("Listening; newest version " + newest);
    while (true)
    {
      HttpListenerContext context = listener.GetContext();
      try
      {
        ApiRequest request = Read<ApiRequest>(context.Request.InputStream);
        string message;
        if (context.Request.Url.AbsolutePath == "/api/version")
          message = newest;
        else if (context.Request.Url.AbsolutePath == "/api/activate")
        {
          License license = Read<License>(new MemoryStream(Encoding.UTF8.GetBytes(request.Message.DecompressFromBase64())));
          Console.WriteLine("Activation refused: serial {0}, product {1}", license.Serial, license.ProductId);
          message = ResultCode.SerialNotFound.ToString().CompressToBase64();
        }
        else
        {
          context.Response.StatusCode = 404;
          continue;
        }
        ApiResponse response = new ApiResponse { Time = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), Token = request.Token, Message = message };
        new DataContractJsonSerializer(typeof(ApiResponse)).WriteObject(context.Response.OutputStream, response);
      }
      catch (Exception e)
      {
        Console.WriteLine(e.Message);
        context.Response.StatusCode = 400;
      }
      finally
      {
        context.Response.Close();
      }
    }
  }

  private static T Read<T>(Stream stream) => (T) new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
}
