/*
 * Static command codes used to search for each transponder family. Single-byte codes sit beside
 * byte sequences taken from the DevTools iIDv4 protocol classes. getIIDG_CMD and getPicoTAG_CMD
 * share the same value.
 */
using microsensys.DevTools.Communication.Protocols.iIDv4;


namespace Control_RWdemo.Commands
{
    public struct ScanCommandBytes
    {
        public static byte getISO15693_CMD = 0x20;
        public static byte getISO14443B_CMD = 0xCB;
        public static byte getIIDL_CMD = 0xA1;
        public static byte getARIO_CMD = 0x8C;
        public static byte getIIDG_CMD = 0xB1;
        public static byte getICODE_CMD = 0x31;
        public static byte getPicoTAG_CMD = 0xB1;
        public static byte getIIDD_CMD = 0x88;
        public static byte getLEGIC_CMD = 0x71;
        public static byte getISO14443A_CMD = 0xC8;

        public static byte[] getUHF_EPC_CMDs = UHF_CMDs.ReadEPCCode;
        public static byte[] getHF_ISO15693_CMDs = HF_CMDs.ReadUID_ISO15693;
        public static byte[] getHF_ISO14443A_CMDs = HF_CMDs.ReadUID_ISO14443A;
        public static byte[] getHF_ISO14443B_CMDs = HF_CMDs.ReadUID_ISO14443B;
        public static byte[] getHF_iIDG_CMDs = HF_CMDs.ReadUID_iIDG;
        public static byte[] getLEGIC_UID_CMDs = LEGIC_CMDs.ReadUID_LEGIC_RF;
    }
}
