// Stand-in for the vendor's shared transponder type helper, from ISO/IEC 15693 UIDs as the reader returns them:
// least significant byte first, so byte 7 is 0xE0 and byte 6 the IC manufacturer code (ISO/IEC 7816-6), byte 5 the maker's chip code.
namespace SharedClasses
{
    public static class TagType
    {
        private const byte MfrST = 0x02;
        private const byte MfrNXP = 0x04;
        private const byte MfrInfineon = 0x05;
        private const byte MfrTI = 0x07;
        private const byte MfrFujitsu = 0x08;
        private const byte MfrEM = 0x16;

        private static byte Manufacturer(byte[] uid)
        {
            return uid.Length >= 8 && uid[7] == 0xE0 ? uid[6] : (byte)0x00;
        }

        /// <summary>The block access flag for the transponder's maker: 0x81 for TI, 0xA0 for NXP, 0x00 for any other.</summary>
        public static byte getTAGISOTypeFlag(byte[] uid)
        {
            switch (Manufacturer(uid))
            {
                case MfrTI: return 0x81;
                case MfrNXP: return 0xA0;
                default: return 0x00;
            }
        }

        /// <summary>True for a TI Tag-it HF-I Pro chip (chip code 0xC4/0xC5), the TI chip without the extra status area.</summary>
        public static bool is_iIDF(byte[] uid)
        {
            return Manufacturer(uid) == MfrTI && (uid[5] & 0xFE) == 0xC4;
        }

        /// <summary>The chip name, or the maker's name, or "" when the UID is unknown; memSize is the user memory in bytes, 0 when unknown.</summary>
        public static string getISO15693_ChipName(byte[] data, out int memSize)
        {
            memSize = 0;
            switch (Manufacturer(data))
            {
                case MfrNXP:
                    switch (data[5])
                    {
                        case 0x01: memSize = 112; return "NXP ICODE SLI";
                        case 0x02: memSize = 160; return "NXP ICODE SLI-S";
                        case 0x03: memSize = 32; return "NXP ICODE SLI-L";
                        default: return "NXP";
                    }
                case MfrTI:
                    switch (data[5] & 0xFE)
                    {
                        case 0x80: memSize = 256; return "TI Tag-it HF-I Plus";
                        case 0xC0: memSize = 32; return "TI Tag-it HF-I Standard";
                        case 0xC4: memSize = 32; return "TI Tag-it HF-I Pro";
                        default: return "TI";
                    }
                case MfrST: return "ST";
                case MfrInfineon: return "Infineon";
                case MfrFujitsu: return "Fujitsu";
                case MfrEM: return "EM";
                default: return "";
            }
        }
    }
}
