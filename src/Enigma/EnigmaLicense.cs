/*
 * Plain holder of license fields. All of them are strings with no data-contract attributes, and
 * each stays null until assigned.
 */
namespace Enigma
{
  public sealed class EnigmaLicense
  {
    public string Id { get; set; }

    public string Keys { get; set; }

    public string Owner { get; set; }

    public string Source { get; set; }

    public string DateTime { get; set; }

    public string ProductId { get; set; }

    public string Destination { get; set; }

    public string HashDecrypted { get; set; }

    public string HashEncrypted { get; set; }
  }
}
