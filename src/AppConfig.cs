/*
 * Holds the name, version, content path, owner, license and content mode that the viewer reads,
 * and provides a generic XML deserializer. FromXml builds an XmlSerializer for any type T and
 * reads through an XmlReader that ignores DTDs and resolves no external resources.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

public sealed class AppConfig
{
    private String _Name;
    private String _Version;
    private String _Path;
    private String _Owner;
    private Enigma.EnigmaLicense _License;
    private ContentMode _ContentType;

    /// <summary>
    /// Leaves every reference field null and _ContentType at its enum default until the setters are
    /// called.
    /// </summary>
    public AppConfig()
    { }

    public String GetName()
    {
        return _Name;
    }
    public void SetName(String pValue)
    {
        _Name = pValue;
    }

    public String GetVersion()
    {
        return _Version;
    }
    public void SetVersion(String pValue)
    {
        _Version = pValue;
    }

    public String GetPath()
    {
        return _Path;
    }
    public void SetPath(String pValue)
    {
        _Path = pValue;
    }

    public String GetOwner()
    {
        return _Owner;
    }
    public void SetOwner(String pValue)
    {
        _Owner = pValue;
    }

    public Enigma.EnigmaLicense GetLicense()
    {
        return _License;
    }
    public void SetLicense(Enigma.EnigmaLicense pValue)
    {
        _License = pValue;
    }

    public ContentMode GetContentType()
    {
        return _ContentType;
    }
    public void SetContentType(ContentMode pValue)
    {
        _ContentType = pValue;
    }

    public static T FromXml<T>(string data)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
        System.IO.StringReader stringReader = new System.IO.StringReader(data);
        // DtdProcessing.Ignore skips a DOCTYPE instead of throwing, and a null XmlResolver stops
        // the reader from fetching external entities.
        XmlReaderSettings settings = new XmlReaderSettings()
        {
            DtdProcessing = DtdProcessing.Ignore,
            XmlResolver = null
        };
        T result;
        using (XmlReader xmlReader = XmlReader.Create(stringReader, settings))
        {
            // Malformed XML, or a root element that does not fit T, makes Deserialize throw
            // InvalidOperationException, which passes up to the caller.
            result = (T)xmlSerializer.Deserialize(xmlReader);
        }
        stringReader.Close();
        return result;
    }
}
