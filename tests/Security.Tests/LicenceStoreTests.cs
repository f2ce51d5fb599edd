// The licence store: RegistryConfig over RegistryLicenseStore and EncodedString, in HKCU.
using System;
using System.Security.Cryptography;
using Microsoft.Win32;
using Xunit;

public class LicenceStoreTests : IDisposable
{
  /// <summary>
  /// Each test instance works under its own GUID subkey, so values never cross tests. Dispose
  /// deletes the whole tree, and the false argument keeps a test that never created the key from
  /// failing there.
  /// </summary>
  private readonly string path = @"Software\SecurityTests\" + Guid.NewGuid();

  private RegistryConfig Store(string password)
  {
    // Read and write keys get the same password so that a written value reads back.
    RegistryConfig store = new RegistryConfig(path, "tests-application-uid");
    store.SetReadKey(new EncodedString(password));
    store.SetWriteKey(new EncodedString(password));
    return store;
  }

  public void Dispose() => Registry.CurrentUser.DeleteSubKeyTree(path, false);

  [Fact]
  public void ValueReadsBackIsStoredMaskedAndDeletes()
  {
    RegistryConfig store = Store("first password");
    store["licence"] = "<EnigmaLicense />";

    Assert.Equal("<EnigmaLicense />", store["licence"]);
    string raw = (string) Registry.CurrentUser.OpenSubKey(path).GetValue("licence");
    // The raw registry value must not contain the plain XML, which shows the value is stored
    // transformed.
    Assert.DoesNotContain("EnigmaLicense", raw);
    store.DeleteValue("licence");
    Assert.Null(store["licence"]);
    Assert.Null(Registry.CurrentUser.OpenSubKey(path).GetValue("licence"));
  }

  [Fact]
  public void SelfTestPasses()
  {
    Assert.True(Store("first password").SelfTest());
  }

  [Fact]
  public void HasValueNeedsAValueThatReadsUnderThePassword()
  {
    // An existing but empty key is created first, showing that HasValue needs more than the key
    // being present.
    Registry.CurrentUser.CreateSubKey(path).Close();
    RegistryConfig store = Store("first password");
    Assert.False(store.HasValue());

    store["licence"] = "<EnigmaLicense />";
    Assert.True(store.HasValue());

    // Changing only the write key is enough for HasValue to turn false and for reading the stored
    // value to throw CryptographicException.
    store.SetWriteKey(new EncodedString("second password"));
    Assert.False(store.HasValue());
    Assert.Throws<CryptographicException>(() => store["licence"]);
  }

  [Fact]
  public void KeyExistsOnceTheFirstWriteCreatesIt()
  {
    RegistryConfig store = Store("first password");
    // Neither the constructor nor a read creates the registry key; only the first write does.
    Assert.False(store.KeyExists());
    Assert.Null(store["licence"]);

    store["licence"] = "<EnigmaLicense />";
    Assert.True(store.KeyExists());
    Assert.NotNull(Registry.CurrentUser.OpenSubKey(path));
  }
}
