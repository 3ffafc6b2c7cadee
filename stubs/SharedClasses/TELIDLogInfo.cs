// Stand-in for the vendor's shared sensor log classes, saved with XmlSerializer: one log per sensor transponder with its measurements.
using System.Collections.Generic;

namespace SharedClasses
{
    public class TELIDLogInfo
    {
        public string SoftwareName { get; set; }
        public string SoftwareVersion { get; set; }
        public string ReaderID { get; set; }
        public string SaveTime { get; set; }
        public string SerialNumber { get; set; }
        public string Type { get; set; }
        public string ProductInfo { get; set; }
        public string CalibrationTime { get; set; }
        public List<Measurement> ValueList { get; set; }

        public TELIDLogInfo()
        {
            ValueList = new List<Measurement>();
        }
    }

    public class Measurement
    {
        public int Num { get; set; }
        public string Timestamp { get; set; }
        public int AntNumber { get; set; }
        /// <summary>NaN when no RSSI was read.</summary>
        public double RSSIvalue { get; set; }
        public List<ValueInfo> Values { get; set; }

        public Measurement() : this(0, "") { }

        public Measurement(int num, string timestamp) : this(num, timestamp, 0, double.NaN) { }

        public Measurement(int num, string timestamp, int antNumber, double rssi)
        {
            Num = num;
            Timestamp = timestamp;
            AntNumber = antNumber;
            RSSIvalue = rssi;
            Values = new List<ValueInfo>();
        }

        public void AddValue(string axis, double value, string unit)
        {
            Values.Add(new ValueInfo { Axis = axis, Value = value, Unit = unit });
        }
    }

    public class ValueInfo
    {
        public string Axis { get; set; }
        public double Value { get; set; }
        public string Unit { get; set; }
    }

    public class RssiValueInfo
    {
        public int AntNumber { get; set; }
        public double Value { get; set; }

        public RssiValueInfo(int antNumber, double value)
        {
            AntNumber = antNumber;
            Value = value;
        }
    }
}
