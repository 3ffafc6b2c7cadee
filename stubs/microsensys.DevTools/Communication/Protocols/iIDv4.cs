// Stand-in for the vendor library's v4 command identifiers. Each command is a 2-byte id sent with a
// group byte (0x10 reader, 0x30 UHF, 0x50 HF, 0x70 LEGIC); the id values are this stand-in's own
// numbering, which the simulated reader understands.
namespace microsensys.DevTools.Communication.Protocols.iIDv4
{
    public static class StdParams
    {
        public const byte GET_byte = 0x00;
        public const byte SET_byte = 0x01;
        public static readonly byte[] GET = { GET_byte };
        public static readonly byte[] SET = { SET_byte };
    }

    public static class Reader_CMDs
    {
        public static readonly byte[] GetReaderInformation = { 0x00, 0x01 };
        public static readonly byte[] GetHardwareInformation = { 0x00, 0x02 };
        public static readonly byte[] SelectAntenna = { 0x00, 0x03 };
        public static readonly byte[] StopScript = { 0x00, 0x04 };
        public static readonly byte[] GetSetOptionflag = { 0x00, 0x05 };
        public static readonly byte[] GetSetRFState = { 0x00, 0x06 };
        public static readonly byte[] AutoOffUhf = { 0x00, 0x07 };
    }

    public static class HF_CMDs
    {
        public static readonly byte[] ReadUID_ISO15693 = { 0x01, 0x01 };
        public static readonly byte[] ReadBlock_ISO15693 = { 0x01, 0x02 };
        public static readonly byte[] WriteBlock_ISO15693 = { 0x01, 0x03 };
        public static readonly byte[] LockBlock_ISO15693 = { 0x01, 0x04 };
        public static readonly byte[] ReadUID_ISO14443A = { 0x02, 0x01 };
        public static readonly byte[] ReadUID_ISO14443B = { 0x03, 0x01 };
        public static readonly byte[] ReadUID_iIDG = { 0x04, 0x01 };
    }

    public static class LEGIC_CMDs
    {
        public static readonly byte[] ReadUID_LEGIC_RF = { 0x05, 0x01 };
    }

    public static class UHF_CMDs
    {
        public static readonly byte[] ReadEPCCode = { 0x06, 0x01 };
        public static readonly byte[] ReadWords = { 0x06, 0x02 };
        public static readonly byte[] WriteWord = { 0x06, 0x03 };
        public static readonly byte[] ExtendedDirectCustomCommands = { 0x06, 0x04 };
        public static readonly byte[] ReadTemperature = { 0x06, 0x05 };
        public static readonly byte[] GetSensorUHF = { 0x06, 0x06 };
        public static readonly byte[] ISO18000_6C_Direct = { 0x06, 0x07 };
    }

    public static class CMDs
    {
        /// <summary>Frame asking the reader for its ID (this also ends an RF operation).</summary>
        public static byte[] Reader_ReadReaderID()
        {
            return Frames.BuildV4(0x10, Reader_CMDs.GetReaderInformation, StdParams.GET);
        }
    }
}

namespace microsensys.DevTools.Communication.Protocols.iID3000Pro
{
    public static class CMDs
    {
        /// <summary>Frame of the 3000 reader-ID command (0xF6). The simulated link is never Bluetooth.</summary>
        public static byte[] Reader_ReadReaderID(bool _isBT)
        {
            return Frames.Build3000(0xF6, null);
        }
    }
}
