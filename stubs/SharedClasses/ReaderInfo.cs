// Stand-in for the vendor's reader information holder: decodes the reader's answers to the
// detection commands (reader ID, hardware information, mode and configuration bytes, antenna count,
// UHF parameters) into the facts the demos check. The answer layouts are those of the reader
// stand-in in microsensys.DevTools (InterfaceControl.SimulatedReader).
using microsensys.DevTools.Communication.InterfaceControl;

namespace SharedClasses
{
    public class ReaderInfo
    {
        private const byte SpcModeBit = 0x01;
        private const byte ButtonModeBit = 0x01;

        private byte m_frequencies;
        private byte m_features;

        public bool DetectionCompleted { get; set; }
        public int IdNumber { get; private set; }
        /// <summary>The interface type (frequency) the connection settings ask for.</summary>
        public short InterfaceType { get; private set; }

        public byte FwConfig { get; private set; }
        public byte FwIndex { get; private set; }
        public byte FwBuild { get; private set; }
        public int DefaultNumAntenna { get; private set; } = 1;
        /// <summary>Answer to "get Antenna Info"; -1 while unknown.</summary>
        public int NumberOfSupportedAntenna { get; set; } = -1;

        /// <summary>Reader mode byte (configuration address 0x1E); bit 0 = script (SPC) mode.</summary>
        public byte ModeByte { get; set; }
        /// <summary>Button mode byte (configuration address 0x0C); bit 0 = button mode.</summary>
        public byte ConfigByte { get; set; }
        public byte AutoOffValue { get; set; }

        public bool IsUhfRssiSupported { get; private set; }
        public double UhfRssiMax;
        public double UhfRssiMin;
        public UHFScanType SupportedUhfScan { get; private set; } = UHFScanType.Standard;
        private int m_maxReadEpcDuration_ms;

        public void SetReaderIdInfo(ReaderInformationEventArgs _e, int _interfaceType)
        {
            IdNumber = _e.readerIDAsInteger;
            InterfaceType = (short)_interfaceType;
        }

        /// <summary>[FW config, FW index, FW build, frequencies (bit0 HF, bit1 UHF), default antennas, features (bit0 new transparent)]</summary>
        public void SetHardwareInfo(byte[] _data)
        {
            if (_data.Length < 6)
                return;
            FwConfig = _data[0];
            FwIndex = _data[1];
            FwBuild = _data[2];
            m_frequencies = _data[3];
            DefaultNumAntenna = _data[4];
            m_features = _data[5];
        }

        /// <summary>[flags (bit0 RSSI, bits 1-2 scan type), RSSI max (signed dBm), RSSI min (signed dBm), max EPC read time ms (2 bytes)]</summary>
        public void SetUhfParameters(byte[] _data)
        {
            if (_data.Length < 5)
                return;
            IsUhfRssiSupported = (_data[0] & 0x01) != 0;
            SupportedUhfScan = (UHFScanType)((_data[0] >> 1) & 0x03);
            UhfRssiMax = (sbyte)_data[1];
            UhfRssiMin = (sbyte)_data[2];
            m_maxReadEpcDuration_ms = (_data[3] << 8) | _data[4];
        }

        public bool SupportsNewTransparent
        {
            get { return (m_features & 0x01) != 0; }
        }

        public bool IsSpcMode
        {
            get { return (ModeByte & SpcModeBit) != 0; }
        }

        public bool IsButtonModeEnabled
        {
            get { return (ConfigByte & ButtonModeBit) != 0; }
        }

        public bool HasMultipleAntenna
        {
            get { return ((NumberOfSupportedAntenna < 0) ? DefaultNumAntenna : NumberOfSupportedAntenna) > 1; }
        }

        public bool IsFrequencyOk
        {
            get { return (m_frequencies & FrequencyBit(InterfaceType)) != 0; }
        }

        public int GetFirstSupportedInterfaceType()
        {
            return ((m_frequencies & FrequencyBit(1356)) != 0) ? 1356 : 868;
        }

        public int GetMaxReadEpcDuration_ms()
        {
            return m_maxReadEpcDuration_ms;
        }

        private static byte FrequencyBit(int _interfaceType)
        {
            return (byte)((_interfaceType == 1356) ? 0x01 : (_interfaceType == 868) ? 0x02 : 0x00);
        }

        public override string ToString()
        {
            return string.Format("Reader ID: {0}, FW: {1:X2}.{2:X2}.{3:X2}, frequencies: 0x{4:X2}, antennas: {5}, mode: 0x{6:X2}, config: 0x{7:X2}, SPC: {8}, frequency ok: {9}",
                IdNumber, FwConfig, FwIndex, FwBuild, m_frequencies, NumberOfSupportedAntenna, ModeByte, ConfigByte, IsSpcMode, IsFrequencyOk);
        }
    }
}
