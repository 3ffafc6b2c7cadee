/*
 * Runs a tag read, write or lock and rewrites reader commands on the fly.
 * InterfaceControl_PreCommandExecute sees each command before it is sent and may replace its
 * bytes. While reading, it sets or clears select bits for Pico tags. While writing, it merges
 * bytes read earlier from the tag into the first and last block commands. The result handlers
 * branch on the operation name string and collect data in m_localTempBytes and
 * m_localBytesToComplete, which the next pre-command call consumes, so a "reading offset bytes"
 * result must arrive before the first block write it feeds. The button handlers only start a
 * search while m_threadOperation is NONE, and a found transponder then starts the read, write or
 * lock.
 */
using microsensys.DevTools;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Communication.Protocols;
using microsensys.DevTools.Converter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Control_RWdemo.HelperClasses;

namespace Control_RWdemo
{
    /// <summary>
    /// Interaction logic for ReadWriteDemoUserControl.xaml
    /// </summary>
    public partial class ReadWriteDemoUserControl : UserControl
    {
        #region Method

        #region Interface Control Events

        /// <summary>
        /// Rewrites _cmd.Bytes in place before the command is sent, and only while
        /// m_threadOperation is READING_TAG or WRITING_TAG; in every other state the command goes
        /// out unchanged.
        /// </summary>
        private void InterfaceControl_PreCommandExecute(Command _cmd)
        {
            // Bit masks for the first parameter byte of the frame: flagSelected is 0x10 and
            // flagAddressedSelected is 0x08.
            byte flagAddressedSelected = 0x08;
            byte flagSelected = 0x10;

            //AUTORUN AND READING TAG DATA

            if (m_threadOperation == ReaderOperations.READING_TAG)
            {
                // Select and page bits are only touched while the Pico tag parameters are active;
                // other read commands pass through as they are.
                if (m_PicoTagParams.IsActive)
                {
                    // bytes is a working copy of the frame. TCP and UDP frames are unwrapped
                    // twice, PCan frames once, and the rest are copied raw. Each Count == 0 check
                    // makes the next form a fallback when an earlier unwrap yields nothing.
                    // Indexes such as bytes[3] refer to this copy.
                    List<byte> bytes = new List<byte>();

                    if (m_IntControl.ConnectionSettings.IsTcpReader || m_IntControl.ConnectionSettings.IsUdpReader)
                    {
                        bytes.AddRange(ProtocolCheckPCan.GetCommandBytes(ProtocolCheckUdp.GetPCanCommandBytes(_cmd.Bytes.ToArray())));
                    }
                    if (bytes.Count == 0 && m_IntControl.ConnectionSettings.IsPCanReader)
                    {
                        bytes.AddRange(ProtocolCheckPCan.GetCommandBytes(_cmd.Bytes.ToArray()));
                    }
                    if (bytes.Count == 0)
                    {
                        bytes.AddRange(_cmd.Bytes.ToArray());
                    }

                    // LastResult is set to 0x00 by the result handlers once block 8 or 16 has been
                    // read. In that state a clear select bit gets set; otherwise a set select bit
                    // gets cleared. For example, a first parameter of 0x02 becomes 0x12, and 0x12
                    // becomes 0x02 again.
                    if (m_PicoTagParams.LastResult == 0x00)
                    {
                        if (m_IntControl.ConnectionSettings.ProtocolType == Protocol_Types.ProtocolType_3000
                            && (bytes[3] & flagSelected) == 0x00)
                        {
                            // The command is rebuilt from its command code and only parameter
                            // bytes 3 and 4, so the frame must carry at least those two.
                            byte cmd = bytes[(int)IndexsCommand.COMMAND_Code];
                            byte[] param = { bytes[3], bytes[4] };
                            param[0] = (byte)(bytes[3] | flagSelected);

                            _cmd.Bytes.Clear();
                            _cmd.Bytes.AddRange(m_IntControl.get3000Command(cmd, param));

                            Tracer.WriteLine("PreCommandExecute Read: Pico/iIDG SELECT bit SET");
                        }
                    }
                    else if ((m_IntControl.ConnectionSettings.ProtocolType == Protocol_Types.ProtocolType_3000)
                        && ((bytes[3] & flagSelected) != 0x00))
                    {
                        byte cmd = bytes[(int)IndexsCommand.COMMAND_Code];
                        byte[] param = { bytes[3], bytes[4] };

                        // 0xFF - 0x10 gives the mask 0xEF, which clears only the select bit and
                        // keeps the other bits of byte 3.
                        param[0] = (byte)(bytes[3] & (0xFF - flagSelected));

                        _cmd.Bytes.Clear();
                        _cmd.Bytes.AddRange(m_IntControl.get3000Command(cmd, param));

                        Tracer.WriteLine("PreCommandExecute Read: Pico/iIDG SELECT bit CLEARED");
                    }

                    // Is32k comes from bit 0x20 of byte 5 of the config block 3 result. For such
                    // tags flagAddressedSelected is ORed into byte 3, and the command is rebuilt
                    // again from the working copy.
                    if (m_PicoTagParams.Is32k && m_IntControl.ConnectionSettings.ProtocolType == Protocol_Types.ProtocolType_3000)
                    {
                        byte cmd = bytes[(int)IndexsCommand.COMMAND_Code];
                        byte[] param = { bytes[3], bytes[4] };

                        param[0] = (byte)(bytes[3] | flagAddressedSelected);                        

                        _cmd.Bytes.Clear();
                        _cmd.Bytes.AddRange(m_IntControl.get3000Command(cmd, param));

                        Tracer.WriteLine("PreCommandExecute Read: Pico/iIDG PAGESEL bit SET");
                    }
                }
            }
            #region Write Mode
            else if (m_threadOperation == ReaderOperations.WRITING_TAG)
            {
                //Condição fora do bloco, pois esta condição nao interfere na gestão da escrita.
                if (_cmd.Name.CompareTo("reading offset bytes") == 0 ||
                    _cmd.Name.CompareTo("reading bytes to complete block") == 0)
                    return;


                // A command with no bytes leaves nothing to rewrite, so it is sent as it is.
                if (_cmd.Bytes == null)
                    return;

                // The same unwrap as in the read branch; see the notes there.
                List<byte> bytes = new List<byte>();

                if (m_IntControl.ConnectionSettings.IsTcpReader || m_IntControl.ConnectionSettings.IsUdpReader)
                {
                    bytes.AddRange(ProtocolCheckPCan.GetCommandBytes(ProtocolCheckUdp.GetPCanCommandBytes(_cmd.Bytes.ToArray())));
                }
                if (bytes.Count == 0 && m_IntControl.ConnectionSettings.IsPCanReader)
                {
                    bytes.AddRange(ProtocolCheckPCan.GetCommandBytes(_cmd.Bytes.ToArray()));
                }
                if (bytes.Count == 0)
                {
                    bytes.AddRange(_cmd.Bytes.ToArray());
                }

                // First-block merge. It runs while a start offset inside a block is pending and
                // the bytes from "reading offset bytes" are held. The block's original bytes
                // before the offset are kept, so writing the whole block does not overwrite them
                // with data from the frame.
                if ((m_Offset.BlockByteOffset != 0) && (m_localTempBytes.Count > 0))
                {
                    //Garantir que a lista apenas contem bytes até ao offset. Nota: Apenas deverão restar bytes para fazer um bloco.
                    while (m_localTempBytes.Count > m_Offset.BlockByteOffset)
                    {
                        // Trims from the end until exactly BlockByteOffset tag bytes remain, for
                        // example 4 read bytes trimmed to 2 for an offset of 2.
                        m_localTempBytes.RemoveAt(m_localTempBytes.Count - 1);
                    }

                    if (m_IntControl.ConnectionSettings.ProtocolType == Protocol_Types.ProtocolType_3000)
                    {
                        // A Bluetooth frame has one extra trailing byte. Removing it first lets
                        // the length cases below match.
                        if (m_IntControl.IsBTDevice)
                        {
                            bytes.RemoveAt(bytes.Count - 1);
                        }

                        // The frame length picks the layout: how many parameter bytes follow index
                        // 3 and where the data starts. The last two bytes are never copied. The
                        // first BlockByteOffset data bytes of the frame are replaced by the kept
                        // tag bytes. For example, for length 23 the data is indexes 5 to 20, which
                        // is 16 bytes. With offset 2 the result is 2 tag bytes and frame bytes 7
                        // to 20, which is 16 data bytes again, and then bytes[3] and bytes[4] are
                        // put in front.
                        switch (bytes.Count)
                        {
                            case 23: //X900
                                for (int i = m_Offset.BlockByteOffset + 5; i < bytes.Count - 2; i++)
                                    m_localTempBytes.Add(bytes[i]);

                                m_localTempBytes.Insert(0, bytes[4]);
                                m_localTempBytes.Insert(0, bytes[3]);
                                break;

                            case 15:
                                for (int i = m_Offset.BlockByteOffset + 5; i < bytes.Count - 2; i++)
                                    m_localTempBytes.Add(bytes[i]);

                                m_localTempBytes.Insert(0, bytes[4]);
                                m_localTempBytes.Insert(0, bytes[3]);
                                break;

                            // Lengths 14 and 10 carry a single parameter byte at index 3, so the
                            // data starts at index 4.
                            case 14: //COM2 e a increver o tamanho
                            case 10: //BT
                                for (int i = m_Offset.BlockByteOffset + 4; i < bytes.Count - 2; i++)
                                    m_localTempBytes.Add(bytes[i]);

                                m_localTempBytes.Insert(0, bytes[3]);
                                break;

                            // Length 44 carries seven parameter bytes, indexes 3 to 9. They are
                            // inserted in reverse so they end up in their original order ahead of
                            // the data.
                            case 44:
                                for (int i = m_Offset.BlockByteOffset + 10; i < bytes.Count - 2; i++)
                                    m_localTempBytes.Add(bytes[i]);

                                m_localTempBytes.Insert(0, bytes[9]);
                                m_localTempBytes.Insert(0, bytes[8]);
                                m_localTempBytes.Insert(0, bytes[7]);
                                m_localTempBytes.Insert(0, bytes[6]);
                                m_localTempBytes.Insert(0, bytes[5]);
                                m_localTempBytes.Insert(0, bytes[4]);
                                m_localTempBytes.Insert(0, bytes[3]);
                                break;
                            case 71: //X868 E o X900E BT
                                for (int i = m_Offset.BlockByteOffset + 5; i < bytes.Count - 2; i++)
                                    m_localTempBytes.Add(bytes[i]);

                                m_localTempBytes.Insert(0, bytes[4]);
                                m_localTempBytes.Insert(0, bytes[3]);
                                break;

                            // Length 72 carries three parameter bytes, indexes 3 to 5, and the
                            // data starts at index 6.
                            case 72://X868 E o X900E BT
                                for (int i = m_Offset.BlockByteOffset + 6; i < bytes.Count - 2; i++)
                                    m_localTempBytes.Add(bytes[i]);

                                m_localTempBytes.Insert(0, bytes[5]);
                                m_localTempBytes.Insert(0, bytes[4]);
                                m_localTempBytes.Insert(0, bytes[3]);
                                break;

                            // Any other length leaves the whole handler, so the command goes out
                            // unmerged. The offset and the held bytes are not reset, and the
                            // last-block and Pico steps are skipped.
                            default:
                                return;
                        }

                        // The original command code is kept, and the merged list becomes the whole
                        // parameter part. bytes is pointed at the rebuilt frame so that later
                        // steps index into the merged command.
                        byte cmd = bytes[(int)IndexsCommand.COMMAND_Code];

                        _cmd.Bytes.Clear();
                        _cmd.Bytes.AddRange(m_IntControl.get3000Command(cmd, m_localTempBytes.ToArray()));
                        bytes = new List<byte>(_cmd.Bytes);

                        // Clearing the offset and the held bytes ensures the merge is applied to
                        // just one command per write.
                        m_Offset.BlockByteOffset = 0;
                        m_localTempBytes.Clear();
                        Tracer.WriteLine("PreCommandExecute Write: First Block bytes loaded");
                    }
                    // iIDBUS frames are merged only for command code 0x30 at index 4; any other
                    // code leaves the handler untouched. Layout: the id is at indexes 5 and 6, one
                    // byte is at 7, four bytes are at 8 to 11, and the data starts at 12.
                    if (m_IntControl.ConnectionSettings.ProtocolType == Protocol_Types.ProtocolType_iIDBUS)
                    {
                        #region 4.0
                        if (bytes[4] == 0x30)
                        {
                            for (int i = m_Offset.BlockByteOffset + 12; i < bytes.Count - 2; i++)
                                m_localTempBytes.Add(bytes[i]);

                            m_localTempBytes.Insert(0, bytes[11]);
                            m_localTempBytes.Insert(0, bytes[10]);
                            m_localTempBytes.Insert(0, bytes[9]);
                            m_localTempBytes.Insert(0, bytes[8]);
                        }
                        else
                            return;

                        // The id goes to getv4Command separately. Byte 7 is put in front of bytes
                        // 8 to 11 and the merged data to form the parameter list.
                        byte cmd = bytes[4];
                        byte[] id = { bytes[5], bytes[6] };

                        m_localTempBytes.Insert(0, bytes[7]);

                        _cmd.Bytes.Clear();
                        _cmd.Bytes.AddRange(m_IntControl.getv4Command(cmd, id, m_localTempBytes.ToArray()));
                        bytes = new List<byte>(_cmd.Bytes);

                        m_Offset.BlockByteOffset = 0;
                        m_localTempBytes.Clear();
                        Tracer.WriteLine("PreCommandExecute Write: First Block bytes loaded");
                        #endregion 4.0
                    }
                }

                // Last-block merge. It applies only to the command named "writing last block
                // needed" while CompleteLastBlockToWrite is set. m_localBytesToComplete holds the
                // block read earlier from the tag, so the block's bytes after the written data are
                // kept.
                if (m_Offset.CompleteLastBlockToWrite && _cmd.Name.CompareTo("writing last block needed") == 0)
                {
                    if (m_Offset.ISO14443Operation)
                    {
                        // RemoveRange(4, 12) requires at least 16 held bytes, or it throws.
                        m_localBytesToComplete.RemoveRange(4, 12);//As 12 posições nao existem
                    }
                    //Garantir que a lista apenas contem bytes até ao offset.
                    while (m_localBytesToComplete.Count > m_Offset.NumBytesToComplete)
                        m_localBytesToComplete.RemoveAt(0);

                    // Only the last NumBytesToComplete tag bytes were kept just above. The frame's
                    // first NumBytesToCopy data bytes go in front of them. For example, with one
                    // data byte D0 and a kept tail T1 T2 T3, the parameter list for length 15
                    // becomes bytes[3], bytes[4], D0, T1, T2, T3.
                    if (m_IntControl.ConnectionSettings.ProtocolType == Protocol_Types.ProtocolType_3000)
                    {
                        if (m_IntControl.IsBTDevice)
                        {
                            bytes.RemoveAt(bytes.Count - 1);
                        }

                        // The lengths and parameter layouts here match the first-block switch
                        // above.
                        switch (bytes.Count)
                        {
                            case 23: //X900
                                for (int i = 0; i < m_Offset.NumBytesToCopy; i++)
                                    m_localBytesToComplete.Insert(i, bytes[i + 5]);

                                m_localBytesToComplete.Insert(0, bytes[4]);
                                m_localBytesToComplete.Insert(0, bytes[3]);
                                break;

                            case 15:
                                for (int i = 0; i < m_Offset.NumBytesToCopy; i++)
                                    m_localBytesToComplete.Insert(i, bytes[i + 5]);

                                m_localBytesToComplete.Insert(0, bytes[4]);
                                m_localBytesToComplete.Insert(0, bytes[3]);
                                break;

                            case 10: //BT
                            case 14: //COM2 e a increver o tamanho
                                for (int i = 0; i < m_Offset.NumBytesToCopy; i++)
                                    m_localBytesToComplete.Insert(i, bytes[i + 4]);

                                m_localBytesToComplete.Insert(0, bytes[3]);
                                break;

                            case 44:
                                for (int i = 0; i < m_Offset.NumBytesToCopy; i++)
                                    m_localBytesToComplete.Insert(i, bytes[i + 10]);

                                m_localBytesToComplete.Insert(0, bytes[9]);
                                m_localBytesToComplete.Insert(0, bytes[8]);
                                m_localBytesToComplete.Insert(0, bytes[7]);
                                m_localBytesToComplete.Insert(0, bytes[6]);
                                m_localBytesToComplete.Insert(0, bytes[5]);
                                m_localBytesToComplete.Insert(0, bytes[4]);
                                m_localBytesToComplete.Insert(0, bytes[3]);
                                break;

                            case 71: //X868 E o X900E BT
                                for (int i = 0; i < m_Offset.NumBytesToCopy; i++)
                                    m_localBytesToComplete.Insert(i, bytes[i + 5]);

                                m_localBytesToComplete.Insert(0, bytes[4]);
                                m_localBytesToComplete.Insert(0, bytes[3]);
                                break;

                            case 72: //X868 E o X900E BT
                                for (int i = 0; i < m_Offset.NumBytesToCopy; i++)
                                    m_localBytesToComplete.Insert(i, bytes[i + 6]);

                                m_localBytesToComplete.Insert(0, bytes[5]);
                                m_localBytesToComplete.Insert(0, bytes[4]);
                                m_localBytesToComplete.Insert(0, bytes[3]);
                                break;

                            // An unknown length returns with CompleteLastBlockToWrite still set,
                            // so a later command of the same name would be merged again.
                            default:
                                return;
                        }

                        byte cmd = bytes[(int)IndexsCommand.COMMAND_Code];

                        _cmd.Bytes.Clear();
                        _cmd.Bytes.AddRange(m_IntControl.get3000Command(cmd, m_localBytesToComplete.ToArray()));
                        bytes = new List<byte>(_cmd.Bytes);

                        // The copy count and the first-block state are reset as well.
                        // m_localBytesToComplete is refilled the next time "reading offset bytes"
                        // or "reading bytes to complete block" arrives.
                        m_Offset.BlockByteOffset = 0;
                        m_Offset.NumBytesToCopy = 0;
                        m_localTempBytes.Clear();
                        Tracer.WriteLine("PreCommandExecute Write: Last Block bytes loaded");
                    }
                    if (m_IntControl.ConnectionSettings.ProtocolType == Protocol_Types.ProtocolType_iIDBUS)
                    {
                        #region 4.0
                        // For command 0x30 the list becomes: byte 7, bytes 8 to 11, the first
                        // NumBytesToCopy data bytes from index 12, the kept tail, and then frame
                        // bytes from index 14 up to the last two.
                        if (bytes[4] == 0x30)
                        {
                            for (int i = 0; i < m_Offset.NumBytesToCopy; i++)
                                m_localBytesToComplete.Insert(i, bytes[i + 12]);

                            for (int i = 14; i < bytes.Count - 2; i++)
                                m_localBytesToComplete.Add(bytes[i]);

                            m_localBytesToComplete.Insert(0, bytes[11]);
                            m_localBytesToComplete.Insert(0, bytes[10]);
                            m_localBytesToComplete.Insert(0, bytes[9]);
                            m_localBytesToComplete.Insert(0, bytes[8]);
                        }
                        else
                            return;

                        byte cmd = bytes[4];
                        byte[] id = { bytes[5], bytes[6] };

                        m_localBytesToComplete.Insert(0, bytes[7]);

                        _cmd.Bytes.Clear();
                        _cmd.Bytes.AddRange(m_IntControl.getv4Command(cmd, id, m_localBytesToComplete.ToArray()));

                        m_Offset.BlockByteOffset = 0;
                        m_Offset.NumBytesToCopy = 0;
                        m_localTempBytes.Clear();
                        Tracer.WriteLine("PreCommandExecute Write: Last Block bytes loaded");
                        #endregion 4.0
                    }

                    // Cleared once the merge has been applied, so only one command gets the
                    // last-block merge.
                    m_Offset.CompleteLastBlockToWrite = false;
                }


                // Same select and page logic as the read branch. Here every parameter byte,
                // PARAM_Length of them from PARAM_Offset, is carried into the rebuilt command, not
                // just two.
                if (m_PicoTagParams.IsActive)
                {
                    if (_cmd.Name.CompareTo("reading PicoTAG config block (3)") == 0)//Already handled by code above
                        return;

                    if (m_PicoTagParams.LastResult == 0x00)
                    {
                        if (m_IntControl.ConnectionSettings.ProtocolType == Protocol_Types.ProtocolType_3000
                            && (bytes[(int)IndexsCommand.PARAM_Offset] & flagSelected) == 0x00)
                        {
                            byte cmd = bytes[(int)IndexsCommand.COMMAND_Code];
                            List<byte> param = new List<byte>();

                            // param[0] is overwritten next, so PARAM_Length must be at least 1.
                            for (int i = 0; i < bytes[(int)IndexsCommand.PARAM_Length]; i++)
                                param.Add(bytes[i + (int)IndexsCommand.PARAM_Offset]);

                            param[0] = (byte)(bytes[(int)IndexsCommand.PARAM_Offset] | flagSelected);

                            _cmd.Bytes.Clear();
                            _cmd.Bytes.AddRange(m_IntControl.get3000Command(cmd, param.ToArray()));

                            Tracer.WriteLine("PreCommandExecute Write: Pico/iIDG SELECT bit SET");
                        }
                    }
                    else if ((m_IntControl.ConnectionSettings.ProtocolType == Protocol_Types.ProtocolType_3000)
                        && (bytes[(int)IndexsCommand.PARAM_Offset] & flagSelected) != 0x00)
                    {
                        byte cmd = bytes[(int)IndexsCommand.COMMAND_Code];
                        List<byte> param = new List<byte>();

                        for (int i = 0; i < bytes[(int)IndexsCommand.PARAM_Length]; i++)
                            param.Add(bytes[i + (int)IndexsCommand.PARAM_Offset]);

                        param[0] = (byte)(bytes[(int)IndexsCommand.PARAM_Offset] & (0xFF - flagSelected));

                        _cmd.Bytes.Clear();
                        _cmd.Bytes.AddRange(m_IntControl.get3000Command(cmd, param.ToArray()));

                        Tracer.WriteLine("PreCommandExecute Write: Pico/iIDG SELECT bit CLEARED");
                    }

                    if (m_PicoTagParams.Is32k && m_IntControl.ConnectionSettings.ProtocolType == Protocol_Types.ProtocolType_3000)
                    {
                        byte cmd = bytes[(int)IndexsCommand.COMMAND_Code];
                        List<byte> param = new List<byte>();

                        for (int i = 0; i < bytes[(int)IndexsCommand.PARAM_Length]; i++)
                            param.Add(bytes[i + (int)IndexsCommand.PARAM_Offset]);

                        param[0] = (byte)(bytes[(int)IndexsCommand.PARAM_Offset] | flagAddressedSelected);

                        _cmd.Bytes.Clear();
                        _cmd.Bytes.AddRange(m_IntControl.get3000Command(cmd, param.ToArray()));

                        Tracer.WriteLine("PreCommandExecute Write: Pico/iIDG PAGESEL bit SET");
                    }
                }
            }
            #endregion 
        }
        #endregion Interface Control Events

