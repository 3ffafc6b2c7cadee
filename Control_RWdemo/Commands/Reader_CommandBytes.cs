/*
 * Groups reader command codes by action: read, write and lock. Each struct holds single-byte codes
 * per tag family plus v4 byte sequences from the DevTools iIDv4 classes. The read and write codes
 * of a family sit in matching fields. The ISO15693 option-flag code and its v4 sequence are
 * identical in all three groups.
 */
using microsensys.DevTools.Communication.Protocols.iIDv4;

namespace Control_RWdemo.Commands
{
    /// <summary>
    /// Block sizes in the names, such as 8, 16, 32 and 64, tell the block unit each family's read
    /// command works in.
    /// </summary>
    public struct ReadCommandBytes
    {
        public static byte ISO15693_SetOptionFlag_CMD = 0x21;
        public static byte ISO15693_ReadBlock_CMD = 0x41;
        public static byte ISO15693_ReadBlockAddressed_CMD = 0x43;
        public static byte ISO14443B_ReadBlock32_CMD = 0xD1;
        public static byte IIDL_ReadBlock64_CMD = 0xDF;
        public static byte IIDG_ReadBlock16_CMD = 0x93;
        public static byte ICODE_ReadData_CMD = 0x31;
        public static byte PicoTAG_ReadBlock8_CMD = 0xB7;
        public static byte IIDG_ReadBlock8_CMD = 0xB3;
        public static byte IIDD_ReadBlock_CMD = 0x82;
        public static byte ISO14443A_ReadBlock16_CMD = 0xC9;

        public static byte[] v4_EPC_ReadWords_CMDs = UHF_CMDs.ReadWords;
        public static byte[] v4_ISO15693_SetOptionFlag_CMDs = Reader_CMDs.GetSetOptionflag;
        public static byte[] v4_ISO15693_ReadBlock_CMDs = HF_CMDs.ReadBlock_ISO15693;

    }

    /// <summary>
    /// Mirrors ReadCommandBytes field by field. ISO14443-A writes use a 4-byte block, whereas its
    /// read uses 16.
    /// </summary>
    public struct WriteCommandBytes
    {
        public static byte ISO15693_SetOptionFlag_CMD = 0x21;
        public static byte ISO15693_WriteBlock_CMD = 0x61;
        public static byte ISO15693_WriteBlockAddressed_CMD = 0x65;
        public static byte ISO14443B_WriteBlock32_CMD = 0xD0;
        public static byte IIDL_WriteBlock64_CMD = 0xDE;
        public static byte IIDG_WriteBlock16_CMD = 0x92;
        public static byte ICODE_WriteData_CMD = 0x30;
        public static byte PicoTAG_WriteBlock8_CMD = 0xB6;
        public static byte IIDD_WriteBlock_CMD = 0x42;
        public static byte ISO14443A_WriteBlock4_CMD = 0xCA;

        public static byte[] v4_EPC_WriteWord_CMDs = UHF_CMDs.WriteWord;
        public static byte[] v4_ISO15693_SetOptionFlag_CMDs = Reader_CMDs.GetSetOptionflag;
        public static byte[] v4_ISO15693_WriteBlock_CMDs = HF_CMDs.WriteBlock_ISO15693;

    }

    /// <summary>
    /// Only ISO15693 has lock codes in this set.
    /// </summary>
    public struct LockCommandBytes
    {
        public static byte ISO15693_SetOptionFlag_CMD = 0x21;
        public static byte ISO15693_LockBlock_CMD = 0x62;

        public static byte[] v4_ISO15693_SetOptionFlag_CMDs = Reader_CMDs.GetSetOptionflag;
        public static byte[] v4_ISO15693_LockBlock_CMDs = HF_CMDs.LockBlock_ISO15693;

    }


}
