// Stand-in for the vendor library's frame layouts. Both layouts are this stand-in's own:
// 3000 frame: [0x02, param count, command, params..., checksum, 0x03]
// v4 frame:   [0x04, length high, length low, 0x00, group, command id (2 bytes), params..., checksum, 0x03]
// The checksum is the XOR of all bytes before it. The simulated reader reads these frames back.
using System.Collections.Generic;

namespace microsensys.DevTools.Communication.Protocols
{
    internal static class Frames
    {
        internal const byte Start3000 = 0x02;
        internal const byte StartV4 = 0x04;
        internal const byte End = 0x03;

        internal static byte[] Build3000(byte _cmd, byte[] _params)
        {
            List<byte> frame = new List<byte> { Start3000, (byte)(_params?.Length ?? 0), _cmd };
            if (_params != null)
                frame.AddRange(_params);
            return Close(frame);
        }

        internal static byte[] BuildV4(byte _group, byte[] _cmdId, byte[] _params)
        {
            int length = 3 + (_params?.Length ?? 0);
            List<byte> frame = new List<byte> { StartV4, (byte)(length >> 8), (byte)length, 0x00, _group, _cmdId[0], _cmdId[1] };
            if (_params != null)
                frame.AddRange(_params);
            return Close(frame);
        }

        private static byte[] Close(List<byte> _frame)
        {
            byte checksum = 0;
            foreach (byte b in _frame)
                checksum ^= b;
            _frame.Add(checksum);
            _frame.Add(End);
            return _frame.ToArray();
        }
    }

    /// <summary>Indexes into a 3000 frame.</summary>
    public enum IndexsCommand
    {
        PARAM_Length = 1,
        COMMAND_Code = 2,
        PARAM_Offset = 3
    }

    /// <summary>ProtocolType values of ReaderConnectionSettings.</summary>
    public static class Protocol_Types
    {
        public const short ProtocolType_3000 = 3;
        public const short ProtocolType_iIDBUS = 4;
    }

    /// <summary>Bits of ReaderConnectionSettings.TagSystem: the tag families a search covers.</summary>
    public static class MaskValues
    {
        public const uint Mask_ISO15693 = 0x0001;
        public const uint Mask_ISO14443A = 0x0002;
        public const uint Mask_ISO15696Antiollision = 0x0004;
        public const uint Mask_iIDG = 0x0008;
        public const uint Mask_ISO14443Antiollision = 0x0010;
        public const uint Mask_ISO14443B = 0x0020;
        public const uint Mask_PICOTAG = 0x0040;
        public const uint Mask_iIDD = 0x0080;
        public const uint Mask_ICODE = 0x0100;
        public const uint Mask_iIDL = 0x0200;
        public const uint Mask_LEGIC = 0x0800;
    }

    /// <summary>
    /// Unwraps a frame carried in a CAN envelope. The simulated reader is reached directly, so no
    /// frame is ever wrapped and the result is empty (the callers then use the frame as it is).
    /// </summary>
    public static class ProtocolCheckPCan
    {
        public static byte[] GetCommandBytes(byte[] _frame)
        {
            return new byte[0];
        }
    }

    /// <summary>Unwraps a frame carried in a UDP envelope; as ProtocolCheckPCan, never wrapped here.</summary>
    public static class ProtocolCheckUdp
    {
        public static byte[] GetPCanCommandBytes(byte[] _frame)
        {
            return new byte[0];
        }
    }
}