        #region Reading
        /// <summary>
        /// Called when an HF transponder answers. The raw data is the tag info, and its
        /// space-separated hex form is the shown ID. An active block operation takes precedence
        /// over individual controls. Its type, start, length and content drive the read, write or
        /// lock that follows. 0xFF takes the place that the UHF path fills with a dsfid value.
        /// </summary>
        private void TransponderFound_HF(CommandResultEventArgs e)
        {
            Tracer.WriteLine("HF TransponderFound");

            List<byte> tagInfo = new List<byte>();

            tagInfo.AddRange(e.Data.ToArray());

            UpdateLastTagInfoFound(e, HEXString.FromByteArray(tagInfo.ToArray(), " "));

            int operationStart, operationLength;
            byte[] contentToWrite;

            bool[] lockOperations = null;
            RWOperations operation;
            if (m_OperationBlock.IsActive)
            {
                operation = m_OperationBlock.OperationType;

                operationStart = m_OperationBlock.From;
                operationLength = m_OperationBlock.Length;
                contentToWrite = m_OperationBlock.GetContentBytes();
            }
            else
            {
                operation = m_OperationIndividual.OperationType;


                // The individual controls supply the next start, length and content. A false
                // result throws, and the exception goes to whatever raised this handler.
                if (!m_OperationIndividual.GetNextOperationParameters(out operationStart, out operationLength, out contentToWrite))
                {
                    throw new Exception("Something failed retreiving R/W parameters from controls (Individual)");
                }
            }

            switch (operation)
            {
                case RWOperations.READ:
                    // Logging info is only filled in by the init tool, and only when a logging
                    // record exists.
                    if (m_IsInitTool && m_currentLoggingInfo != null)
                        m_currentLoggingInfo.OperationType = "READ";
                    StartReadOperation(e.OperationName, tagInfo.ToArray(), HEXString.FromByteArray(tagInfo.ToArray(), " "), operationStart, operationLength, 0xFF);
                    break;
                case RWOperations.WRITE:
                case RWOperations.WRITE_AND_LOCK:
                    if (m_IsInitTool && m_currentLoggingInfo != null)
                    {

                        // A write also records its dataset source: the config and dataset file
                        // names, the dataset pointer and the dataset contents.
                        m_currentLoggingInfo.OperationType = "WRITE";
                        m_currentLoggingInfo.ConfigFileName = m_DatasetParams.LastLoadedFile;
                        m_currentLoggingInfo.DatasetsFileName = m_DatasetParams.LastLoadedDatasetFile;
                        m_currentLoggingInfo.DatasetNumber = m_DatasetParams.DatasetPointer;
                        m_currentLoggingInfo.DatasetContents = m_DatasetParams.GetCurrentDatasetContentList();
                    }
                    StartWriteOperation(e.OperationName, tagInfo.ToArray(), HEXString.FromByteArray(tagInfo.ToArray(), " "), operationStart, operationLength, contentToWrite, 0xFF);
                    break;
                case RWOperations.LOCK:
                    StartLockOperation(e.OperationName, tagInfo.ToArray(), HEXString.FromByteArray(tagInfo.ToArray(), " "), operationStart, operationLength, lockOperations, 0xFF);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// UHF counterpart of TransponderFound_HF. GetEPCCode turns the result data into the tag
        /// bytes, the ID text and a dsfid value. The cast to byte keeps only the low 8 bits of
        /// dsfid.
        /// </summary>
        private void TransponderFound_UHF(CommandResultEventArgs e)
        {
            Tracer.WriteLine("UHF TransponderFound");

            List<byte> tagInfo = new List<byte>();

            string IDstring;
            int dsfid;
            tagInfo.AddRange(GetEPCCode(e.Data.ToArray(), e.OperationName, out IDstring, out dsfid));

            UpdateLastTagInfoFound(e, IDstring);

            int operationStart, operationLength;
            byte[] contentToWrite;
            RWOperations operation;
            if (m_OperationBlock.IsActive)
            {
                operation = m_OperationBlock.OperationType;

                operationStart = m_OperationBlock.From;
                operationLength = m_OperationBlock.Length;
                contentToWrite = m_OperationBlock.GetContentBytes();

            }
            else
            {
                operation = m_OperationIndividual.OperationType;

                if (!m_OperationIndividual.GetNextOperationParameters(out operationStart, out operationLength, out contentToWrite))
                {
                    throw new Exception("Something failed retreiving R/W parameters from controls (Individual)");
                }

            }

            switch (operation)
            {
                case RWOperations.READ:
                    if (m_IsInitTool && m_currentLoggingInfo != null)
                        m_currentLoggingInfo.OperationType = "READ";
                    StartReadOperation(e.OperationName, tagInfo.ToArray(), IDstring, operationStart, operationLength, (byte)dsfid);
                    break;
                case RWOperations.WRITE:
                case RWOperations.WRITE_AND_LOCK:
                    if (m_IsInitTool && m_currentLoggingInfo != null)
                    {
                        m_currentLoggingInfo.OperationType = "WRITE";
                        m_currentLoggingInfo.ConfigFileName = m_DatasetParams.LastLoadedFile;
                        m_currentLoggingInfo.DatasetsFileName = m_DatasetParams.LastLoadedDatasetFile;
                        m_currentLoggingInfo.DatasetNumber = m_DatasetParams.DatasetPointer;
                        m_currentLoggingInfo.DatasetContents = m_DatasetParams.GetCurrentDatasetContentList();
                    }
                    StartWriteOperation(e.OperationName, tagInfo.ToArray(), IDstring, operationStart, operationLength, contentToWrite, (byte)dsfid);
                    break;
                // A lock is started only from the HF path; a UHF LOCK operation does nothing here.
                case RWOperations.LOCK:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles each result while reading. Block 8 or 16 results set LastResult to 0x00, which
        /// makes the next command carry the select bit. Every data result except the option flag is
        /// appended to m_localTempBytes, in the order the results arrive.
        /// </summary>
        private void ReadOperation(CommandResultEventArgs e)
        {
            Tracer.WriteLine("ReadOperation");

            switch (e.OperationName)
            {
                #region PICOTAG
                case "reading PicoTAG config block (3)":
                    // Bit 0x20 of data byte 5 decides Is32k, which is what makes later commands
                    // get the page-select bit.
                    m_PicoTagParams.Is32k = (e.Data[5] & 0x20) != 0;
                    break;
                case "reading iID-G block 16":
                case "reading PicoTAG block 8":
                    m_PicoTagParams.LastResult = 0x00;
                    m_localTempBytes.AddRange(e.Data);
                    break;
                case "read procedure complete":
                    {
                        // The shared list itself is handed over and then cleared right after.
                        // ReadOperationCompleted must therefore use or copy the data before it
                        // returns.
                        ReadOperationCompleted(m_localTempBytes);

                        m_localTempBytes.Clear();

                        m_PicoTagParams.Reset();
                    }
                    break;
                #endregion PICOTAG


                // The option flag result carries no tag data, so it is not collected.
                case "setting ISO15693 Option Flag":
                    break;
                default:
                    {
                        m_localTempBytes.AddRange(e.Data);
                    }
                    break;
            }
        }
        #endregion Reading

        #region Writing
        /// <summary>
        /// Handles each result while writing. These results fill the buffers that
        /// InterfaceControl_PreCommandExecute merges into the next block write.
        /// </summary>
        private void WriteOperation(CommandResultEventArgs e)
        {
            Tracer.WriteLine("WriteOperation");
            switch (e.OperationName)
            {
                #region PICOTAG
                case "reading PicoTAG config block (3)":
                    m_PicoTagParams.Is32k = (e.Data[5] & 0x20) != 0;
                    break;
                #endregion PICOTAG

                // Both buffers get the same read. The first-block merge keeps the bytes before the
                // offset, and the last-block merge keeps the tail, even when both fall in one
                // block.
                case "reading offset bytes":
                    {
                        m_localTempBytes.Clear();
                        m_localTempBytes.AddRange(e.Data);

                        m_localBytesToComplete.Clear();
                        m_localBytesToComplete.AddRange(e.Data);
                    }
                    break;
                // Only the last-block buffer is replaced; the first-block bytes that are still
                // pending stay as they were.
                case "reading bytes to complete block":
                    {
                        m_localBytesToComplete.Clear();
                        m_localBytesToComplete.AddRange(e.Data);
                    }
                    break;
                case "writing PicoTAG block 8":
                case "writing iID-G block 16":
                    {
                        m_PicoTagParams.LastResult = 0x00;
                    }
                    break;
                // This result is the end of the write, so completion runs first and the Pico state
                // is reset afterwards for the next tag.
                case "writing last block needed":
                    {
                        WriteCompleted();

                        m_PicoTagParams.Reset();
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion Writing

        #region Locking
        /// <summary>
        /// Handles each result while locking. Intermediate lock results need no action. Either
        /// "lock completed" or a refusal ends the operation, and the refusal reports it as
        /// unsuccessful.
        /// </summary>
        private void LockOperation(CommandResultEventArgs e)
        {
            Tracer.WriteLine("LockOperation");

            switch (e.OperationName)
            {
                // The config block write result also carries the byte used for Is32k, bit 0x20 of
                // data byte 5.
                case "writing PicoTAG config block (3)":
                    m_PicoTagParams.Is32k = (e.Data[5] & 0x20) != 0;
                    break;

                case "locking PicoTAG block":
                case "setting ISO15693 Option Flag":
                case "locking iID-G block":
                case "locking ISO15693 block":
                    break;

                case "lock completed":
                    LockCompleted();
                    break;

                case "lock is not possible with this TAG":
                    OperationCompleted(false, false);
                    break;
                default:
                    break;
            }
        }
        #endregion Locking

        #region ReadToCompare
        /// <summary>
        /// Handles the read-back after a write. Results are collected as in ReadOperation. A
        /// successful comparison moves m_threadOperation to LOCKING.
        /// </summary>
        private void ReadToCompareOperation(CommandResultEventArgs e)
        {
            Tracer.WriteLine("ReadToCompareOperation");

            switch (e.OperationName)
            {
                #region PICOTAG
                case "reading PicoTAG config block (3)":
                    m_PicoTagParams.Is32k = (e.Data[5] & 0x20) != 0;
                    break;
                case "reading iID-G block 16":
                case "reading PicoTAG block 8":
                    m_PicoTagParams.LastResult = 0x00;
                    m_localTempBytes.AddRange(e.Data);
                    break;
                case "read procedure complete":
                    {
                        // Drops the BlockByteOffset bytes that come before the written range, so
                        // only the written bytes are compared; for example, offset 2 of 18
                        // collected bytes leaves 16. Fewer collected bytes than the offset makes
                        // RemoveRange throw.
                        m_localTempBytes.RemoveRange(0, m_Offset.BlockByteOffset);

                        if (ReadToCompareOperationCompleted(m_localTempBytes.ToArray()))
                        {
                            m_threadOperation = ReaderOperations.LOCKING;
                        }
                        m_localTempBytes.Clear();

                        m_PicoTagParams.Reset();
                    }
                    break;
                #endregion PICOTAG

                case "setting ISO15693 Option Flag":
                    break;
                default:
                    {
                        m_localTempBytes.AddRange(e.Data);
                    }
                    break;
            }
        }
        #endregion Readtocompare

        #region UI Events
        /// <summary>
        /// Stop only acts while an operation is running.
        /// </summary>
        private void Button_Stop_Click(Object sender, RoutedEventArgs e)
        {
            if (m_threadOperation != ReaderOperations.NONE)
            {
                Tracer.WriteLine("General Stop pressed");

                PerformUserStop();
            }
        }

        /// <summary>
        /// Starts a read only when idle. GetOperationParameters fills both the block and the
        /// individual operation from the panel's controls, and false means nothing was selected.
        /// Exceptions are only traced, so a failure here leaves no message for the user.
        /// </summary>
        private void Button_Read_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                if (m_threadOperation == ReaderOperations.NONE)
                {
                    Tracer.WriteLine("General READ pressed");

                    if (ControlFunctions.GetOperationParameters(RWOperations.READ, panelScroll.Children, out m_OperationBlock, out m_OperationIndividual))
                    {
                        m_stoppedByUser = false;
                        UI_SetProcessRunning();
                        StartSearchingForTAG();
                    }
                    else
                    {
                        Tracer.WriteLine("No control selected");
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        private void Button_Write_Click(Object sender, RoutedEventArgs e)
        {

            try
            {
                if (m_threadOperation == ReaderOperations.NONE)
                {
                    Tracer.WriteLine("General WRITE pressed");

                    if (ControlFunctions.GetOperationParameters(RWOperations.WRITE, panelScroll.Children, out m_OperationBlock, out m_OperationIndividual))
                    {
                        // The user-stop flag is reset before a new run so that an earlier stop
                        // does not end it.
                        m_stoppedByUser = false;

                        // With lock enabled, a block write becomes WRITE_AND_LOCK. Any active
                        // individual operation aborts the whole write with a message before the UI
                        // is set to running, even when a block operation was also prepared.
                        if (IsLockEnable)
                        {
                            if (m_OperationBlock.IsActive)
                            {
                                m_OperationBlock.OperationType = RWOperations.WRITE_AND_LOCK;
                            }
                            if (m_OperationIndividual.IsActive)
                            {
                                MessageBox.Show(WindowOwner, "Lock is not possible, because the contents of some of the memory positions that will be locked will not be written.\nPlease check block definition using Edit window");
                                return;
                            }
                        }
                        // The UI is set to running before the search starts, so the controls
                        // reflect the run while a tag is being sought.
                        UI_SetProcessRunning();
                        StartSearchingForTAG();
                    }
                    else
                    {
                        Tracer.WriteLine("No control selected");
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        #endregion UI Events


        #endregion Method
    }
}
