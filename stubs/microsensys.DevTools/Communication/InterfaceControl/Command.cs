// Stand-in for the vendor library's reader command types: a named command (frame bytes, wait and
// error-handling options), the result and reader-information event data, and the result codes.
using System;
using System.Collections.Generic;

namespace microsensys.DevTools.Communication.InterfaceControl
{
    public class Command
    {
        public string Name { get; private set; }
        /// <summary>The frame sent; null for a marker, which is answered with Success.</summary>
        public List<byte> Bytes { get; private set; }
        public CommandInfo WaitInfo { get; private set; }
        public CommandInfo.ErrorHandling ErrorInfo { get; private set; }

        public Command(string _name)
        {
            Name = _name;
        }

        public Command(string _name, byte[] _bytes)
            : this(_name, _bytes, null)
        {
        }

        public Command(string _name, CommandInfo _waitInfo)
            : this(_name, null, _waitInfo)
        {
        }

        public Command(string _name, byte[] _bytes, CommandInfo _waitInfo, CommandInfo.ErrorHandling _errorHandling = null)
        {
            Name = _name;
            Bytes = (_bytes == null) ? null : new List<byte>(_bytes);
            WaitInfo = _waitInfo;
            ErrorInfo = _errorHandling;
        }
    }

    public class CommandInfo
    {
        /// <summary>Longest time the reader may take to answer.</summary>
        public class MaxWaitTime : CommandInfo
        {
            // the simulated reader answers at once
            public MaxWaitTime(int _ms) { }
        }

        /// <summary>A pause of this length before the command is answered.</summary>
        public class FixedWaitTime : CommandInfo
        {
            public int Milliseconds { get; private set; }
            public FixedWaitTime(int _ms) { Milliseconds = _ms; }
        }

        /// <summary>
        /// Repeat: a failed command is sent again, up to MaxFailCounter times, after which Break is
        /// reported. Continue: after that the list goes on; otherwise it ends with FunctionStopped.
        /// Without ErrorHandling a failed command is reported once and the list goes on.
        /// </summary>
        public class ErrorHandling : CommandInfo
        {
            public bool Repeat { get; private set; }
            public bool Continue { get; private set; }

            public ErrorHandling(bool _repeat, bool _continue, bool _third = false)
            {
                Repeat = _repeat;
                Continue = _continue;
            }
        }
    }

    public class CommandResultEventArgs : EventArgs
    {
        public string OperationName { get; private set; }
        public byte Result { get; private set; }
        public List<byte> Data { get; private set; }
        public int index { get; private set; }

        public CommandResultEventArgs(string _operationName, byte _result, List<byte> _data, int _index)
        {
            OperationName = _operationName;
            Result = _result;
            Data = _data ?? new List<byte>();
            index = _index;
        }
    }

    public class ReaderInformationEventArgs : EventArgs
    {
        public ReaderState readerState { get; private set; }
        public int readerIDAsInteger { get; private set; }

        public ReaderInformationEventArgs(ReaderState _state, int _readerId)
        {
            readerState = _state;
            readerIDAsInteger = _readerId;
        }
    }

    public enum ReaderState
    {
        UnknownReader = 1,
        UNKNOWN_READER = UnknownReader,
        Ready = 2
    }

    /// <summary>Transponder and reader answer codes.</summary>
    public enum eCommandResult : byte
    {
        Success = 0x00,
        TransponderNotFound = 0x01,
        TransponderTimeOut = 0x02,
        PragmaNotAllowedInCurrentState = 0x26,
        OperationNotPossibleDueToAFI = 0x54,
        WrongState = 0x56,
        FunctionStopped = 0xFE,
        /// <summary>The repeat counter of a command ran out.</summary>
        Break = 0xFF
    }

    /// <summary>Codes the interface itself reports.</summary>
    public enum ErrorCodeInterface : byte
    {
        NoAnswerReceived = 0xF0,
        OperationCanceled = 0xF1
    }

    public enum InterfaceType : short
    {
        HF = 1356,
        UHF = 868
    }

    public enum UHFScanType
    {
        Standard = 0,
        IND0906 = 1,
        Extended = 2
    }

    /// <summary>ProtocolType values of ReaderConnectionSettings, as read/write code names them.</summary>
    public static class ProtocolTypes
    {
        public const short ISO15693 = 3;
        public const short ISO15693_v4 = 4;
    }
}
