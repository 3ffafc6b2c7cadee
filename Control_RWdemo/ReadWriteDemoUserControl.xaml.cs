/*
 * Builds and starts the reader command sequences for reading or writing a byte range on a
 * transponder. GetReadOperationCommands picks the block size and a block-number shift from the
 * operation string, and for ISO15693 also from a flag taken from the UID. It then turns the byte
 * range into block or word addresses and adds one command per block, or per chunk on UHF. Along
 * the way it records the byte offset inside the first block in m_Offset and resets
 * m_PicoTagParams. StartWriteOperation takes its commands from GetWriteOperationCommands, marks
 * the control as writing, resets the progress bar to the command count and passes the list to
 * m_IntControl.
 */
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Communication.Protocols;
using microsensys.DevTools.Converter;
using SharedClasses;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Control_RWdemo.Commands;
using Control_RWdemo.HelperClasses;
using microsensys.DevTools;
using iIDv4 = microsensys.DevTools.Communication.Protocols.iIDv4;

#nullable disable
namespace Control_RWdemo
{
  /// <summary>
  /// Interaction logic for ReadWriteDemoUserControl.xaml
  /// </summary>
  public partial class ReadWriteDemoUserControl : UserControl
  {
    #region Methods

    /// <summary>
    /// Returns the read commands in send order, always ending with a completion marker, so an
    /// unmatched operation name yields only that marker. The byte range maps to blocks by integer
    /// division: for PicoTAG, _from = 10 and _length = 20 give blocks 1 to 3, offset 2, and after
    /// the shift of 3 it reads blocks 4 to 6.
    /// </summary>
    private List<Command> GetReadOperationCommands(string _operationName, byte[] _uid, string _tagID, int _from, int _length, byte _antenna = 0xFF)
    {
      Tracer.WriteLine(string.Format("StartRead. TagFound: {0}, ID: {1}, From: {2}, Length: {3}", _operationName, HEXString.FromByteArray(_uid, " "), _from, _length));

      // Emptied before the new read so no bytes from an earlier operation stay in it.
      m_localTempBytes.Clear();

      byte blockLength = 0;         //bytes per block
      // Despite the name, the code adds this value to block numbers, so it shifts block addresses
      // by that many blocks rather than counting bytes.
      byte statusByteLength = 0;    //number of bytes used as status at the beginning of each block

      // Only the PicoTAG branch and the iID-G branch on protocol 3000 set these parameters again;
      // every other read leaves them in their reset state.
      m_PicoTagParams.Reset();

      List<Command> commandList = new List<Command>();

      int fromBlock;
      int toBlock;

      switch (_operationName)
      {
        //PicoTAG
        case "search for inside contactless pico-TAG transponder":
          {
            // The config read is queued first, so it runs before any data block is read.
            commandList.Add(new Command("reading PicoTAG config block (3)",
                                        m_IntControl.get3000Command(ReadCommandBytes.IIDG_ReadBlock8_CMD, new byte[] { 0x01 })));

            //set picotag mode
            byte mode = 0x40;

            blockLength = 8;
            statusByteLength = 3;

            int blockOfFrom = _from / blockLength;
            m_Offset.BlockByteOffset = _from % blockLength;
            int blockOfTo = (_from + _length - 1) / blockLength;
            fromBlock = blockOfFrom + statusByteLength;
            toBlock = blockOfTo + statusByteLength;

            byte picoMode = 0x00;

            // Blocks above 255 do not fit one address byte. They are sent as j - 256 + 3 with mode
            // bit 0x40 set, so j = 257 goes out as address 4 with mode 0x40. Since j only grows,
            // once the bit is set it stays set for the rest of the loop.
            for (int j = fromBlock; j <= toBlock; j++)
            {
              if (j > 255)
              {
                int tempBlockAddr = j - 256;

                tempBlockAddr = tempBlockAddr + 3;

                picoMode = (byte)(picoMode | mode);

                commandList.Add(new Command("reading PicoTAG block 8", m_IntControl.get3000Command(ReadCommandBytes.PicoTAG_ReadBlock8_CMD, new byte[] { picoMode, (byte)(tempBlockAddr) })));
              }
              else
              {
                commandList.Add(new Command("reading PicoTAG block 8", m_IntControl.get3000Command(ReadCommandBytes.PicoTAG_ReadBlock8_CMD, new byte[] { picoMode, (byte)(j) })));
              }
            }
            // Marks the PicoTAG state as a pending non-32k read with no result yet.
            m_PicoTagParams.Is32k = false;
            m_PicoTagParams.LastResult = 0xFF;
            m_PicoTagParams.Operation = RWOperations.READ;
          }
          break;
        case "search for iID-L transponder":
          {
            // iID-L uses 64-byte blocks, shifted by 4 block numbers.
            blockLength = 64;
            statusByteLength = 4;

            int blockOfFrom = _from / blockLength;
            m_Offset.BlockByteOffset = _from % blockLength;
            int blockOfTo = (_from + _length - 1) / blockLength;
            fromBlock = blockOfFrom + statusByteLength;
            toBlock = blockOfTo + statusByteLength;

            for (int j = fromBlock; j <= toBlock; j++)
            {
              // Addresses that need more than 16 bits are sent as three bytes, high byte first, so
              // j = 70000 (0x011170) becomes 0x01, 0x11, 0x70. Smaller addresses are sent as two
              // bytes.
              if ((j & 0xFF0000) > 0x0)
              {
                commandList.Add(new Command("reading iID-L block 64", m_IntControl.get3000Command(ReadCommandBytes.IIDL_ReadBlock64_CMD, new byte[] { (byte)(j >> 16), (byte)(j >> 8), (byte)(j) })));
              }
              else
              {
                commandList.Add(new Command("reading iID-L block 64", m_IntControl.get3000Command(ReadCommandBytes.IIDL_ReadBlock64_CMD, new byte[] { (byte)(j >> 8), (byte)(j) })));
              }
            }
          }
          break;
        case "search for ICODE transponder":
          {
            // ICODE is read with a single command whose parameter is one zero byte, so the
            // requested range and the block offset are not used here.
            commandList.Add(new Command("reading ICODE data", m_IntControl.get3000Command(ReadCommandBytes.ICODE_ReadData_CMD, new byte[1])));
          }
          break;
        case "search for ISO15693 transponder":
          {
            // The flag taken from the UID selects the block layout. It is also sent to the reader
            // as the ISO15693 option flag before the block reads.
            byte blockTypeFlag = TagType.getTAGISOTypeFlag(_uid);
            switch (blockTypeFlag)
            {
              //Ti / Texas transponder
              case 0x81:
                {
                  blockLength = 8;
                  if (TagType.is_iIDF(_uid))
                  {
                    // iID-F tags use no block shift; other 0x81 tags are shifted by 13 blocks.
                    statusByteLength = 0;
                  }
                  else
                  {
                    statusByteLength = 13;
                  }
                }
                break;
              //Phillips transponder
              case 0xA0:
                {
                  blockLength = 8;
                  statusByteLength = 3;
                }
                break;
              //ISOrasonder
              default:
                {
                  blockLength = 4;
                  statusByteLength = 0;
                }
                break;
            }
            int blockOfFrom = _from / blockLength;
            m_Offset.BlockByteOffset = _from % blockLength;
            int blockOfTo = (_from + _length - 1) / blockLength;
            fromBlock = blockOfFrom + statusByteLength;
            toBlock = blockOfTo + statusByteLength;

            // When the range starts partway into a block, one more block is read after the last
            // block the range covers. For 4-byte blocks, _from = 2 and _length = 4 give blocks 0
            // to 1, plus block 2.
            if (m_Offset.BlockByteOffset != 0)
            {
              toBlock++;
            }

            // Only protocol 3000 and iIDBUS produce commands; any other protocol leaves just the
            // completion marker. Block numbers are sent as one byte, so only their low 8 bits
            // reach the reader.
            switch (m_IntControl.ConnectionSettings.ProtocolType)
            {
              case Protocol_Types.ProtocolType_3000:
                {
                  commandList.Add(new Command("setting ISO15693 Option Flag", m_IntControl.get3000Command(ReadCommandBytes.ISO15693_SetOptionFlag_CMD, new byte[] { blockTypeFlag })));
                  for (int j = fromBlock; j <= toBlock; j++)
                  {
                    commandList.Add(new Command("reading ISO15693 block", m_IntControl.get3000Command(ReadCommandBytes.ISO15693_ReadBlock_CMD, new byte[] { (byte)j })));
                  }
                }
                break;
              case Protocol_Types.ProtocolType_iIDBUS:
                {
                  // On iIDBUS the option flag is written with the SET parameter and each block is
                  // fetched with GET, both through the v4 command builder with 0x50.
                  commandList.Add(new Command("setting ISO15693 Option Flag", m_IntControl.getv4Command(0x50, ReadCommandBytes.v4_ISO15693_SetOptionFlag_CMDs, new byte[] { iIDv4.StdParams.SET_byte, blockTypeFlag })));
                  for (int j = fromBlock; j <= toBlock; j++)
                  {
                    commandList.Add(new Command("reading ISO15693 block", m_IntControl.getv4Command(0x50, ReadCommandBytes.v4_ISO15693_ReadBlock_CMDs, new byte[] { iIDv4.StdParams.GET_byte, (byte)(j) })));
                  }
                }
                break;
              default:
                break;
            }
          }
          break;
        case "search for iID-G transponder":
          {
            // iID-G uses 16-byte blocks with no shift, and produces commands only on protocol
            // 3000.
            blockLength = 16;
            statusByteLength = 0;

            int blockOfFrom = _from / blockLength;
            m_Offset.BlockByteOffset = _from % blockLength;
            int blockOfTo = (_from + _length - 1) / blockLength;
            fromBlock = blockOfFrom + statusByteLength;
            toBlock = blockOfTo + statusByteLength;

            switch (m_IntControl.ConnectionSettings.ProtocolType)
            {
              case Protocol_Types.ProtocolType_3000:
                {
                  for (int j = fromBlock; j <= toBlock; j++)
                  {
                    commandList.Add(new Command("reading iID-G block 16", m_IntControl.get3000Command(ReadCommandBytes.IIDG_ReadBlock16_CMD, new byte[] { 0x00, (byte)j })));
                  }
                  m_PicoTagParams.LastResult = 0xFF;
                  m_PicoTagParams.Is32k = false;
                  m_PicoTagParams.Operation = RWOperations.READ;

                }
                break;
              default:
                break;
            }
          }
          break;
        case "search for ISO14443-A transponder":
          {
            // Blocks are 16 bytes and shifted by 1.
            blockLength = 16;
            statusByteLength = 1;

            int blockOfFrom = _from / blockLength;
            m_Offset.BlockByteOffset = _from % blockLength;
            int blockOfTo = (_from + _length - 1) / blockLength;
            fromBlock = blockOfFrom + statusByteLength;
            toBlock = blockOfTo + statusByteLength;

            switch (m_IntControl.ConnectionSettings.ProtocolType)
            {
              case Protocol_Types.ProtocolType_3000:
                {
                  // The NTAG version command is queued first with its own error-handling settings,
                  // separate from the block reads that follow.
                  commandList.Add(new Command("reading NTAG Version", m_IntControl.get3000Command(0x7D, new byte[] { 0x02, 0x02, 0x02, 0x02, 0x00, 0x0A, 0x00, 0x00, 0x60 }), null, new CommandInfo.ErrorHandling(false, true, true)));

                  // Each 16-byte block is requested by its block number times 4, so block 2 is
                  // sent as 8.
                  for (byte j = (byte)fromBlock; j <= toBlock; j++)
                  {
                    commandList.Add(new Command("reading ISO14443-A block 16", m_IntControl.get3000Command(ReadCommandBytes.ISO14443A_ReadBlock16_CMD, new byte[] { (byte)(j * 4) })));
                  }
                }
                break;
              default:
                break;
            }
          }
          break;
        case "search for ISO14443-B transponder":
          {
            // ISO14443-B uses 32-byte blocks with no shift.
            blockLength = 32;
            statusByteLength = 0;

            int blockOfFrom = _from / blockLength;
            m_Offset.BlockByteOffset = _from % blockLength;
            int blockOfTo = (_from + _length - 1) / blockLength;
            fromBlock = blockOfFrom + statusByteLength;
            toBlock = blockOfTo + statusByteLength;

            switch (m_IntControl.ConnectionSettings.ProtocolType)
            {
              case Protocol_Types.ProtocolType_3000:
                {
                  // Bytes 0 to 4 of this array stay zero. Only bytes 5 and 6 are rewritten on each
                  // pass.
                  byte[] parameter = new byte[7];

                  for (byte j = (byte)fromBlock; j <= toBlock; j++)
                  {
                    // For block 20, byte 5 is 20 * 32 / 480 = 1 and byte 6 is 20 % 15 = 5.
                    parameter[5] = (byte)((j * 32) / 480);
                    parameter[6] = (byte)(j % 15);
                    commandList.Add(new Command("reading ISO14443-B block 32", m_IntControl.get3000Command(ReadCommandBytes.ISO14443B_ReadBlock32_CMD, parameter)));
                  }
                }
                break;
              default:
                break;
            }
          }
          break;
        case "search for LEGIC transponder":
          // LEGIC produces no read commands, only the completion marker.
          break;

        case "search for UHF transponder":
        case "search for UHF transponder IND0906":
        case "search for UHF transponder extended":
          {
            // Antenna selection happens before any word read.
            if (m_ReaderInfo.HasMultipleAntenna)
            {
              // On network or PCAN readers the antenna is chosen through the low byte of the
              // remote address, so 0x12345601 with antenna 0x02 becomes 0x12345602. Other readers
              // get an explicit SelectAntenna command instead.
              if (m_IntControl.ConnectionSettings.IsPCanReader || m_IntControl.ConnectionSettings.IsTcpReader || m_IntControl.ConnectionSettings.IsUdpReader)
              {
                if ((m_IntControl.ConnectionSettings.RemotePCanAddr & 0xFF) != _antenna)
                {
                  m_IntControl.ConnectionSettings.RemotePCanAddr = (uint)(m_IntControl.ConnectionSettings.RemotePCanAddr & 0xFFFFFF00) + _antenna;
                }
              }
              else
              {
                // Antenna 0x80 sends SET, 0x01, 0x01; any other value is sent as SET followed by
                // the antenna byte itself, including the default 0xFF.
                if (_antenna == 0x80)
                {
                  commandList.Add(new Command($"select IND 0906 Antenna_0x{_antenna:X2}",
                                              m_IntControl.getv4Command(0x10, iIDv4.Reader_CMDs.SelectAntenna, new byte[3] { iIDv4.StdParams.SET_byte, 0x01, 0x01 })));
                }
                else
                {
                  commandList.Add(new Command($"select IND 0906 Antenna_0x{_antenna:X2}",
                                              m_IntControl.getv4Command(0x10, iIDv4.Reader_CMDs.SelectAntenna, new byte[2] { iIDv4.StdParams.SET_byte, _antenna })));
                }
              }
            }

            // UHF memory is addressed in 2-byte words with no shift, so block numbers here are
            // word addresses.
            blockLength = 2;
            statusByteLength = 0;

            int blockOfFrom = _from / blockLength;
            m_Offset.BlockByteOffset = _from % blockLength;

            // Only the first 31 UID bytes are appended to each read command.
            if (_uid.Length > 31)
            {
              List<byte> uidTemp = new List<byte>();
              uidTemp.AddRange(_uid);
              uidTemp.RemoveRange(31, uidTemp.Count - 31);
              _uid = uidTemp.ToArray();
            }

            // Up to 64 bytes, which is 32 words, fit in one command.
            if (_length <= 64)
            {
              //only one read command needed...
              int byte2Read = _length;

              // A start offset adds one byte before word rounding. With _from = 5 and _length =
              // 10, reading starts at word 2, byte2Read is 11, and 6 words are requested.
              if (m_Offset.BlockByteOffset != 0)
              {
                byte2Read++;
              }

              byte BlocksToRead = (byte)(byte2Read / 2);

              if (byte2Read % 2 != 0)
              {
                BlocksToRead++;
              }

              // The parameter layout is 0x01, 0x03, a 3-byte word address with the high byte
              // first, the word count, then the UID.
              List<byte> uhfParameter = new List<byte>() { 0x01, 0x03, (byte)(blockOfFrom >> 16), (byte)(blockOfFrom >> 8), (byte)(blockOfFrom), BlocksToRead };

              uhfParameter.AddRange(_uid);

              commandList.Add(new Command("reading EPC UHF words", m_IntControl.getv4Command(0x30, ReadCommandBytes.v4_EPC_ReadWords_CMDs, uhfParameter.ToArray())));
            }
            else
            {
              int x_length = _length;
              if (m_Offset.BlockByteOffset != 0)
              {
                x_length++;
              }

              // Longer ranges are split into 64-byte chunks, rounded up. _length = 150 from offset
              // 0 gives 3 reads at word addresses 0, 32 and 64.
              int reads = x_length / 64;
              if (x_length % 64 != 0)
              {
                reads++;
              }

              List<int> readAddresses = new List<int>() { blockOfFrom };
              for (int j = 1; j < reads; j++)
              {
                readAddresses.Add(blockOfFrom + (32 * j));
              }

              List<byte> lb = new List<byte>();

              byte BlocksToRead = 32;
              int i;

              // Every chunk except the last requests a full 32 words.
              for (i = 0; i < reads - 1; i++)
              {
                lb.Clear();
                lb.Add(0x01);
                lb.Add(0x03);
                lb.Add((byte)(readAddresses[i] >> 16));
                lb.Add((byte)(readAddresses[i] >> 8));
                lb.Add((byte)(readAddresses[i]));
                lb.Add(BlocksToRead);
                lb.AddRange(_uid);

                commandList.Add(new Command("reading EPC UHF words", m_IntControl.getv4Command(0x30, ReadCommandBytes.v4_EPC_ReadWords_CMDs, lb.ToArray())));
              }

              // The last chunk reads only what remains: 150 - 128 = 22 bytes, which is 11 words.
              x_length = x_length - ((reads - 1) * 64);
              BlocksToRead = (byte)(x_length / 2);

              if (x_length % 2 != 0)
              {
                BlocksToRead++;
              }

              lb.Clear();
              lb.Add(0x01);
              lb.Add(0x03);
              lb.Add((byte)(readAddresses[readAddresses.Count - 1] >> 16));
              lb.Add((byte)(readAddresses[readAddresses.Count - 1] >> 8));
              lb.Add((byte)(readAddresses[readAddresses.Count - 1]));
              lb.Add(BlocksToRead);
              lb.AddRange(_uid);

              commandList.Add(new Command("reading EPC UHF words", m_IntControl.getv4Command(0x30, ReadCommandBytes.v4_EPC_ReadWords_CMDs, lb.ToArray())));
            }
          }
          break;
      }


      // Appended after every branch so the sequence always ends with this marker.
      commandList.Add(new Command("read procedure complete"));

      return commandList;
    }

    /// <summary>
    /// Sends the write commands from GetWriteOperationCommands. The control is marked as writing
    /// and the progress bar is sized to the command count before the list is handed to the
    /// interface control.
    /// </summary>
    private void StartWriteOperation(string _operationName, byte[] _uid, string _tagID, int _from, int _length, byte[] _data, byte _antenna = 0xFF)
    {
      List<Command> commandList = new List<Command>();
      commandList.AddRange(GetWriteOperationCommands(_operationName, _uid, _tagID, _from, _length, _data, _antenna));

      // The operation state is set before sending starts.
      m_threadOperation = ReaderOperations.WRITING_TAG;
      Tracer.WriteLine("ThreadOperation = WRITING_TAG");

      UI_UpdateProgressBar(0, commandList.Count);

      m_IntControl.StartSendingCommands(commandList);
    }
      #endregion
  }
}
