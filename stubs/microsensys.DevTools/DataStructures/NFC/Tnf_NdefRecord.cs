// Stand-in for the vendor library's NDEF type name format values (NFC Forum NDEF, TNF field).
namespace microsensys.DevTools.DataStructures.NFC
{
    public enum Tnf_NdefRecord : byte
    {
        EMPTY = 0x00,
        WELL_KNOWN = 0x01,
        MEDIA_TYPE = 0x02,
        ABSOLUTE_URI = 0x03,
        EXTERNAL_TYPE = 0x04,
        UNKNOWN = 0x05,
        UNCHANGED = 0x06,
        RESERVED = 0x07
    }
}
