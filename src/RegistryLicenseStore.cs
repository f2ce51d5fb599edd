/*
 * Stores values in a registry key as Base64 AES cipher text. The key and IV come from the password
 * and the application's Uid through PBKDF2, so a value only reads back under the password it was
 * saved with. The key stays null until RegistryConfig creates it on the first write.
 */
using Microsoft.Win32;
using System;
using System.Security.Cryptography;
using System.Text;

public sealed class RegistryLicenseStore
{
  public RegistryKey registry;
  private readonly string appUid;

  public RegistryLicenseStore(RegistryKey registry, string appUid)
  {
    this.registry = registry;
    this.appUid = appUid;
  }

  public void SaveProtectedValue(string name, string value, string password)
  {
    byte[] data = Encoding.UTF8.GetBytes(value);
    using (Aes aes = this.CreateAes(password))
    using (ICryptoTransform encryptor = aes.CreateEncryptor())
      this.registry.SetValue(name, Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length)));
    this.registry.Flush();
  }

  /// <summary>
  /// Null where the key or the value is missing; a wrong password throws CryptographicException.
  /// </summary>
  public string ReadProtectedValue(string name, string password)
  {
    if (!(this.registry?.GetValue(name) is string stored))
      return null;
    byte[] data = Convert.FromBase64String(stored);
    using (Aes aes = this.CreateAes(password))
    using (ICryptoTransform decryptor = aes.CreateDecryptor())
      return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
  }

  /// <summary>
  /// True when the key holds at least one value and every value decrypts with the password.
  /// </summary>
  public bool ValidateLicense(string password)
  {
    if (this.registry == null || this.registry.ValueCount == 0)
      return false;
    try
    {
      foreach (string name in this.registry.GetValueNames())
        this.ReadProtectedValue(name, password);
      return true;
    }
    catch (CryptographicException)
    {
      return false;
    }
  }

  /// <summary>
  /// Deletes the value when it decrypts with the password; a missing value is left alone.
  /// </summary>
  public void ResetLicense(string name, string password)
  {
    if (this.ReadProtectedValue(name, password) == null)
      return;
    this.registry.DeleteValue(name);
    this.registry.Flush();
  }

  private Aes CreateAes(string password)
  {
    Aes aes = Aes.Create();
    using (Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(this.appUid)))
    {
      aes.Key = deriveBytes.GetBytes(32);
      aes.IV = deriveBytes.GetBytes(16);
    }
    return aes;
  }
}
