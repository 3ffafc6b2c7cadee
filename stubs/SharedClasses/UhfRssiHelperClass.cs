// Stand-in for the vendor's shared UHF RSSI helper: the reader's two RSSI bytes are a signed 16-bit value, most significant byte first,
// in 0.1 dBm (CalculateRssiValues) or in dBm (CalculateRssiValuesInt); the bar spans -90 to -30 dBm.
namespace SharedClasses
{
    public static class UhfRssiHelperClass
    {
        private const double RssiMin = -90.0;
        private const double RssiMax = -30.0;

        public static void CalculateRssiValues(byte[] data, out double rssi, out double max, out double min)
        {
            rssi = (short)(data[0] << 8 | data[1]) / 10.0;
            max = RssiMax;
            min = RssiMin;
        }

        public static void CalculateRssiValuesInt(byte[] data, out double rssi)
        {
            rssi = (short)(data[0] << 8 | data[1]);
        }
    }
}
