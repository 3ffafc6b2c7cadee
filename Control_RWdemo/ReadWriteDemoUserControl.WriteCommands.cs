/*
 * Turns a write request (a byte range given by a start offset and a length, plus the data) into an
 * ordered list of reader commands for the transponder family named by the operation string. Each
 * branch maps the byte range onto that tag's fixed block size and block offset. When the range
 * starts or ends inside a block, it queues reads of those boundary blocks, then queues one write
 * per block with the data placed at its in-block position. The split of a partial last block is
 * recorded in the shared m_Offset fields. m_Offset, the temporary byte lists and m_PicoTagParams
 * are reset first, so every call starts a fresh write. Commands are built through m_IntControl,
 * either in the 3000 command format or in the v4 format, depending on the connection's protocol
 * type.
 */
using System;
using System.Collections.Generic;

namespace Control_RWdemo
{
    using microsensys.DevTools.Communication.InterfaceControl;
    using microsensys.DevTools.Communication.Protocols.iIDv4;
    using microsensys.DevTools.Converter;
    using System.Windows;
    using System.Windows.Controls;
    using SharedClasses;
    using static Control_RWdemo.Commands.ReadCommandBytes;
    using static Control_RWdemo.Commands.WriteCommandBytes;
    using HelperClasses;
    using microsensys.DevTools;

    public partial class ReadWriteDemoUserControl : UserControl
    {

        #region Methods

