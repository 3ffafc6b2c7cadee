// Stand-in for the vendor library's NFC capability containers (NFC Forum Type 2 and Type 5 tags):
// magic number, version and access conditions, data area size.
namespace microsensys.DevTools.DataStructures.NFC.CCBlocks
{
    public abstract class CCBlock_Base
    {
        public byte[] Bytes { get; protected set; }
        /// <summary>True when the magic number and major version are those of an NDEF formatted tag.</summary>
        public abstract bool IsValid { get; }
        public abstract bool IsWriteDisabled { get; }
        public abstract int MemoryInBytes { get; }
    }

    /// <summary>Type 2: E1h, version 10h, data area size / 8, access (00h read/write, 0Fh read only).</summary>
    public class CCblock_NfcType2 : CCBlock_Base
    {
        public CCblock_NfcType2(byte[] _cc)
        {
            Bytes = _cc;
        }

        public override bool IsValid
        {
            get { return Bytes.Length >= 4 && Bytes[0] == 0xE1 && (Bytes[1] >> 4) == 1; }
        }

        public override bool IsWriteDisabled
        {
            get { return (Bytes[3] & 0x0F) != 0; }
        }

        public override int MemoryInBytes
        {
            get { return Bytes[2] * 8; }
        }
    }

    /// <summary>
    /// Type 5 (4-byte form): E1h, version (bits 7-6 major = 1, bits 5-4 minor) with read access
    /// (bits 3-2) and write access (bits 1-0, 00b = always), data area size / 8, feature flags.
    /// </summary>
    public class CCblock_NfcType5 : CCBlock_Base
    {
        public CCblock_NfcType5(byte[] _cc)
        {
            Bytes = _cc;
        }

        /// <summary>A fresh container for a data area of the given size (read and write always allowed).</summary>
        public CCblock_NfcType5(int _dataAreaBytes)
            : this(new byte[] { 0xE1, 0x40, (byte)(_dataAreaBytes / 8), 0x00 })
        {
        }

        public override bool IsValid
        {
            get { return Bytes.Length >= 4 && Bytes[0] == 0xE1 && (Bytes[1] >> 6) == 1; }
        }

        public override bool IsWriteDisabled
        {
            get { return (Bytes[1] & 0x03) != 0; }
        }

        public override int MemoryInBytes
        {
            get { return Bytes[2] * 8; }
        }
    }
}
