// Stand-in for the vendor library's NDEF handlers: they find an ISO 15693 transponder (NFC Forum
// Type 5 tag) through the InterfaceControl's own commands, read its capability container (the first
// 4 bytes of the memory) and then read, write or format the TLV data area that follows it.
using System;
using System.Collections.Generic;
using System.Linq;
using microsensys.DevTools.Communication.Protocols.iIDv4;
using microsensys.DevTools.DataStructures.NFC.CCBlocks;
using microsensys.DevTools.DataStructures.NFC.TLV_Blocks;

namespace microsensys.DevTools.Communication.InterfaceControl.ExtraHandlers
{
    /// <summary>
    /// Runs three NDEF jobs as chains of command lists on a shared InterfaceControl. Each handler
    /// subscribes to CommandResultChanged in its constructor and unsubscribes in Dispose, ignores
    /// results whose names lack the "NDEF " prefix, and keeps the UID from the search command for
    /// the later steps in OnResult. Reading and writing both begin with a search and a read of
    /// block 0 and check the capability container there; reading then reads every block up to the
    /// end of the data area, and writing sends block writes of an image that GetImage builds and
    /// WriteImage splits into blocks. Formatting reads up to 256 blocks to find the memory size,
    /// then writes a new CC with an empty message TLV from block 0. Each handler sets its done flag
    /// at its final event so that later results are ignored, and the frame format is v4 when
    /// ProtocolType is 4.
    /// </summary>
    public delegate void NdefTagFoundEventHandler(object sender, int _tagType, byte[] _uid, CCBlock_Base _ccBlock);
    public delegate void NdefProgressChangedEventHandler(object sender, int _done, int _total);
    public delegate void NfcTlvReadCompletedEventHandler(object sender, List<NFC_TLV> _tlvList);
    public delegate void NdefMessageReadEventHandler(object sender, NdefMessageTlv _message);
    public delegate void NdefFormatErrorEventHandler(object sender);
    public delegate void NdefMessageWrittenEventHandler(object sender, NdefMessageTlv _message, int _bytesUsedInTag);
    public delegate void NdefFormatCompletedEventHandler(object sender, CCBlock_Base _ccBlock);

    /// <summary>The command steps the three handlers share.</summary>
    public abstract class IntControlHandler_NDEF_Base : IDisposable
    {
        protected const int TagTypeNfc5 = 5;
        protected const int CCLength = 4;
        protected const string SearchName = "NDEF search ISO15693";

        private readonly InterfaceControl m_IntControl;
        protected byte[] m_uid;
        protected byte[] m_block0;

        protected IntControlHandler_NDEF_Base(InterfaceControl _intControl)
        {
            m_IntControl = _intControl;
            m_IntControl.CommandResultChanged += IntControl_CommandResultChanged;
        }

        public void Dispose()
        {
            m_IntControl.CommandResultChanged -= IntControl_CommandResultChanged;
        }

        private void IntControl_CommandResultChanged(object sender, CommandResultEventArgs e)
        {
            // only this handler's commands, and not the report of a canceled list
            if (!e.OperationName.StartsWith("NDEF ") || e.Result == (byte)ErrorCodeInterface.OperationCanceled)
                return;
            bool ok = e.Result == (byte)eCommandResult.Success;
            if (e.OperationName == SearchName)
                m_uid = ok ? e.Data.ToArray() : null;
            else
                OnResult(e.OperationName, ok, e.Data);
        }

        protected abstract void OnResult(string _name, bool _ok, List<byte> _data);

        protected void Send(List<Command> _commands)
        {
            m_IntControl.StartSendingCommands(_commands);
        }

        protected Command Search()
        {
            return IsV4
                ? new Command(SearchName, m_IntControl.getv4Command(0x50, HF_CMDs.ReadUID_ISO15693, StdParams.GET))
                : new Command(SearchName, m_IntControl.get3000Command(0x20, null));
        }

        protected Command ReadBlock(string _name, int _block)
        {
            return IsV4
                ? new Command(_name, m_IntControl.getv4Command(0x50, HF_CMDs.ReadBlock_ISO15693, new byte[] { StdParams.GET_byte, (byte)_block }))
                : new Command(_name, m_IntControl.get3000Command(0x41, new byte[] { (byte)_block }));
        }

