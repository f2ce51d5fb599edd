/*
 * Holds a fixed 76-byte product-key record and converts it to and from bytes with BinaryReader and
 * BinaryWriter, always in one field order. The order is: 16-byte Id, two UInt64 hashes, UInt16
 * product id, 16-byte ASCII owner name, Int64 tick count, 16-byte password, UInt16 trailer. The
 * byte constructor and ToBytes must keep that order in step, because nothing in the data marks
 * where one field ends and the next begins. The setters enforce the fixed array and name lengths
 * that keep the total at 76.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

public sealed class ProductKeyBlob
{
    // 76 bytes
    private readonly int MaxByte = 76;
    /// <summary>
    /// Fixed width of the owner-name field. Shorter names are padded with PaddingChar on write and
    /// trimmed on read.
    /// </summary>
    private readonly int MaxName = 16;
    private readonly byte[] _Id = new byte[16];
    private String _OwnerName;
    /// <summary>
    /// Left at the char default '\0'. That is both the pad that ToBytes writes and the character
    /// that SetOwnerName trims.
    /// </summary>
    private readonly char PaddingChar;
    private UInt64 _HashDecrypted;
    private UInt64 _HashEncrypted;
    private UInt16 _ProductId;
    private DateTime _DateTime;
    private readonly byte[] _Password = new byte[16];
    private UInt16 _DummySize;


    /// <summary>
    /// Leaves the owner name null. SetOwnerName must be called before ToBytes, ToString or Equals,
    /// since all three use the name.
    /// </summary>
    public ProductKeyBlob()
    {
    }

    public ProductKeyBlob(byte[] pData)
    {
        // Checked first, so a wrong-sized buffer fails here rather than partway through with a
        // half-filled record.
        if (pData.Length != MaxByte)
            throw new Exception("Invalid Length!");

        using (MemoryStream ms = new MemoryStream(pData))
        using (BinaryReader reader = new BinaryReader(ms))
        {
            // The reads must follow ToBytes' write order exactly: 16+8+8+2+16+8+16+2 adds up to
            // the 76 checked above.
            SetId(reader.ReadBytes(_Id.Length));
            SetHashDecrypted(reader.ReadUInt64());
            SetHashEncrypted(reader.ReadUInt64());
            SetProductId(reader.ReadUInt16());
            // Reads all 16 bytes including the padding. SetOwnerName then strips the pad
            // characters from both ends.
            SetOwnerName(Encoding.ASCII.GetString(reader.ReadBytes(MaxName)));
            // Stored as raw ticks, so the DateTime comes back with Kind Unspecified.
            SetDateTime(new DateTime(reader.ReadInt64()));
            SetPassword(reader.ReadBytes(_Password.Length));
            SetDummySize(reader.ReadUInt16());
        }
    }

    public byte[] GetId()
    {
        return _Id;
    }
    public void SetId(byte[] pData)
    {
        if (pData.Length != _Id.Length)
            throw new Exception(string.Format("Length must be {0}", _Id.Length));
        // Copies into the field's own array, so later changes to pData do not reach the record.
        // GetId, however, hands out that internal array itself.
        Array.Copy(pData, _Id, _Id.Length);
    }

    public UInt64 GetHashDecrypted()
    {
        return _HashDecrypted;
    }
    public void SetHashDecrypted(UInt64 hashDecrypted)
    {
        _HashDecrypted = hashDecrypted;
    }

    public UInt64 GetHashEncrypted()
    {
        return _HashEncrypted;
    }
    public void SetHashEncrypted(UInt64 hashEncrypted)
    {
        _HashEncrypted = hashEncrypted;
    }

    public UInt16 GetProductId()
    {
        return _ProductId;
    }
    public void SetProductId(UInt16 productId)
    {
        _ProductId = productId;
    }

    public String GetOwnerName()
    {
        return _OwnerName;
    }
    public void SetOwnerName(String pOwnerName)
    {
        // The limit is counted in characters. ASCII encoding in ToBytes writes one byte per
        // character, replacing non-ASCII characters with '?', so 16 characters fill the field
        // exactly.
        if (pOwnerName.Length > MaxName)
            throw new Exception(string.Format("Max value is {0} bytes!", MaxName));
        _OwnerName = pOwnerName.Trim(PaddingChar);
    }

    public DateTime GetDateTime()
    {
        return _DateTime;
    }
    public void SetDateTime(DateTime pDateTime)
    {
        _DateTime = pDateTime;
    }

    public byte[] GetPassword()
    {
        return _Password;
    }
    public void SetPassword(byte[] pData)
    {
        if (pData.Length != _Password.Length)
            throw new Exception(string.Format("Length must be {0}", _Password.Length));
        Array.Copy(pData, _Password, _Password.Length);
    }

    public UInt16 GetDummySize()
    {
        return _DummySize;
    }
    public void SetDummySize(UInt16 dummySize)
    {
        _DummySize = dummySize;
    }

    public byte[] ToBytes()
    {
        using (MemoryStream ms = new MemoryStream())
        using (BinaryWriter w = new BinaryWriter(ms))
        {
            w.Write(this.GetId());
            w.Write(this.GetHashDecrypted());
            w.Write(this.GetHashEncrypted());
            w.Write(this.GetProductId());
            // PadRight brings the name to exactly MaxName characters, so this field always takes
            // 16 bytes.
            w.Write(Encoding.ASCII.GetBytes(_OwnerName.PadRight(MaxName, PaddingChar)));
            w.Write(this.GetDateTime().Ticks);
            w.Write(this.GetPassword());
            w.Write(this.GetDummySize());

            byte[] st = ms.ToArray();
            // Guards the layout: any change to the field sizes shows up here as an exception
            // instead of producing a record of the wrong size.
            if (st.Length != MaxByte)
                throw new Exception("Invalid length!");
            return st;
        }
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        // new Guid(byte[]) needs exactly 16 bytes, which the fixed Id and password arrays always
        // supply.
        sb.AppendLine(string.Format("Id            : {0} ( {1} bytes )", new Guid(GetId()), GetId().Length));
        sb.AppendLine(string.Format("HashDecrypted : {0} ( {1} bytes )", GetHashDecrypted(), 8));
        sb.AppendLine(string.Format("HashEncrypted : {0} ( {1} bytes )", GetHashEncrypted(), 8));
        sb.AppendLine(string.Format("ProductId     : {0} ( {1} bytes )", GetProductId(), 2));
        sb.AppendLine(string.Format("OwnerName     : {0} ( {1} bytes, max length {2} bytes )", GetOwnerName(), GetOwnerName().Length, MaxName));
        sb.AppendLine(string.Format("DateTime      : {0} ( {1} bytes )", GetDateTime(), 8));
        sb.AppendLine(string.Format("Password      : {0} ( {1} bytes )", new Guid(GetPassword()), GetPassword().Length));
        sb.AppendLine(string.Format("DummySize     : {0} ( {1} bytes )", GetDummySize(), 2));
        return sb.ToString();
    }

    public override bool Equals(object obj)
    {
        if (obj is ProductKeyBlob other)
        {
            // Compares every field that the byte layout carries. Arrays go through
            // ByteArrays.ArrayEquals, and the owner name uses ordinal string Equals.
            return 
                ByteArrays.ArrayEquals(GetId(), other.GetId()) &&
                GetHashDecrypted().Equals(other.GetHashDecrypted()) &&
                GetHashEncrypted().Equals(other.GetHashEncrypted()) &&
                GetProductId().Equals(other.GetProductId()) &&
                GetOwnerName().Equals(other.GetOwnerName()) &&
                GetDateTime().Equals(other.GetDateTime()) &&
                ByteArrays.ArrayEquals(GetPassword(), other.GetPassword()) &&
                GetDummySize().Equals(other.GetDummySize());
        }
        return false;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
