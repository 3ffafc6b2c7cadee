// Stand-in for the vendor library's NFC Forum TLV block: tag, length (1 byte, or 0xFF and 2 bytes)
// and value, as stored in the data area of an NFC tag.
using System.Collections.Generic;

namespace microsensys.DevTools.DataStructures.NFC.TLV_Blocks
{
    public class NFC_TLV
    {
        public const byte TAG_NULL = 0x00;
        public const byte TAG_NDEF_MESSAGE = 0x03;
        public const byte TAG_TERMINATOR = 0xFE;

        private readonly byte[] m_value;

        public byte Tag { get; private set; }
        public virtual byte[] Value
        {
            get { return m_value; }
        }

        public NFC_TLV(byte _tag, byte[] _value)
        {
            Tag = _tag;
            m_value = _value ?? new byte[0];
        }

        /// <summary>Bytes the TLV takes in the tag: NULL and terminator TLVs are one byte.</summary>
        public int TotalByteLength
        {
            get
            {
                if (Tag == TAG_NULL || Tag == TAG_TERMINATOR)
                    return 1;
                int length = Value.Length;
                return 1 + (length < 0xFF ? 1 : 3) + length;
            }
        }

        public byte[] ToByteArray()
        {
            List<byte> bytes = new List<byte> { Tag };
            if (Tag == TAG_NULL || Tag == TAG_TERMINATOR)
                return bytes.ToArray();
            byte[] value = Value;
            if (value.Length < 0xFF)
            {
                bytes.Add((byte)value.Length);
            }
            else
            {
                bytes.Add(0xFF);
                bytes.Add((byte)(value.Length >> 8));
                bytes.Add((byte)value.Length);
            }
            bytes.AddRange(value);
            return bytes.ToArray();
        }

        /// <summary>
        /// Reads the TLVs from the start of a data area up to and including the terminator. Returns
        /// null when a TLV runs past the end of the bytes given.
        /// </summary>
        public static List<NFC_TLV> Parse(byte[] _area)
        {
            List<NFC_TLV> list = new List<NFC_TLV>();
            int pos = 0;
            while (pos < _area.Length)
            {
                byte tag = _area[pos++];
                if (tag == TAG_NULL)
                    continue;
                if (tag == TAG_TERMINATOR)
                {
                    list.Add(new NFC_TLV(tag, null));
                    break;
                }
                if (pos >= _area.Length)
                    return null;
                int length = _area[pos++];
                if (length == 0xFF)
                {
                    if (pos + 2 > _area.Length)
                        return null;
                    length = (_area[pos] << 8) | _area[pos + 1];
                    pos += 2;
                }
                if (pos + length > _area.Length)
                    return null;
                byte[] value = new byte[length];
                System.Array.Copy(_area, pos, value, 0, length);
                pos += length;
                list.Add(tag == TAG_NDEF_MESSAGE ? new NdefMessageTlv(value) : new NFC_TLV(tag, value));
            }
            return list;
        }
    }
}
