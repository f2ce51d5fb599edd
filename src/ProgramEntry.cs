/*
 * The start: reads the product's settings, opens the licence store, checks the packed file named
 * on the command line and the machine, fills licenseData from the file's header and runs the
 * viewer. Unhandled exceptions are shown in ExceptionForm; one that ends Main ends the process
 * with a non-zero code, since the viewer's snapshot thread would keep it alive.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Enigma;

public static class ProgramEntry
{
  public static readonly ProductInfo productInfo = new ProductInfo();
  public static readonly AppConfig licenseData = new AppConfig();
  public static readonly Icon AppIcon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
  public static readonly RegistryConfig licenseStore = new RegistryConfig(@"Software\" + productInfo.GetUid(), productInfo.GetUid());

  static ProgramEntry()
  {
    EncodedString key = new EncodedString(productInfo.GetUid());
    licenseStore.SetReadKey(key);
    licenseStore.SetWriteKey(key);
  }

  [STAThread]
  public static void Main(string[] args)
  {
    Application.ThreadException += (sender, e) => ProgramEntry.ShowException(e.Exception);
    try
    {
      if (args.Length == 0 || !File.Exists(args[0]))
        ErrorHandler.ShowFileNotFound();
      if (VirtualMachineDetector.IsVirtualMachine())
      {
        MessageBoxHelper.ShowError("اجرای برنامه در ماشین مجازی امکان پذیر نمی باشد.");
        return;
      }
      if (!licenseStore.SelfTest())
      {
        MessageBoxHelper.ShowError("ذخیره مجوز روی این سیستم امکان پذیر نمی باشد.");
        return;
      }
      ProgramEntry.LoadFile(args[0]);
      Application.Run(new ViewerForm());
    }
    catch (Exception ex)
    {
      ProgramEntry.ShowException(ex);
      Environment.Exit(1);
    }
  }

  /// <summary>
  /// Sets the path, the version and a licence holding the Id, product id and cipher-text hash of
  /// the file's 76-byte header. A file too short for the header gives the corrupt-file dialog.
  /// </summary>
  internal static void LoadFile(string path)
  {
    byte[] header = new byte[76];
    using (FileStream stream = File.OpenRead(path))
    {
      if (stream.Read(header, 0, header.Length) != header.Length)
        ErrorHandler.ShowCorruptFile();
    }
    ProductKeyBlob blob = new ProductKeyBlob(header);
    licenseData.SetPath(path);
    licenseData.SetVersion(productInfo.GetVersion());
    licenseData.SetLicense(new EnigmaLicense()
    {
      Id = new Guid(blob.GetId()).ToString(),
      ProductId = blob.GetProductId().ToString(),
      HashEncrypted = blob.GetHashEncrypted().ToString()
    });
  }

  private static void ShowException(Exception exception)
  {
    using (ExceptionForm form = new ExceptionForm(exception.Message, exception.StackTrace))
      form.ShowDialog();
  }
}
