// Stand-in for the RFID reader and its field: a reader with one antenna in normal mode and one HF or
// UHF transponder, read at start from SimulatedField.xml beside this assembly. It reads back the frames
// built by Protocols.Frames and answers them; block and word writes and locks are kept while the program runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using microsensys.DevTools.Communication.Protocols;
using microsensys.DevTools.Communication.Protocols.iIDv4;

namespace microsensys.DevTools.Communication.InterfaceControl
{
    internal class SimulatedReader
    {
        private static SimulatedReader s_instance;
        internal static SimulatedReader Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = new SimulatedReader(Path.Combine(Path.GetDirectoryName(typeof(SimulatedReader).Assembly.Location), "SimulatedField.xml"));
                return s_instance;
            }
        }

        // 3000 search command per family, and v4 search command id per family
        private static readonly Dictionary<byte, string> s_search3000 = new Dictionary<byte, string>
        {
            { 0x20, "ISO15693" }, { 0xC8, "ISO14443A" }, { 0xCB, "ISO14443B" }, { 0xA1, "iIDL" }, { 0xB1, "iIDG" },
            { 0x31, "ICODE" }, { 0x88, "iIDD" }, { 0x71, "LEGIC" }
        };
        private static readonly Dictionary<byte[], string> s_searchV4 = new Dictionary<byte[], string>
        {
            { HF_CMDs.ReadUID_ISO15693, "ISO15693" }, { HF_CMDs.ReadUID_ISO14443A, "ISO14443A" }, { HF_CMDs.ReadUID_ISO14443B, "ISO14443B" },
            { HF_CMDs.ReadUID_iIDG, "iIDG" }, { LEGIC_CMDs.ReadUID_LEGIC_RF, "LEGIC" }
        };

        // the answer of a command addressed to a UII that is not in the field
        private static readonly byte[] s_notFound = new byte[0];

        private readonly object m_lock = new object();

        internal int ReaderId { get; private set; }
        private readonly byte[] m_hardwareInfo;
        private readonly byte m_antennas;
        private readonly Dictionary<int, byte> m_config = new Dictionary<int, byte>();
        private readonly byte[] m_rssi;

        private readonly string m_family;
        private readonly byte[] m_uid;
        private readonly int m_blockSize;
        private readonly byte[][] m_blocks;
        private readonly bool[] m_locked;
        private readonly byte[] m_pc;
        private readonly byte[] m_uii;
        private readonly Dictionary<int, byte[]> m_banks = new Dictionary<int, byte[]>();
        private readonly HashSet<int> m_lockedBanks = new HashSet<int>();
        private readonly byte[] m_identification;
        private readonly List<byte[]> m_sensorValues = new List<byte[]>();
        private int m_nextSensorValue;

        private SimulatedReader(string _file)
        {
            XElement root = XDocument.Load(_file).Root;

            XElement reader = root.Element("Reader");
            ReaderId = int.Parse((string)reader.Attribute("Id"));
            byte frequencies = 0;
            foreach (string f in ((string)reader.Attribute("Frequencies")).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                frequencies |= (byte)(f == "HF" ? 0x01 : f == "UHF" ? 0x02 : 0x00);
            m_antennas = Hex(reader, "Antennas")[0];
            // HW information: FW config, FW index, FW build, frequencies (bit0 HF, bit1 UHF), default antennas, features (bit0 new transparent)
            m_hardwareInfo = new byte[]
            {
                Hex(reader, "FirmwareConfig")[0], Hex(reader, "FirmwareIndex")[0], Hex(reader, "FirmwareBuild")[0],
                frequencies, m_antennas, (byte)((bool)reader.Attribute("NewTransparent") ? 0x01 : 0x00)
            };
            // reader configuration bytes read with 0xE3
            m_config[0x1E] = Hex(reader, "Mode")[0];
            m_config[0x0C] = Hex(reader, "ButtonMode")[0];
            m_config[0x1D] = Hex(reader, "AutoOff")[0];
            // UHF parameters (0xE3 from address 0x140): bit 0 of the first byte = RSSI supported;
            // the inventory then reports the RSSI as a signed 16-bit value in 0.1 dBm
            string rssi = (string)reader.Attribute("Rssi");
            if (rssi != null)
            {
                short tenths = (short)Math.Round(double.Parse(rssi, CultureInfo.InvariantCulture) * 10);
                m_rssi = new[] { (byte)(tenths >> 8), (byte)tenths };
                m_config[0x140] = 0x01;
            }

            XElement tag = root.Element("Transponder");
            if (tag == null)
                return;
            m_family = (string)tag.Attribute("Family");
            if (m_family == "UHF")
            {
                m_pc = Hex(tag, "Pc");
                m_uii = Hex(tag, "Uii");
                foreach (XElement bank in tag.Elements("Bank"))
                {
                    int number = int.Parse((string)bank.Attribute("Number"));
                    byte[] content = ParseHex(bank.Value);
                    m_banks[number] = new byte[2 * int.Parse((string)bank.Attribute("Words"))];
                    Array.Copy(content, m_banks[number], Math.Min(content.Length, m_banks[number].Length));
                    if ((bool?)bank.Attribute("Locked") ?? false)
                        m_lockedBanks.Add(number);
                }
            }
            else
            {
                m_uid = Hex(tag, "Uid");
                m_blockSize = int.Parse((string)tag.Attribute("BlockSize"));
                int blockCount = int.Parse((string)tag.Attribute("BlockCount"));
                m_blocks = new byte[blockCount][];
                m_locked = new bool[blockCount];
                for (int i = 0; i < blockCount; i++)
                    m_blocks[i] = new byte[m_blockSize];
                foreach (XElement block in tag.Elements("Block"))
                {
                    int number = int.Parse((string)block.Attribute("Number"));
                    byte[] content = ParseHex(block.Value);
                    Array.Copy(content, m_blocks[number], Math.Min(content.Length, m_blockSize));
                    m_locked[number] = (bool?)block.Attribute("Locked") ?? false;
                }
            }
            XElement sensor = tag.Element("Sensor");
            if (sensor != null)
            {
                if (m_uid != null)
                    m_identification = Hex(sensor, "IdentificationPrefix").Concat(m_uid).Concat(Hex(sensor, "IdentificationSuffix")).ToArray();
                foreach (XElement value in sensor.Elements("Value"))
                    m_sensorValues.Add(ParseHex(value.Value));
            }
        }

        private static byte[] Hex(XElement _element, string _attribute)
        {
            return ParseHex((string)_element.Attribute(_attribute));
        }

        private static byte[] ParseHex(string _text)
        {
            string hex = new string(_text.Where(Uri.IsHexDigit).ToArray());
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber);
            return bytes;
        }

        /// <summary>Answers one frame: the result code, and the answer bytes in _data.</summary>
        internal byte Answer(byte[] _frame, out List<byte> _data)
        {
            lock (m_lock)
            {
                byte[] answer = (_frame.Length > 0 && _frame[0] == Frames.StartV4) ? AnswerV4(_frame) : Answer3000(_frame);
                _data = (answer == null || answer == s_notFound) ? null : new List<byte>(answer);
                if (answer == s_notFound)
                    return (byte)eCommandResult.TransponderNotFound;
                return (answer == null) ? (byte)ErrorCodeInterface.NoAnswerReceived : (byte)eCommandResult.Success;
            }
        }

        private byte[] Answer3000(byte[] _frame)
        {
            byte cmd = _frame[(int)IndexsCommand.COMMAND_Code];
            byte[] param = new byte[_frame[(int)IndexsCommand.PARAM_Length]];
            Array.Copy(_frame, (int)IndexsCommand.PARAM_Offset, param, 0, param.Length);

            string family;
            if (s_search3000.TryGetValue(cmd, out family))
                return (family == m_family) ? m_uid : null;

            switch (cmd)
            {
                case 0xF6: // reader ID
                    return ReaderIdBytes();
                case 0xE3: // read reader configuration: {0, address high, address low, count}
                    {
                        int address = (param[1] << 8) | param[2];
                        byte[] config = new byte[param[3]];
                        for (int i = 0; i < config.Length; i++)
                            m_config.TryGetValue(address + i, out config[i]);
                        return config;
                    }
                case 0xBD: // sensor transponder: {0xFC, 0} identification, {0xFF, 0} sensor values
                    if (m_identification == null || param.Length == 0)
                        return null;
                    if (param[0] == 0xFC)
                        return m_identification;
                    if (param[0] == 0xFF)
                        return NextSensorValue();
                    return null;
                case 0x21: // ISO 15693 option flag
                    return IsIso15693 ? new byte[0] : null;
                case 0x41: // ISO 15693 read block {block}
                    return ReadBlock(param[0]);
                case 0x61: // ISO 15693 write block {block, data}
                    return WriteBlock(param[0], param.Skip(1).ToArray());
                case 0x62: // ISO 15693 lock block {block}
                    return LockBlock(param[0]);
                default:
                    return null;
            }
        }

        private byte[] AnswerV4(byte[] _frame)
        {
            byte group = _frame[4];
            byte[] id = { _frame[5], _frame[6] };
            byte[] param = new byte[((_frame[1] << 8) | _frame[2]) - 3];
            Array.Copy(_frame, 7, param, 0, param.Length);
            bool get = param.Length > 0 && param[0] == StdParams.GET_byte;

            foreach (KeyValuePair<byte[], string> search in s_searchV4)
            {
                if (id.SequenceEqual(search.Key))
                    return (search.Value == m_family) ? m_uid : null;
            }

            if (group == 0x10)
            {
                if (id.SequenceEqual(Reader_CMDs.GetReaderInformation))
                    return ReaderIdBytes();
                if (id.SequenceEqual(Reader_CMDs.GetHardwareInformation))
                    return m_hardwareInfo;
                if (id.SequenceEqual(Reader_CMDs.SelectAntenna))
                    return get ? new[] { m_antennas } : new byte[0];
                if (id.SequenceEqual(Reader_CMDs.StopScript) || id.SequenceEqual(Reader_CMDs.GetSetRFState))
                    return new byte[0];
            }
            if (group == 0x50)
            {
                if (id.SequenceEqual(Reader_CMDs.GetSetOptionflag))
                    return IsIso15693 ? new byte[0] : null;
                // params: {GET / SET / 0x00, block, data...}
                if (id.SequenceEqual(HF_CMDs.ReadBlock_ISO15693))
                    return ReadBlock(param[1]);
                if (id.SequenceEqual(HF_CMDs.WriteBlock_ISO15693))
                    return WriteBlock(param[1], param.Skip(2).ToArray());
                if (id.SequenceEqual(HF_CMDs.LockBlock_ISO15693))
                    return LockBlock(param[1]);
            }
            if (group == 0x30 && m_uii != null)
            {
                if (id.SequenceEqual(UHF_CMDs.ReadEPCCode))
                    return Inventory(param);
                // addressed to a UII: ReadWords {flags, bank, address (3 bytes), word count, UII},
                // WriteWord {0, bank, address (3 bytes), word (2 bytes), UII}, ReadTemperature {1, 1, UII}
                int uiiOffset = id.SequenceEqual(UHF_CMDs.ReadWords) ? 6 : id.SequenceEqual(UHF_CMDs.WriteWord) ? 7 : id.SequenceEqual(UHF_CMDs.ReadTemperature) ? 2 : -1;
                if (uiiOffset < 0)
                    return null;
                if (!param.Skip(uiiOffset).SequenceEqual(m_uii))
                    return s_notFound;
                int address = (param[2] << 16) | (param[3] << 8) | param[4];
                if (uiiOffset == 6)
                    return ReadWords(param[1], address, param[5]);
                if (uiiOffset == 7)
                    return WriteWord(param[1], address, new[] { param[5], param[6] });
                return NextSensorValue();
            }
            return null;
        }

        /// <summary>
        /// Inventory. Params {GET}: [count 1, length, UII]. Params {9, 1 (, flags)}: [antenna count 1, antenna 1, count 1,
        /// length, RSSI (flags bit 2, if the reader has RSSI), PC (flags bit 0), UII].
        /// </summary>
        private byte[] Inventory(byte[] _param)
        {
            if (_param[0] != 9)
                return new byte[] { 1, (byte)m_uii.Length }.Concat(m_uii).ToArray();
            byte flags = (_param.Length > 2) ? _param[2] : (byte)0;
            List<byte> record = new List<byte>();
            if ((flags & 0x04) != 0 && m_rssi != null)
                record.AddRange(m_rssi);
            if ((flags & 0x01) != 0)
                record.AddRange(m_pc);
            record.AddRange(m_uii);
            return new byte[] { 1, 1, 1, (byte)record.Count }.Concat(record).ToArray();
        }

        private byte[] ReadWords(int _bank, int _address, int _count)
        {
            if (!m_banks.ContainsKey(_bank) || 2 * (_address + _count) > m_banks[_bank].Length)
                return null;
            return m_banks[_bank].Skip(2 * _address).Take(2 * _count).ToArray();
        }

        private byte[] WriteWord(int _bank, int _address, byte[] _word)
        {
            if (!m_banks.ContainsKey(_bank) || m_lockedBanks.Contains(_bank) || 2 * _address + 2 > m_banks[_bank].Length)
                return null;
            Array.Copy(_word, 0, m_banks[_bank], 2 * _address, 2);
            return new byte[0];
        }

        private byte[] NextSensorValue()
        {
            return (m_sensorValues.Count > 0) ? m_sensorValues[m_nextSensorValue++ % m_sensorValues.Count] : null;
        }

        private bool IsIso15693
        {
            get { return m_family == "ISO15693"; }
        }

        private byte[] ReaderIdBytes()
        {
            return new[] { (byte)(ReaderId >> 24), (byte)(ReaderId >> 16), (byte)(ReaderId >> 8), (byte)ReaderId };
        }

        private byte[] ReadBlock(int _block)
        {
            if (!IsIso15693 || _block >= m_blocks.Length)
                return null;
            return (byte[])m_blocks[_block].Clone();
        }

        private byte[] WriteBlock(int _block, byte[] _data)
        {
            if (!IsIso15693 || _block >= m_blocks.Length || m_locked[_block] || _data.Length != m_blockSize)
                return null;
            m_blocks[_block] = _data;
            return new byte[0];
        }

        private byte[] LockBlock(int _block)
        {
            if (!IsIso15693 || _block >= m_blocks.Length)
                return null;
            m_locked[_block] = true;
            return new byte[0];
        }
    }
}
