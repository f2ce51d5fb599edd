/*
 * Shows fatal error and update dialogs through MessageForm and always ends the process afterwards.
 * Each error passes a short code, which the help button appends to the support URL as a redirect
 * parameter.
 */
using System;
using System.Diagnostics;

public sealed class ErrorHandler
{
  private static readonly string FileNotFoundCode = "noFile";
  private static readonly string NoInternetCode = "noInternet";
  private static readonly string InvalidHashCode = "invalidHash";
  private static readonly string OpenFileErrorCode = "openFileError";
  private static readonly string UnsupportedExtensionCode = "extensionNotSupported";
  private static readonly string InvalidResultCode = "invalidResult";

  /// <summary>
  /// For the code noFile, the help URL is the support URL followed by /?redirect=noFile.
  /// </summary>
  private static void OpenHelp(string code) => Process.Start(ProgramEntry.productInfo.GetSupportUrl() + "/?redirect=" + code);

  /// <summary>
  /// Both buttons exit with code 0, the help button after opening the help page. Only closing the
  /// window without pressing a button reaches the exit with the error-specific code.
  /// </summary>
  private static void ShowAndExit(string message1, string message2, string errCode, int exitCode)
  {
    using (MessageForm form = new MessageForm("توجه", message1, message2, "خروج", () => Environment.Exit(0), "راهنما", () =>
    {
      ErrorHandler.OpenHelp(errCode);
      Environment.Exit(0);
    }))
      form.ShowDialog();
    Environment.Exit(exitCode);
  }

  /// <summary>
  /// Error exit codes run from -1 for a missing file to -6 for an invalid server result, one per
  /// method below.
  /// </summary>
  public static void ShowFileNotFound() => ErrorHandler.ShowAndExit("فایل مورد نظر شما وجود ندارد.", "ممکن است فایل شما پاک شده یا ناقص دانلود شده باشد.", ErrorHandler.FileNotFoundCode, -1);

  /// <summary>
  /// The download button opens the website's /update page, and every path, including closing the
  /// window, exits with code 0. The version is formatted in the current culture's float format.
  /// </summary>
  public static void ShowUpdateAvailable(float version)
  {
    using (MessageForm form = new MessageForm("توجه", "کاربر گرامی نسخه جدید آماده دریافت می باشد.", string.Format("جهت دریافت نسخه {0} بر روی دکمه دریافت کلیک کنید.", version), "دریافت", () =>
    {
      Process.Start(ProgramEntry.productInfo.GetWebsiteUrl() + "/update");
      Environment.Exit(0);
    }, "خروج", () => Environment.Exit(0)))
      form.ShowDialog();
    Environment.Exit(0);
  }

  public static void ShowServerUnreachable() => ErrorHandler.ShowAndExit("برقراری ارتباط با سرور امکان پذیر نمی باشد.", "اگر فیلترشکن باز هست آن را بسته و مجددا سعی کنید.", ErrorHandler.NoInternetCode, -2);

  public static void ShowCorruptFile() => ErrorHandler.ShowAndExit("این فایل خراب شده است.", "لطفا مجدد دانلود کنید و از فیلتر شکن استفاده نکنید.", ErrorHandler.InvalidHashCode, -3);

  public static void ShowDisplayError() => ErrorHandler.ShowAndExit("خطایی هنگام نمایش فایل رخ داده است.", "لطفا یک بار سیستم را ریست کرده و مجدد سعی نمایید.", ErrorHandler.OpenFileErrorCode, -4);

  public static void ShowUnsupportedType() => ErrorHandler.ShowAndExit("این نوع فایل پشتیبانی نمیشود.", "برای اطلاعات بیشتر به راهنمای سایت مراجه کنید.", ErrorHandler.UnsupportedExtensionCode, -5);

  public static void ShowInvalidResult() => ErrorHandler.ShowAndExit("نتیجه نامعتبر از سرور دریافت شد.", "اگر فیلترشکن باز هست آن را بسته و مجددا سعی کنید.", ErrorHandler.InvalidResultCode, -6);
}