        /// <summary>Write commands for the blocks that hold _image from memory byte _start on.</summary>
        protected List<Command> WriteImage(string _name, byte[] _image, int _start)
        {
            int blockSize = m_block0.Length;
            List<Command> commands = new List<Command>();
            for (int block = _start / blockSize; block * blockSize < _image.Length; block++)
            {
                byte[] data = new byte[blockSize];
                Array.Copy(_image, block * blockSize, data, 0, Math.Min(blockSize, _image.Length - block * blockSize));
                commands.Add(IsV4
                    ? new Command(_name, m_IntControl.getv4Command(0x50, HF_CMDs.WriteBlock_ISO15693, new byte[] { 0x00, (byte)block }.Concat(data).ToArray()))
                    : new Command(_name, m_IntControl.get3000Command(0x61, new byte[] { (byte)block }.Concat(data).ToArray())));
            }
            return commands;
        }

        /// <summary>Memory image from byte 0: block 0 as read, then _area from the end of the CC on.</summary>
        protected byte[] GetImage(byte[] _cc, byte[] _area)
        {
            int blockSize = m_block0.Length;
            byte[] image = new byte[(CCLength + _area.Length + blockSize - 1) / blockSize * blockSize];
            m_block0.CopyTo(image, 0);
            _cc.CopyTo(image, 0);
            _area.CopyTo(image, CCLength);
            return image;
        }

        private bool IsV4
        {
            get { return m_IntControl.ConnectionSettings.ProtocolType == 4; }
        }
    }

    public class IntControlHandler_NDEF_Read : IntControlHandler_NDEF_Base
    {
        public event NdefTagFoundEventHandler TagFound;
        public event NdefProgressChangedEventHandler ReadingProgressChanged;
        public event NfcTlvReadCompletedEventHandler NfcTlvReadCompleted;
        public event NdefMessageReadEventHandler NdefMessageRead;
        public event NdefFormatErrorEventHandler NdefFormatError;

        private CCblock_NfcType5 m_cc;
        private List<byte> m_memory;
        private int m_bytesToRead;
        private bool m_done;

        public IntControlHandler_NDEF_Read(InterfaceControl _intControl, bool _supportsNewTransparent, int _timeout_ms, int _retries)
            : base(_intControl)
        {
        }

        public void StartReading()
        {
            m_done = false;
            Send(new List<Command> { Search(), ReadBlock("NDEF read CC", 0) });
        }

        protected override void OnResult(string _name, bool _ok, List<byte> _data)
        {
            if (m_done)
                return;
            if (_name == "NDEF read CC")
            {
                m_cc = _ok ? new CCblock_NfcType5(_data.Take(CCLength).ToArray()) : null;
                if (m_uid == null || m_cc == null || !m_cc.IsValid)
                {
                    m_done = true;
                    if (m_uid != null)
                        TagFound?.Invoke(this, TagTypeNfc5, m_uid, null);
                    NdefFormatError?.Invoke(this);
                    return;
                }
                TagFound?.Invoke(this, TagTypeNfc5, m_uid, m_cc);
                m_block0 = _data.ToArray();
                m_memory = new List<byte>(m_block0);
                m_bytesToRead = m_cc.MemoryInBytes;
                List<Command> reads = new List<Command>();
                for (int block = 1; block * m_block0.Length < CCLength + m_bytesToRead; block++)
                    reads.Add(ReadBlock("NDEF read data", block));
                Send(reads);
                if (reads.Count == 0)
                    Completed();
            }
            else if (_name == "NDEF read data")
            {
                if (!_ok)
                {
                    m_done = true;
                    NfcTlvReadCompleted?.Invoke(this, null);
                    NdefMessageRead?.Invoke(this, null);
                    return;
                }
                m_memory.AddRange(_data);
                int bytesRead = Math.Min(m_memory.Count - CCLength, m_bytesToRead);
                ReadingProgressChanged?.Invoke(this, bytesRead, m_bytesToRead);
                if (bytesRead == m_bytesToRead)
                    Completed();
            }
        }

        private void Completed()
        {
            m_done = true;
            List<NFC_TLV> tlvs = NFC_TLV.Parse(m_memory.Skip(CCLength).Take(m_bytesToRead).ToArray());
            NfcTlvReadCompleted?.Invoke(this, tlvs);
            NdefMessageRead?.Invoke(this, tlvs?.OfType<NdefMessageTlv>().FirstOrDefault());
        }
    }

    public class IntControlHandler_NDEF_Write : IntControlHandler_NDEF_Base
    {
        public event NdefTagFoundEventHandler TagFound;
        public event NdefProgressChangedEventHandler WritingProgressChanged;
        public event NdefMessageWrittenEventHandler NdefMessageWritten;
        public event NdefFormatErrorEventHandler NdefFormatError;