        /// <summary>
        /// Returns the commands in the order they are built: any configuration or antenna selection
        /// step, then the boundary block reads, then the block writes in ascending address order.
        /// _from and _length are byte positions counted from the start of the tag's writable area,
        /// before the per-family block offset is added. _antenna is only used by the UHF branches
        /// and defaults to 255.
        /// </summary>
        private List<Command> GetWriteOperationCommands(string _operationName, byte[] _uid, string _tagID, int _from, int _length, byte[] _data, Byte _antenna = 255)
        {
            // Logs the request before any shared state is changed; the operation name is printed
            // under the TagFound label.
            Tracer.WriteLine(string.Format("StartWrite. TagFound: {0}, ID: {1}, From: {2}, Length: {3}, DataToWrite: {4}",
                          _operationName,
                          HEXString.FromByteArray(_uid, " "),
                          _from,
                          _length,
                          HEXString.FromByteArray(_data, " ")));

            // Reset before any branch runs, so after this call the offset fields hold only what
            // this call set; branches that skip an assignment leave the reset value in place.
            m_Offset.Reset();
            m_localTempBytes.Clear();
            m_localBytesToComplete.Clear();
            m_PicoTagParams.Reset();

            // Working copy of _data that the block loops consume from the front, so the caller's
            // array keeps its contents.
            var localDataToWrite = new List<Byte>();
            localDataToWrite.AddRange(_data);

            // Bytes per block and the block number that tag byte 0 maps to; every branch that
            // computes addresses sets both first.
            Byte blockLength = 0x00;
            Byte startBlockOffset = 0;

            List<Command> TabWriteCmd = new List<Command>();
            List<Byte> BlockPayload = new List<byte>();

            // A zero or negative length queues nothing here, so only the placeholder command at
            // the end is returned.
            if (_length > 0)
            {
                // The operation name string selects the tag family; an unmatched name falls to the
                // empty default and yields only the placeholder command.
                switch (_operationName)
                {
                    case "search for inside contactless pico-TAG transponder":

                        // This config block read is always the first PicoTAG command, which is why
                        // the partial-end check below compares the count with 2 instead of 1.
                        TabWriteCmd.Add(new Command("reading PicoTAG config block (3)", m_IntControl.get3000Command(IIDG_ReadBlock8_CMD, new byte[] { 3 })));

                        Byte blockType = 0b01000000;
                        blockLength = 8;
                        startBlockOffset = 3;


                        // Example: _from 10 and _length 9 give first block 1, in-block offset 2
                        // and last block (10 + 9 - 1) / 8 = 2; after adding the offset of 3, the
                        // range covers blocks 4 and 5.
                        var currentblock = _from / 8;
                        m_Offset.BlockByteOffset = _from % 8;
                        var endBlock = (_from + _length - 1) / 8;

                        // Only the block indices move by startBlockOffset; BlockByteOffset stays
                        // relative to the block.
                        currentblock += startBlockOffset;
                        endBlock += startBlockOffset;

                        Byte pageByte = 0;

                        // A range starting mid-block needs that block's current contents, because
                        // the writes below always cover whole blocks. Block numbers above 255 set
                        // the blockType bit in the page byte and send block - 256 + 3 as the
                        // address, so block 300 goes out as page 0x40, address 47.
                        if (m_Offset.BlockByteOffset != 0)
                        {
                            TabWriteCmd.Add(new Command("reading offset bytes", m_IntControl.get3000Command(PicoTAG_ReadBlock8_CMD, new byte[] { (currentblock > 255) ? (Byte)(pageByte | blockType) : pageByte, (byte)((currentblock > 255) ? currentblock - 256 + 3 : currentblock) })));
                        }
                        // End falls inside a block: with the values above, (2 + 9) % 8 = 3, so the
                        // last block takes 3 new bytes and keeps its remaining 5 existing bytes.
                        if (((m_Offset.BlockByteOffset + _length) % 8) != 0)
                        {
                            // Count < 2 means only the config read is queued, that is, no offset
                            // read was added; otherwise the end block is read only if it differs
                            // from the block already read, so one block is never read twice.
                            if (TabWriteCmd.Count < 2 || endBlock != currentblock)
                            {
                                TabWriteCmd.Add(new Command("reading bytes to complete block", m_IntControl.get3000Command(PicoTAG_ReadBlock8_CMD, new byte[] { (endBlock > 255) ? (Byte)(pageByte | blockType) : pageByte, (byte)((endBlock > 255) ? endBlock - 256 + 3 : endBlock) })));
                            }
                            // NumBytesToCopy new bytes at the front of the last block plus
                            // NumBytesToComplete existing bytes behind them always add up to one
                            // full block.
                            m_Offset.CompleteLastBlockToWrite = true;
                            m_Offset.NumBytesToComplete = 8 - (m_Offset.BlockByteOffset + _length) % 8;
                            m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % 8;
                        }

                        BlockPayload.Clear();
                        // Zero placeholders stand in for the bytes before _from in the first
                        // block, so the first data byte lands at BlockByteOffset; the offset read
                        // above fetches the block these positions belong to.
                        for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                        {
                            BlockPayload.Add(0x00);
                        }

                        // One write per block, in ascending order; only the first block carries
                        // offset placeholders.
                        for (int block = currentblock; block <= endBlock; block++)
                        {
                            // Takes data bytes in order until the block is full and pads with
                            // zeros only once _data runs out; the count taken is not capped by
                            // _length, so the zero tail lines up with NumBytesToComplete only when
                            // _data holds exactly _length bytes.
                            while (BlockPayload.Count < blockLength)
                            {
                                if (localDataToWrite.Count > 0)
                                {
                                    BlockPayload.Add(localDataToWrite[0]);
                                    localDataToWrite.RemoveAt(0);
                                }
                                else
                                {
                                    BlockPayload.Add(0x00);
                                }
                            }
                            // The address bytes are inserted at the front after the data is
                            // filled, so the payload is page byte, block address, then the 8 data
                            // bytes.
                            if (block > 255)
                            {
                                var abase = block - 256;
                                abase = abase + 3;
                                // pageByte keeps the blockType bit once it is set; because blocks
                                // ascend, every later block is also above 255.
                                pageByte = (Byte)(pageByte | blockType);
                                BlockPayload.Insert(0, (Byte)abase);
                                BlockPayload.Insert(0, pageByte);
                            }
                            else
                            {
                                // Blocks up to 255 use page byte 0 and the block number itself as
                                // the address.
                                BlockPayload.Insert(0, (Byte)block);
                                BlockPayload.Insert(0, pageByte);
                            }

                            // The last block's command gets its own description; every other write
                            // uses a shared label.
                            if (block == endBlock)
                            {
                                TabWriteCmd.Add(new Command("writing last block needed", m_IntControl.get3000Command(PicoTAG_WriteBlock8_CMD, BlockPayload.ToArray())));
                            }
                            else
                            {
                                TabWriteCmd.Add(new Command("writing iID-G block 16", m_IntControl.get3000Command(PicoTAG_WriteBlock8_CMD, BlockPayload.ToArray())));
                            }
                            // Emptied so the next block starts without the address bytes or
                            // placeholders of the previous one.
                            BlockPayload.Clear();
                        }
                        // Marks m_PicoTagParams with a WRITE operation and a LastResult of 255;
                        // the iID-G branch stores the same two values.
                        m_PicoTagParams.LastResult = 255;
                        m_PicoTagParams.Operation = HelperClasses.RWOperations.WRITE;
                        m_PicoTagParams.Operation = HelperClasses.RWOperations.WRITE;
                        break;

                    case "search for iID-L transponder":
                        // 64-byte blocks starting at block 4. Addresses go out as two bytes, or as
                        // three when any of bits 16 to 23 of the block number are set.
                        blockLength = 64;
                        startBlockOffset = 4;
                        // Example: _from 100 and _length 40 give block 1 at offset 36 and end
                        // block 2, which become blocks 5 and 6 after the offset of 4.
                        var thisBlock = _from / blockLength;
                        m_Offset.BlockByteOffset = _from % blockLength;
                        var toBlock = (_from + _length - 1) / blockLength;
                        thisBlock += startBlockOffset;
                        toBlock += startBlockOffset;
                        if (m_Offset.BlockByteOffset != 0)
                        {
                            // Example: block 70000 (0x011170) is sent as 0x01 0x11 0x70, while
                            // block 300 is sent as 0x01 0x2C.
                            if ((thisBlock & 0xFF0000) > 0)
                            {
                                TabWriteCmd.Add(new Command("reading offset bytes", m_IntControl.get3000Command(IIDL_ReadBlock64_CMD, new byte[] { (byte)(thisBlock >> 16), (byte)(thisBlock >> 8), (byte)(thisBlock & 0xFF) })));
                            }
                            else
                            {
                                TabWriteCmd.Add(new Command("reading offset bytes", m_IntControl.get3000Command(IIDL_ReadBlock64_CMD, new byte[] { (byte)(thisBlock >> 8), (byte)(thisBlock & 0xFF) })));
                            }
                        }
                        if (((m_Offset.BlockByteOffset + _length) % blockLength) != 0)
                        {
                            // No command precedes these reads, so Count < 1 means that no offset
                            // read was queued.
                            if (TabWriteCmd.Count < 1 || toBlock != thisBlock)
                            {
                                if ((toBlock & 0xFF0000) > 0)
                                {
                                    TabWriteCmd.Add(new Command("reading bytes to complete block", m_IntControl.get3000Command(IIDL_ReadBlock64_CMD, new byte[] { (byte)(toBlock >> 16), (byte)(toBlock >> 8), (byte)(toBlock & 0xFF) })));
                                }
                                else
                                {
                                    TabWriteCmd.Add(new Command("reading bytes to complete block", m_IntControl.get3000Command(IIDL_ReadBlock64_CMD, new byte[] { (byte)(toBlock >> 8), (byte)(toBlock & 0xFF) })));
                                }
                            }
                            m_Offset.CompleteLastBlockToWrite = true;
                            m_Offset.NumBytesToComplete = blockLength - (m_Offset.BlockByteOffset + _length) % blockLength;
                            m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % blockLength;
                        }
                        BlockPayload.Clear();
                        for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                        {
                            BlockPayload.Add(0x00);
                        }

                        for (int block = thisBlock; block <= toBlock; block++)
                        {
                            while (BlockPayload.Count < blockLength)
                            {
                                if (localDataToWrite.Count > 0)
                                {
                                    BlockPayload.Add(localDataToWrite[0]);
                                    localDataToWrite.RemoveAt(0);
                                }
                                else
                                {
                                    BlockPayload.Add(0x00);
                                }
                            }
                            // The low byte goes in first and the higher bytes are then inserted at
                            // index 0, which leaves the address most significant byte first, ahead
                            // of the 64 data bytes.
                            BlockPayload.Insert(0, (byte)(block & 0xFF));
                            BlockPayload.Insert(0, (byte)(block >> 8));
                            if ((block & 0xFF0000) > 0)
                            {
                                BlockPayload.Insert(0, (byte)(block >> 16));
                            }

                            if (block == toBlock)
                            {
                                TabWriteCmd.Add(new Command("writing last block needed", m_IntControl.get3000Command(IIDL_WriteBlock64_CMD, BlockPayload.ToArray())));
                            }
                            else
                            {
                                TabWriteCmd.Add(new Command("writing iID-G block 16", m_IntControl.get3000Command(IIDL_WriteBlock64_CMD, BlockPayload.ToArray())));
                            }
                            BlockPayload.Clear();
                        }
                        break;

                    case "search for ISO15693 transponder":

                        // The ISO type flag derived from the UID picks the block layout and is
                        // also sent to the reader as the option flag below.
                        var iso15693Flag = TagType.getTAGISOTypeFlag(_uid);
                        switch (iso15693Flag)
                        {
                            // For flag 0x81, an iID-F UID starts at block 0 and any other UID with
                            // that flag starts at block 13.
                            case 0x81:
                                blockLength = 8;
                                startBlockOffset = TagType.is_iIDF(_uid) == true ? (byte)0 : (byte)13;
                                break;
                            case 0xA0:
                                blockLength = 8;
                                startBlockOffset = 3;
                                break;
                            // Any other flag value uses 4-byte blocks from block 0.
                            default:
                                blockLength = 4;
                                startBlockOffset = 0;
                                break;
                        }
                        // Example with 4-byte blocks: _from 6 and _length 5 give first block 1 at
                        // in-block offset 2 and last block (6 + 5 - 1) / 4 = 2.
                        var _thisBlock = _from / blockLength;
                        m_Offset.BlockByteOffset = _from % blockLength;
                        var _toBlock = (_from + _length - 1) / blockLength;
                        _thisBlock += startBlockOffset;
                        _toBlock += startBlockOffset;

                        // The protocol type chooses the 3000 or the v4 command format; any other
                        // protocol type queues no commands for this tag.
                        switch (m_IntControl.ConnectionSettings.ProtocolType)
                        {
                            case ProtocolTypes.ISO15693:
                                // The option flag command is always queued first, so the later
                                // Count < 2 check means that no offset read has been added.
                                TabWriteCmd.Add(new Command("setting ISO15693 Option Flag", m_IntControl.get3000Command(Commands.WriteCommandBytes.ISO15693_SetOptionFlag_CMD, new byte[] { iso15693Flag })));

                                if (m_Offset.BlockByteOffset != 0)
                                {
                                    // The block number is sent as a single byte cast from the
                                    // computed block index.
                                    TabWriteCmd.Add(new Command("reading offset bytes", m_IntControl.get3000Command(ISO15693_ReadBlock_CMD, new byte[] { (byte)(_thisBlock) })));
                                }
                                // Continuing the example, (2 + 5) % 4 = 3, so the last block takes
                                // 3 new bytes and keeps 1 existing byte.
                                if (((m_Offset.BlockByteOffset + _length) % blockLength) != 0)
                                {
                                    if (TabWriteCmd.Count < 2 || _toBlock != _thisBlock)
                                    {
                                        TabWriteCmd.Add(new Command("reading bytes to complete block", m_IntControl.get3000Command(ISO15693_ReadBlock_CMD, new byte[] { (byte)(_toBlock) })));
                                    }
                                    m_Offset.CompleteLastBlockToWrite = true;
                                    m_Offset.NumBytesToComplete = blockLength - (m_Offset.BlockByteOffset + _length) % blockLength;
                                    m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % blockLength;
                                }

                                BlockPayload.Clear();
                                for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                                {
                                    BlockPayload.Add(0x00);
                                }

                                // Blocks are filled the same way as in the other branches; only
                                // the first block carries offset placeholders, and only the last
                                // can end in zero padding.
                                for (int block = _thisBlock; block <= _toBlock; block++)
                                {
                                    while (BlockPayload.Count < blockLength)
                                    {
                                        if (localDataToWrite.Count > 0)
                                        {
                                            BlockPayload.Add(localDataToWrite[0]);
                                            localDataToWrite.RemoveAt(0);
                                        }
                                        else
                                        {
                                            BlockPayload.Add(0x00);
                                        }
                                    }
                                    // The payload is the one-byte block address followed by
                                    // blockLength data bytes.
                                    BlockPayload.Insert(0, (byte)(block));

                                    if (block == _toBlock)
                                    {
                                        TabWriteCmd.Add(new Command("writing last block needed", m_IntControl.get3000Command(ISO15693_WriteBlock_CMD, BlockPayload.ToArray())));
                                    }
                                    else
                                    {
                                        TabWriteCmd.Add(new Command("writing ISO15693 block", m_IntControl.get3000Command(ISO15693_WriteBlock_CMD, BlockPayload.ToArray())));
                                    }
                                    BlockPayload.Clear();
                                }
                                break;
                            case ProtocolTypes.ISO15693_v4:

                                // v4 commands take the extra 0x50 argument, with the GET or SET
                                // marker as the first parameter byte; the option flag is set with
                                // SET and blocks are read with GET.
                                TabWriteCmd.Add(new Command("setting ISO15693 Option Flag", m_IntControl.getv4Command(0x50, Commands.WriteCommandBytes.v4_ISO15693_SetOptionFlag_CMDs, new byte[] { StdParams.SET_byte, iso15693Flag })));

                                if (m_Offset.BlockByteOffset != 0)
                                {
                                    TabWriteCmd.Add(new Command("reading offset bytes", m_IntControl.getv4Command(0x50,
                                                                                                                v4_ISO15693_ReadBlock_CMDs,
                                                                                                                new byte[]
                                                                                                                {
                                                    StdParams.GET_byte, (byte)_thisBlock
                                                                                                                })));
                                }
                                if (((m_Offset.BlockByteOffset + _length) % blockLength) != 0)
                                {
                                    if (TabWriteCmd.Count < 2 || _toBlock != _thisBlock)
                                    {
                                        TabWriteCmd.Add(new Command("reading bytes to complete block", m_IntControl.getv4Command(0x50,
                                                                                                                    v4_ISO15693_ReadBlock_CMDs,
                                                                                                                    new byte[]
                                                                                                                    {
                                                    StdParams.GET_byte, (byte)(_toBlock)
                                                                                                                    })));
                                    }
                                    m_Offset.CompleteLastBlockToWrite = true;
                                    m_Offset.NumBytesToComplete = blockLength - ((m_Offset.BlockByteOffset + _length) % blockLength);
                                    m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % blockLength;
                                }

                                BlockPayload.Clear();
                                for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                                {
                                    BlockPayload.Add(0x00);
                                }

                                // Same block filling as the 3000 path; only the command builder
                                // and the two-byte prefix differ.
                                for (int block = _thisBlock; block <= _toBlock; block++)
                                {
                                    while (BlockPayload.Count < blockLength)
                                    {
                                        if (localDataToWrite.Count > 0)
                                        {
                                            BlockPayload.Add(localDataToWrite[0]);
                                            localDataToWrite.RemoveAt(0);
                                        }
                                        else
                                        {
                                            BlockPayload.Add(0x00);
                                        }
                                    }

                                    BlockPayload.Insert(0, (byte)(block)); //primary addr
                                    BlockPayload.Insert(0, (byte)0x00); //dummy byte

                                    if (block == _toBlock)
                                    {
                                        TabWriteCmd.Add(new Command("writing last block needed", m_IntControl.getv4Command(0x50, v4_ISO15693_WriteBlock_CMDs, BlockPayload.ToArray())));
                                    }
                                    else
                                    {
                                        TabWriteCmd.Add(new Command("writing ISO15693 block", m_IntControl.getv4Command(0x50, v4_ISO15693_WriteBlock_CMDs, BlockPayload.ToArray())));
                                    }
                                    BlockPayload.Clear();
                                }
                                break;
                            default:
                                break;
                        }
                        break;

                    case "search for iID-G transponder":
                        // 16-byte blocks with no block offset, so block indices come straight from
                        // the byte range.
                        blockLength = 16;
                        startBlockOffset = 0;
                        var iIDGcurrentBlock = _from / blockLength;
                        m_Offset.BlockByteOffset = _from % blockLength;
                        var iIDGendBlock = (_from + _length - 1) / blockLength;

                        switch (m_IntControl.ConnectionSettings.ProtocolType)
                        {
                            case ProtocolTypes.ISO15693_v4:
                                // With the v4 protocol this branch throws, so the caller gets
                                // NotImplementedException instead of a command list.
                                throw new NotImplementedException();
                            case ProtocolTypes.ISO15693:
                                if (m_Offset.BlockByteOffset != 0)
                                {
                                    // Reads and writes address the block with a 0x00 byte followed
                                    // by the block number as one byte.
                                    TabWriteCmd.Add(new Command("reading offset bytes", m_IntControl.get3000Command(IIDG_ReadBlock16_CMD, new byte[] { 0x00, (byte)(iIDGcurrentBlock) })));
                                }
                                if (((m_Offset.BlockByteOffset + _length) % blockLength) != 0)
                                {
                                    if (TabWriteCmd.Count < 1 || iIDGendBlock != iIDGcurrentBlock)
                                    {
                                        TabWriteCmd.Add(new Command("reading bytes to complete block", m_IntControl.get3000Command(IIDG_ReadBlock16_CMD, new byte[] { 0x00, (byte)(iIDGendBlock) })));
                                    }
                                    m_Offset.CompleteLastBlockToWrite = true;
                                    m_Offset.NumBytesToComplete = blockLength - (m_Offset.BlockByteOffset + _length) % blockLength;
                                    m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % blockLength;
                                }

                                BlockPayload.Clear();
                                for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                                {
                                    BlockPayload.Add(0x00);
                                }

                                for (int block = iIDGcurrentBlock; block <= iIDGendBlock; block++)
                                {
                                    while (BlockPayload.Count < blockLength)
                                    {
                                        if (localDataToWrite.Count > 0)
                                        {
                                            BlockPayload.Add(localDataToWrite[0]);
                                            localDataToWrite.RemoveAt(0);
                                        }
                                        else
                                        {
                                            BlockPayload.Add(0x00);
                                        }
                                    }
                                    BlockPayload.Insert(0, (byte)(block));
                                    BlockPayload.Insert(0, (byte)(0x00));

                                    if (block == iIDGendBlock)
                                    {
                                        TabWriteCmd.Add(new Command("writing last block needed", m_IntControl.get3000Command(IIDG_WriteBlock16_CMD, BlockPayload.ToArray())));
                                    }
                                    else
                                    {
                                        TabWriteCmd.Add(new Command("writing iID-G block 16", m_IntControl.get3000Command(IIDG_WriteBlock16_CMD, BlockPayload.ToArray())));
                                    }
                                    BlockPayload.Clear();
                                }
                                // Stores the same m_PicoTagParams values as the PicoTAG branch.
                                m_PicoTagParams.LastResult = 255;
                                m_PicoTagParams.Operation = HelperClasses.RWOperations.WRITE;
                                break;
                            default:
                                break;
                        }
                        break;
                    case "search for ISO14443-A transponder":
                        // 4-byte blocks from block 4; boundary reads use the 16-byte read command
                        // with the block address as its only parameter.
                        blockLength = 4;
                        startBlockOffset = 4;
                        var ISO14443AcurrentBlock = _from / blockLength;
                        m_Offset.BlockByteOffset = _from % blockLength;
                        var ISO14443AendBlock = (_from + _length - 1) / blockLength;
                        ISO14443AcurrentBlock += startBlockOffset;
                        ISO14443AendBlock += startBlockOffset;
                        switch (m_IntControl.ConnectionSettings.ProtocolType)
                        {
                            case ProtocolTypes.ISO15693_v4:
                                throw new NotImplementedException();
                            case ProtocolTypes.ISO15693:
                                if (m_Offset.BlockByteOffset != 0)
                                {
                                    TabWriteCmd.Add(new Command("reading offset bytes", m_IntControl.get3000Command(ISO14443A_ReadBlock16_CMD, new byte[] { (byte)(ISO14443AcurrentBlock) })));
                                }
                                if (((m_Offset.BlockByteOffset + _length) % blockLength) != 0)
                                {
                                    // ISO14443Operation is set only when the range ends inside a
                                    // block; a range with an aligned end leaves it at its reset
                                    // value.
                                    m_Offset.ISO14443Operation = true;
                                    if (TabWriteCmd.Count < 1 || ISO14443AcurrentBlock != ISO14443AendBlock)
                                    {
                                        TabWriteCmd.Add(new Command("reading bytes to complete block", m_IntControl.get3000Command(ISO14443A_ReadBlock16_CMD, new byte[] { (byte)(ISO14443AendBlock) })));
                                    }
                                    m_Offset.CompleteLastBlockToWrite = true;
                                    m_Offset.NumBytesToComplete = blockLength - (m_Offset.BlockByteOffset + _length) % blockLength;
                                    m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % blockLength;
                                }

                                BlockPayload.Clear();
                                for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                                {
                                    BlockPayload.Add(0x00);
                                }

                                for (int block = ISO14443AcurrentBlock; block <= ISO14443AendBlock; block++)
                                {
                                    while (BlockPayload.Count < blockLength)
                                    {
                                        if (localDataToWrite.Count > 0)
                                        {
                                            BlockPayload.Add(localDataToWrite[0]);
                                            localDataToWrite.RemoveAt(0);
                                        }
                                        else
                                        {
                                            BlockPayload.Add(0x00);
                                        }
                                    }

                                    BlockPayload.Insert(0, (byte)(block));

                                    if (block == ISO14443AendBlock)
                                    {
                                        TabWriteCmd.Add(new Command("writing last block needed", m_IntControl.get3000Command(ISO14443A_WriteBlock4_CMD, BlockPayload.ToArray())));
                                    }
                                    else
                                    {
                                        TabWriteCmd.Add(new Command("writing ISO14443-A block 4", m_IntControl.get3000Command(ISO14443A_WriteBlock4_CMD, BlockPayload.ToArray())));
                                    }
                                    BlockPayload.Clear();
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    case "search for ISO14443-B transponder":
                        // 32-byte blocks from block 0; every read and write carries values from a
                        // 7-byte index array.
                        blockLength = 32;
                        startBlockOffset = 0;
                        var ISO14443BcurrentBlock = _from / blockLength;
                        m_Offset.BlockByteOffset = _from % blockLength;
                        var ISO14443BendBlock = (_from + _length - 1) / blockLength;
                        ISO14443BcurrentBlock += startBlockOffset;
                        ISO14443BendBlock += startBlockOffset;
                        switch (m_IntControl.ConnectionSettings.ProtocolType)
                        {
                            case ProtocolTypes.ISO15693_v4:
                                throw new NotImplementedException();
                            case ProtocolTypes.ISO15693:
                                // Only indexes 5 and 6 are ever set. block * 32 / 480 equals block
                                // / 15 in integer division and block % 15 is the remainder, so
                                // block 37 gives 2 and 7. The same array is overwritten before
                                // each command.
                                Byte[] BlockAndPowerIndex = new byte[7];
                                if (m_Offset.BlockByteOffset != 0)
                                {

                                    BlockAndPowerIndex[5] = (byte)(ISO14443BcurrentBlock * 32 / 480);
                                    BlockAndPowerIndex[6] = (byte)(ISO14443BcurrentBlock % 15);

                                    TabWriteCmd.Add(new Command("reading offset bytes", m_IntControl.get3000Command(ISO14443B_ReadBlock32_CMD, BlockAndPowerIndex)));
                                }
                                if (((m_Offset.BlockByteOffset + _length) % blockLength) != 0)
                                {
                                    if (TabWriteCmd.Count < 1 || ISO14443BendBlock != ISO14443BcurrentBlock)
                                    {
                                        BlockAndPowerIndex[5] = (byte)(ISO14443BendBlock * 32 / 480);
                                        BlockAndPowerIndex[6] = (byte)(ISO14443BendBlock % 15);

                                        TabWriteCmd.Add(new Command("reading bytes to complete block", m_IntControl.get3000Command(ISO14443B_ReadBlock32_CMD, BlockAndPowerIndex)));
                                    }
                                    m_Offset.CompleteLastBlockToWrite = true;
                                    m_Offset.NumBytesToComplete = blockLength - (m_Offset.BlockByteOffset + _length) % blockLength;
                                    m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % blockLength;
                                }

                                BlockPayload.Clear();
                                for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                                {
                                    BlockPayload.Add(0x00);
                                }

                                // One 32-byte write per block, with the index pair recomputed for
                                // each block.
                                for (int block = ISO14443BcurrentBlock; block <= ISO14443BendBlock; block++)
                                {
                                    while (BlockPayload.Count < blockLength)
                                    {
                                        if (localDataToWrite.Count > 0)
                                        {
                                            BlockPayload.Add(localDataToWrite[0]);
                                            localDataToWrite.RemoveAt(0);
                                        }
                                        else
                                        {
                                            BlockPayload.Add(0x00);
                                        }
                                    }

                                    BlockAndPowerIndex[5] = (byte)(block * 32 / 480);
                                    BlockAndPowerIndex[6] = (byte)(block % 15);
                                    BlockPayload.Insert(0, (byte)(block));
                                    // Inserting indexes 6 down to 1 at the front gives indexes 1
                                    // through 6 in order, then the block byte, then 32 data bytes;
                                    // index 0 is not part of a write payload.
                                    for (int i = BlockAndPowerIndex.Length - 1; i > 0; i--)
                                    {
                                        BlockPayload.Insert(0, (BlockAndPowerIndex[i]));
                                    }

                                    if (block == ISO14443BendBlock)
                                    {
                                        TabWriteCmd.Add(new Command("writing last block needed", m_IntControl.get3000Command(ISO14443B_WriteBlock32_CMD, BlockPayload.ToArray())));
                                    }
                                    else
                                    {
                                        TabWriteCmd.Add(new Command("writing ISO14443-B block 32", m_IntControl.get3000Command(ISO14443B_WriteBlock32_CMD, BlockPayload.ToArray())));
                                    }
                                    BlockPayload.Clear();
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    case "search for LEGIC transponder":
                        // LEGIC writes throw for both handled protocol types; any other protocol
                        // type yields only the placeholder command.
                        switch (m_IntControl.ConnectionSettings.ProtocolType)
                        {
                            case ProtocolTypes.ISO15693:
                            case ProtocolTypes.ISO15693_v4:
                                throw new NotImplementedException();
                            default:
                                break;
                        }
                        break;
                    case "search for UHF transponder":
                    case "search for UHF transponder IND0906":
                    case "search for UHF transponder extended":
                        // Antenna handling applies only to readers that report several antennas.
                        if (m_ReaderInfo.HasMultipleAntenna)
                        {
                            if ((m_IntControl.ConnectionSettings.IsPCanReader) || (m_IntControl.ConnectionSettings.IsTcpReader) || (m_IntControl.ConnectionSettings.IsUdpReader))
                            {
                                // For PCAN, TCP and UDP readers, the antenna is the low byte of
                                // RemotePCanAddr, so the shared connection settings are rewritten
                                // instead of queuing a command, and the change outlasts this call;
                                // for example 0x00123401 with antenna 2 becomes 0x00123402.
                                if ((m_IntControl.ConnectionSettings.RemotePCanAddr & 0xFF) != _antenna)
                                {
                                    uint tempHardwareID = m_IntControl.ConnectionSettings.RemotePCanAddr & 0xFFFFFF00;
                                    m_IntControl.ConnectionSettings.RemotePCanAddr = tempHardwareID + _antenna;
                                }
                            }
                            else
                            {
                                // Other readers get a SelectAntenna command queued ahead of the
                                // reads; antenna 0x80 sends the fixed pair 0x01 0x01 instead of
                                // the antenna number.
                                if (_antenna == 0x80)
                                {
                                    TabWriteCmd.Add(new Command(string.Format("{0}0x{1:X2}", "select IND 0906 Antenna_", _antenna), m_IntControl.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, 0x01, 0x01 })));  //Secondary Addr & AntennaSet switch
                                }
                                else
                                {
                                    TabWriteCmd.Add(new Command(string.Format("{0}0x{1:X2}", "select IND 0906 Antenna_", _antenna), m_IntControl.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, _antenna })));  //Secondary Addr & AntennaSet switch
                                }
                            }
                        }
                        // UHF memory is handled in 2-byte words with no block offset, so each
                        // block index is a word address.
                        blockLength = 2;
                        startBlockOffset = 0;
                        var EPCcurrentBlock = _from / blockLength;
                        m_Offset.BlockByteOffset = _from % blockLength;
                        var EPCendBlock = (_from + _length - 1) / blockLength;
                        var abTagId = new List<Byte>();

                        // UIDs longer than 31 bytes are cut to their first 31 bytes before being
                        // appended to every read and write parameter list.
                        if (_uid.Length > 31)
                        {
                            var tempUID = new List<byte>();
                            tempUID.AddRange(_uid);
                            tempUID.RemoveRange(31, tempUID.Count - 31);
                            _uid = tempUID.ToArray();
                        }

                        // Example: _from 5 and _length 4 give word 2 at offset 1 and end word 4,
                        // so words 2 and 4 are read and then words 2 to 4 are written.
                        if (m_Offset.BlockByteOffset != 0)
                        {
                            abTagId.Clear();
                            abTagId.Add(0x01);//Number Of Blocks To Write To EPCTag
                            abTagId.Add(0x03);//Mem Bank EPCTag Needs To Be Written To. Will All Ways Be 3 As Writing Needs To Be To User Memory.
                            abTagId.Add((byte)(EPCcurrentBlock >> 16)); //Block Address MSB
                            abTagId.Add((byte)(EPCcurrentBlock >> 8)); //Block Address
                            abTagId.Add((byte)(EPCcurrentBlock & 0xFF)); //Block Address LSB
                            abTagId.Add(0x01); //NrOfWordToRead
                            abTagId.AddRange(_uid);

                            TabWriteCmd.Add(new Command("reading offset bytes", m_IntControl.getv4Command(0x30, v4_EPC_ReadWords_CMDs, abTagId.ToArray())));
                        }
                        if (((m_Offset.BlockByteOffset + _length) % blockLength) != 0)
                        {
                            // Count < 1 is false once an antenna select command is queued, so in
                            // that case the end word is read only when it differs from the start
                            // word.
                            if (TabWriteCmd.Count < 1 || EPCendBlock != EPCcurrentBlock)
                            {
                                abTagId.Clear();
                                abTagId.Add(0x01);//Number Of Blocks To Write To EPCTag
                                abTagId.Add(0x03);//Mem Bank EPCTag Needs To Be Written To. Will All Ways Be 3 As Writing Needs To Be To User Memory.
                                abTagId.Add((byte)(EPCendBlock >> 16)); //Block Address MSB
                                abTagId.Add((byte)(EPCendBlock >> 8)); //Block Address
                                abTagId.Add((byte)(EPCendBlock & 0xFF)); //Block Address LSB
                                abTagId.Add(0x01); //NrOfWordToRead
                                abTagId.AddRange(_uid);

                                TabWriteCmd.Add(new Command("reading bytes to complete block", m_IntControl.getv4Command(0x30, v4_EPC_ReadWords_CMDs, abTagId.ToArray())));
                            }
                            m_Offset.CompleteLastBlockToWrite = true;
                            m_Offset.NumBytesToComplete = blockLength - (m_Offset.BlockByteOffset + _length) % blockLength;
                            m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % blockLength;
                        }

                        BlockPayload.Clear();
                        for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                        {
                            BlockPayload.Add(0x00);
                        }

                        // Each pass consumes two bytes, which become the word's data bytes in the
                        // write parameters.
                        for (int block = EPCcurrentBlock; block <= EPCendBlock; block++)
                        {
                            while (BlockPayload.Count < blockLength)
                            {
                                if (localDataToWrite.Count > 0)
                                {
                                    BlockPayload.Add(localDataToWrite[0]);
                                    localDataToWrite.RemoveAt(0);
                                }
                                else
                                {
                                    BlockPayload.Add(0x00);
                                }
                            }
                            // Each word gets its own write, laid out as two leading bytes, the
                            // 3-byte word address, the word's two bytes, then the UID.
                            abTagId.Clear();
                            abTagId.Add(0x00); //number of words to write
                            abTagId.Add(0x03);//Mem Bank EPCTag Needs To Be Written To. Will All Ways Be 3 As Writing Needs To Be To User Memory.
                            abTagId.Add((byte)(block >> 16)); //Block Address MSB
                            abTagId.Add((byte)(block >> 8)); //Block Address
                            abTagId.Add((byte)(block & 0xFF)); //Block Address LSB
                            abTagId.Add(BlockPayload[0]);
                            abTagId.Add(BlockPayload[1]);
                            abTagId.AddRange(_uid);

                            if (block == EPCendBlock)
                            {
                                TabWriteCmd.Add(new Command("writing last block needed", m_IntControl.getv4Command(0x30, v4_EPC_WriteWord_CMDs, abTagId.ToArray())));
                            }
                            else
                            {
                                TabWriteCmd.Add(new Command("writing EPC UHF word", m_IntControl.getv4Command(0x30, v4_EPC_WriteWord_CMDs, abTagId.ToArray())));
                            }
                            BlockPayload.Clear();
                        }
                        break;
                    default:
                        break;
                }
            }
            // Guarantees a non-empty result: zero length, an unmatched operation name or an
            // unhandled protocol type all return this single command, which has a description and
            // no payload.
            if (TabWriteCmd.Count == 0)
            {
                TabWriteCmd.Add(new Command("writing last block needed"));
            }

            return TabWriteCmd;
        }
        #endregion
    }
}
