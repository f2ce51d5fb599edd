/*
 * Keeps license values in a writable HKEY_CURRENT_USER subkey through RegistryLicenseStore. The
 * caller sets the read and write keys separately, and they are handed to the store on every
 * access. A missing subkey is created on the first write, and KeyExists reports whether the store
 * currently holds an open key.
 */
using Microsoft.Win32;
using System;
using System.Security.Cryptography;
using System.Text;

public sealed class RegistryConfig
{
  public string keyPath;
  private RegistryLicenseStore store;
  private EncodedString readKey;
  private EncodedString writeKey;

  public RegistryConfig(string subKeyName, string appUid)
  {
    this.keyPath = subKeyName;
    try
    {
      // Any failure while opening the key or building the store surfaces as the generic Invalid
      // Config! exception.
      this.store = new RegistryLicenseStore(Registry.CurrentUser.OpenSubKey(this.keyPath, true), appUid);
    }
    catch
    {
      throw new Exception("Invalid Config!");
    }
  }

  public EncodedString GetReadKey() => this.readKey;

  public void SetReadKey(EncodedString value) => this.readKey = value;

  public EncodedString GetWriteKey() => this.writeKey;

  public void SetWriteKey(EncodedString value) => this.writeKey = value;

  public string this[string key]
  {
    get => this.store.ReadProtectedValue(key, (string) this.GetWriteKey());
    set
    {
      try
      {
        if (this.store.registry == null)
          this.store.registry = Registry.CurrentUser.CreateSubKey(this.keyPath);
        this.store.SaveProtectedValue(key, value, (string) this.GetReadKey());
      }
      catch
      {
        throw new Exception("Invalid Config!");
      }
    }
  }

  public bool KeyExists() => this.store.registry != null;

  /// <summary>
  /// Round-trips a throwaway value under a unique name: it writes the value, reads it back, deletes
  /// it and compares. The value is 30 to 49 PBKDF2 bytes read as ASCII text, derived from a 300 to
  /// 599 byte salt, a 400 to 499 byte password and 10000 to 10999 iterations. Any exception yields
  /// false.
  /// </summary>
  public bool SelfTest()
  {
    string key = string.Format("{0}-{1}-{2}", Guid.NewGuid(), Guid.NewGuid(), DateTime.Now.Ticks);
    byte[] salt = new byte[HashingExtensions.Rng.Next(300, 600)];
    byte[] password = new byte[HashingExtensions.Rng.Next(400, 500)];
    HashingExtensions.Rng.NextBytes(salt);
    HashingExtensions.Rng.NextBytes(password);
    string value;
    using (Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(password, salt, HashingExtensions.Rng.Next(10000, 11000)))
      value = Encoding.ASCII.GetString(rfc2898DeriveBytes.GetBytes(HashingExtensions.Rng.Next(30, 50)));
    try
    {
      this[key] = value;
      string stored = this[key];
      this.DeleteValue(key);
      return stored == value;
    }
    catch
    {
    }
    return false;
  }

  public bool HasValue() => this.store.ValidateLicense((string) this.GetWriteKey());

  public void DeleteValue(string key) => this.store.ResetLicense(key, (string) this.GetReadKey());
}