        private readonly NdefMessageTlv m_message;
        private int m_writesDone;
        private int m_writesTotal;
        private int m_bytesUsed;
        private bool m_done;

        public IntControlHandler_NDEF_Write(NdefMessageTlv _message, InterfaceControl _intControl, bool _supportsNewTransparent)
            : base(_intControl)
        {
            m_message = _message;
        }

        public void StartWriting()
        {
            m_done = false;
            Send(new List<Command> { Search(), ReadBlock("NDEF read CC", 0) });
        }

        protected override void OnResult(string _name, bool _ok, List<byte> _data)
        {
            if (m_done)
                return;
            if (_name == "NDEF read CC")
            {
                if (m_uid == null)
                {
                    Finish(null);
                    return;
                }
                CCblock_NfcType5 cc = _ok ? new CCblock_NfcType5(_data.Take(CCLength).ToArray()) : null;
                if (cc == null || !cc.IsValid)
                {
                    m_done = true;
                    TagFound?.Invoke(this, TagTypeNfc5, m_uid, null);
                    NdefFormatError?.Invoke(this);
                    return;
                }
                TagFound?.Invoke(this, TagTypeNfc5, m_uid, cc);
                // the message TLV followed by the terminator TLV
                byte[] area = m_message.ToByteArray().Concat(new[] { NFC_TLV.TAG_TERMINATOR }).ToArray();
                if (cc.IsWriteDisabled || area.Length > cc.MemoryInBytes)
                {
                    Finish(null);
                    return;
                }
                m_block0 = _data.ToArray();
                m_bytesUsed = area.Length;
                List<Command> writes = WriteImage("NDEF write data", GetImage(cc.Bytes, area), CCLength);
                m_writesDone = 0;
                m_writesTotal = writes.Count;
                Send(writes);
            }
            else if (_name == "NDEF write data")
            {
                if (!_ok)
                {
                    Finish(null);
                    return;
                }
                m_writesDone++;
                WritingProgressChanged?.Invoke(this, m_writesDone, m_writesTotal);
                if (m_writesDone == m_writesTotal)
                    Finish(m_message);
            }
        }

        private void Finish(NdefMessageTlv _written)
        {
            m_done = true;
            NdefMessageWritten?.Invoke(this, _written, (_written == null) ? 0 : m_bytesUsed);
        }
    }

    public class IntControlHandler_NDEF_Format : IntControlHandler_NDEF_Base
    {
        public event NdefFormatCompletedEventHandler NdefFormatCompleted;

        private CCblock_NfcType5 m_cc;
        private int m_writesLeft;
        private bool m_done;

        public IntControlHandler_NDEF_Format(InterfaceControl _intControl, int _timeout_ms, int _retries)
            : base(_intControl)
        {
        }

        /// <summary>Finds the memory size by reading blocks up to the first that does not answer.</summary>
        public void StartFormatting()
        {
            m_done = false;
            List<Command> commands = new List<Command> { Search() };
            for (int block = 0; block < 256; block++)
                commands.Add(ReadBlock("NDEF probe " + block, block));
            Send(commands);
        }

        protected override void OnResult(string _name, bool _ok, List<byte> _data)
        {
            if (m_done)
                return;
            if (_name.StartsWith("NDEF probe "))
            {
                int block = int.Parse(_name.Substring("NDEF probe ".Length));
                if (_ok && block == 0)
                    m_block0 = _data.ToArray();
                if (_ok && block < 255)
                    return;
                if (m_uid == null || m_block0 == null)
                {
                    Finish(null);
                    return;
                }
                int memoryBytes = (_ok ? block + 1 : block) * m_block0.Length;
                m_cc = new CCblock_NfcType5(Math.Min((memoryBytes - CCLength) / 8, 255) * 8);
                // a fresh CC and an empty NDEF message TLV, then the terminator
                byte[] area = new NdefMessageTlv().ToByteArray().Concat(new[] { NFC_TLV.TAG_TERMINATOR }).ToArray();
                List<Command> writes = WriteImage("NDEF format write", GetImage(m_cc.Bytes, area), 0);
                m_writesLeft = writes.Count;
                Send(writes);
            }
            else if (_name == "NDEF format write")
            {
                if (!_ok)
                    Finish(null);
                else if (--m_writesLeft == 0)
                    Finish(m_cc);
            }
        }

        private void Finish(CCBlock_Base _cc)
        {
            m_done = true;
            NdefFormatCompleted?.Invoke(this, _cc);
        }
    }
}
