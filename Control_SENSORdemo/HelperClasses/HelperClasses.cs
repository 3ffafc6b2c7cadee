/*
 * Decodes raw byte blocks read from sensor tags into calibration coefficient sets and sensor
 * readings, and maps sensor type identifiers to physical sizes, unit strings and display symbols.
 * Each calibration class checks a length before unpacking fixed offsets, and some also check
 * leading marker bytes. BME280 and MSxxxx values can also be filled piecewise, with IsValid
 * telling when the set is complete. A Telid200 response goes through
 * SensorMeasurement.ParseFromTelid200Raw, which slices it into 8-byte records and hands each to
 * SensorValue.ParseFromT200Raw; that uses PhysicalSizesFunctions and UnitStrings to turn the
 * record's type identifier into a PhysicalSizes value and a unit. Display code can then round
 * values with RoundSensorValues and pick a prefix from SymbolsFunctions, while ValuePoint and
 * ValuePointCollection hold timestamped values for plotting.
 */
using System;
using System.Collections.Generic;
using Microsoft.Research.DynamicDataDisplay.Common;
using SharedClasses;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.Windows.Controls;
using System.Windows;
using microsensys.DevTools.Converter;
using System.IO.Ports;
using Control_SENSORdemo.Settings;
using Microsoft.Win32;
using System.Linq;

namespace Control_SENSORdemo.HelperClasses
{
    #region Calibration
    /// <summary>
    /// Holds the dig_ coefficients of a BME280 calibration. IsValid is set only by the full-array
    /// constructor or by InitUhf_SecondPart, so a default instance, or one built by
    /// InitUhf_FirstPart alone, reports false.
    /// </summary>
    public class BME280CalibrationValues
    {
        /// <summary>
        /// Each coefficient is kept in the type its parser casts to, so a raw pair with the high
        /// bit set becomes a negative number in the Int16 fields.
        /// </summary>
        public UInt16 dig_T1;
        public Int16 dig_T2;
        public Int16 dig_T3;

        public UInt16 dig_P1;
        public Int16 dig_P2;
        public Int16 dig_P3;
        public Int16 dig_P4;
        public Int16 dig_P5;
        public Int16 dig_P6;
        public Int16 dig_P7;
        public Int16 dig_P8;
        public Int16 dig_P9;

        public Byte dig_H1;
        public Int16 dig_H2;
        public Byte dig_H3;
        public Int16 dig_H4;
        public Int16 dig_H5;
        public Byte dig_H6;

        /// <summary>
        /// True once the coefficient fields have been filled; ToString prints the coefficients only
        /// when it is set.
        /// </summary>
        public bool IsValid;

        /// <summary>
        /// Starts with every coefficient zero and IsValid false; InitUhf_FirstPart builds on this
        /// state.
        /// </summary>
        public BME280CalibrationValues()
        {
            dig_T1 = 0;
            dig_T2 = 0;
            dig_T3 = 0;

            dig_P1 = 0;
            dig_P2 = 0;
            dig_P3 = 0;
            dig_P4 = 0;
            dig_P5 = 0;
            dig_P6 = 0;
            dig_P7 = 0;
            dig_P8 = 0;
            dig_P9 = 0;

            dig_H1 = 0;
            dig_H2 = 0;
            dig_H3 = 0;
            dig_H4 = 0;
            dig_H5 = 0;
            dig_H6 = 0;

            IsValid = false;
        }

        /// <summary>
        /// Unpacks a complete block in one step. Each coefficient pair is little-endian (low byte
        /// first) at indices 0 to 23 and 26 to 27, and single bytes sit at 25, 28 and 32. At least
        /// 42 bytes are demanded, but nothing past index 32 is read and index 24 is skipped.
        /// </summary>
        public BME280CalibrationValues(List<Byte> _calibBytes)
        {
            if (_calibBytes.Count < 42)
            {
                throw new Exception("Not enough calibration bytes");
            }

            // Little-endian pair: bytes 0x34, 0x12 give 0x12 * 256 + 0x34 = 0x1234 = 4660.
            dig_T1 = (UInt16)(_calibBytes[1] * 256 + (_calibBytes[0]));
            // The Int16 cast wraps in the default unchecked context, so bytes 0xFE, 0xFF give
            // 65534, which is stored as -2.
            dig_T2 = (Int16)(_calibBytes[3] * 256 + (_calibBytes[2]));
            dig_T3 = (Int16)(_calibBytes[5] * 256 + (_calibBytes[4]));

            dig_P1 = (UInt16)(_calibBytes[7] * 256 + (_calibBytes[6]));
            dig_P2 = (Int16)(_calibBytes[9] * 256 + (_calibBytes[8]));
            dig_P3 = (Int16)(_calibBytes[11] * 256 + (_calibBytes[10]));
            dig_P4 = (Int16)(_calibBytes[13] * 256 + (_calibBytes[12]));
            dig_P5 = (Int16)(_calibBytes[15] * 256 + (_calibBytes[14]));
            dig_P6 = (Int16)(_calibBytes[17] * 256 + (_calibBytes[16]));
            dig_P7 = (Int16)(_calibBytes[19] * 256 + (_calibBytes[18]));
            dig_P8 = (Int16)(_calibBytes[21] * 256 + (_calibBytes[20]));
            dig_P9 = (Int16)(_calibBytes[23] * 256 + (_calibBytes[22]));

            dig_H1 = _calibBytes[25];
            dig_H2 = (Int16)(_calibBytes[27] * 256 + (_calibBytes[26]));
            dig_H3 = _calibBytes[28];
            // dig_H4 takes byte 29 as its upper eight bits (times 256, then shifted right by 4, is
            // times 16) and the low nibble of byte 30 as its lowest four bits: bytes 0x12 and 0x34
            // give 0x120 + 0x4 = 0x124 = 292.
            dig_H4 = (Int16)(((_calibBytes[29] * 256) >> 4) + (_calibBytes[30] & 0x0F));
            // dig_H5 shares byte 30 with dig_H4 but takes its high nibble, under byte 31 shifted
            // the same way: byte 31 = 0x56 with byte 30 = 0x34 gives 0x560 + 0x3 = 0x563 = 1379.
            dig_H5 = (Int16)(((_calibBytes[31] * 256) >> 4) + ((_calibBytes[30] & 0xF0) >> 4));
            dig_H6 = _calibBytes[32];

            IsValid = true;
        }

        /// <summary>
        /// Builds a partly filled set from the first block of a two-read sequence. The T and P
        /// coefficients and dig_H1 use the same offsets as the full-array constructor. IsValid
        /// stays false until InitUhf_SecondPart is called on the returned object, and fewer than 26
        /// bytes throw.
        /// </summary>
        public static BME280CalibrationValues InitUhf_FirstPart(Byte[] _calibBytes1)
        {
            BME280CalibrationValues calibValues = new BME280CalibrationValues();
            if (_calibBytes1.Length < 26)
            {
                throw new Exception("Not enough calibration bytes");
            }

            calibValues.dig_T1 = (UInt16)(_calibBytes1[1] * 256 + (_calibBytes1[0]));
            calibValues.dig_T2 = (Int16)(_calibBytes1[3] * 256 + (_calibBytes1[2]));
            calibValues.dig_T3 = (Int16)(_calibBytes1[5] * 256 + (_calibBytes1[4]));

            calibValues.dig_P1 = (UInt16)(_calibBytes1[7] * 256 + (_calibBytes1[6]));
            calibValues.dig_P2 = (Int16)(_calibBytes1[9] * 256 + (_calibBytes1[8]));
            calibValues.dig_P3 = (Int16)(_calibBytes1[11] * 256 + (_calibBytes1[10]));
            calibValues.dig_P4 = (Int16)(_calibBytes1[13] * 256 + (_calibBytes1[12]));
            calibValues.dig_P5 = (Int16)(_calibBytes1[15] * 256 + (_calibBytes1[14]));
            calibValues.dig_P6 = (Int16)(_calibBytes1[17] * 256 + (_calibBytes1[16]));
            calibValues.dig_P7 = (Int16)(_calibBytes1[19] * 256 + (_calibBytes1[18]));
            calibValues.dig_P8 = (Int16)(_calibBytes1[21] * 256 + (_calibBytes1[20]));
            calibValues.dig_P9 = (Int16)(_calibBytes1[23] * 256 + (_calibBytes1[22]));

            calibValues.dig_H1 = _calibBytes1[25];

            return calibValues;
        }

        /// <summary>
        /// Completes a set started by InitUhf_FirstPart, using the full array's offsets minus 26
        /// (byte 26 becomes 0, byte 32 becomes 6), then marks the set valid. It overwrites only
        /// dig_H2 to dig_H6, so calling it on a default instance also sets IsValid while the other
        /// coefficients stay zero.
        /// </summary>
        public void InitUhf_SecondPart(Byte[] _calibBytes2)
        {
            if (_calibBytes2.Length < 7)
            {
                throw new Exception("Not enough calibration bytes");
            }
            
            dig_H2 = (Int16)(_calibBytes2[1] * 256 + (_calibBytes2[0]));
            dig_H3 = _calibBytes2[2];
            // Same nibble packing as in the full-array constructor, with byte 4 shared between
            // dig_H4 (low nibble) and dig_H5 (high nibble).
            dig_H4 = (Int16)(((_calibBytes2[3] * 256) >> 4) + (_calibBytes2[4] & 0x0F));
            dig_H5 = (Int16)(((_calibBytes2[5] * 256) >> 4) + ((_calibBytes2[4] & 0xF0) >> 4));
            dig_H6 = _calibBytes2[6];

            IsValid = true;
        }
        /// <summary>
        /// Produces newline-separated text that starts with a header and the validity line; the
        /// coefficient lines follow only for a valid set.
        /// </summary>
        public override string ToString()
        {            
            string s = "BME280 Calib\n";
            s += String.Format("Valid: {0}\n", IsValid);

            if (IsValid)
            {
                s += String.Format("dig_T1: {0}\n", dig_T1);
                s += String.Format("dig_T2: {0}\n", dig_T2);
                s += String.Format("dig_T3: {0}\n", dig_T3);

                s += String.Format("dig_P1: {0}\n", dig_P1);
                s += String.Format("dig_P2: {0}\n", dig_P2);
                s += String.Format("dig_P3: {0}\n", dig_P3);
                s += String.Format("dig_P4: {0}\n", dig_P4);
                s += String.Format("dig_P5: {0}\n", dig_P5);
                s += String.Format("dig_P6: {0}\n", dig_P6);
                s += String.Format("dig_P7: {0}\n", dig_P7);
                s += String.Format("dig_P8: {0}\n", dig_P8);
                s += String.Format("dig_P9: {0}\n", dig_P9);

                s += String.Format("dig_H1: {0}\n", dig_H1);
                s += String.Format("dig_H2: {0}\n", dig_H2);
                s += String.Format("dig_H3: {0}\n", dig_H3);
                s += String.Format("dig_H4: {0}\n", dig_H4);
                s += String.Format("dig_H5: {0}\n", dig_H5);
                s += String.Format("dig_H6: {0}\n", dig_H6);
            }            

            return s;
        }
    };
    #endregion
    
    #region Physical Sizes, units
    /// <summary>
    /// Function to parse PhysicalSize from a given type identifier string.
    /// </summary>
    public class PhysicalSizesFunctions
    {
        /// <summary>
        /// Maps a type identifier such as "24Y" to a PhysicalSizes value by the number before the
        /// 'Y'. Each block of ten numbers is one size, so 24 falls in 20 to 29 and gives
        /// AirPressure. Identifiers not ending in an uppercase 'Y', numbers 12 to 19 and numbers
        /// from 130 up give UNKNOWN.
        /// </summary>
        internal static PhysicalSizes ParseFromTypeIdentifier(string _typeIdent)
        {
            if (_typeIdent.EndsWith("Y"))//type found!
            {
                // The text up to the first 'Y' must be an integer, or Int32.Parse throws
                // FormatException; a bare "Y" throws as well. Negative numbers land in the first
                // branch and give Temperature.
                int p = Int32.Parse(_typeIdent.Substring(0, _typeIdent.IndexOf('Y')));
                if (p < 10)
                    return PhysicalSizes.Temperature;
                else if (p < 20)
                {
                    // Only 10 and 11 are mapped in this block; 12 to 19 drop out of the chain to
                    // the UNKNOWN return below.
                    if (p == 10)
                        return PhysicalSizes.RelativeHumidity;
                    else if(p == 11)
                        return PhysicalSizes.WaterContent;
                }
                else if (p < 30)
                {
                    return PhysicalSizes.AirPressure;
                }
                else if (p < 40)
                {
                    return PhysicalSizes.ElecVoltage;                    
                }
                else if (p < 50)
                {
                    return PhysicalSizes.ElecCurrent;
                }
                else if (p < 60)
                {
                    return PhysicalSizes.ElecCharge;
                }
                else if (p < 70)
                {
                    return PhysicalSizes.ElecResistance;
                }
                else if (p < 80)
                {
                    return PhysicalSizes.Acceleration;
                }
                else if (p < 90)
                {
                    return PhysicalSizes.Inclination;
                }
                else if (p < 100)
                {
                    return PhysicalSizes.LightIntensity;
                }
                else if (p < 110)
                {
                    return PhysicalSizes.UVindex;
                }
                else if (p < 120)
                {
                    return PhysicalSizes.Force;
                }
                else if (p < 130)
                {
                    return PhysicalSizes.Torque;
                }
            }
            return PhysicalSizes.UNKNOWN;
        }
    }
    /// <summary>    
    /// Class to represent the values for different phy groesse within one protocol Telid200/2xx
    /// </summary>   
    internal class SensorMeasurement
    {
        /// <summary>
        /// Set to DateTime.Now at construction. The private setter keeps outside code from changing
        /// it, and within this class only ParseFromTelid200Raw moves it afterwards.
        /// </summary>
        public DateTime Timestamp { get; private set; }        
        /// <summary>
        /// Order matters: RoundSensorValues pairs the i-th value with the i-th entry of
        /// NumDecDigits.
        /// </summary>
        public List<SensorValue> Values { get; private set; } //measurement at timestamp Timestamp
        /// <summary>
        /// Left null by every constructor; it only has a value once a caller assigns one.
        /// </summary>
        public RssiValueInfo RssiValue { get; set; }

        /// <summary>
        /// Shared initialiser for the public constructors and for the parser, which creates an
        /// empty measurement and fills Values itself.
        /// </summary>
        private SensorMeasurement()
        {
            Timestamp = DateTime.Now;
            Values = new List<SensorValue>();
            RssiValue = null;
        }

        public SensorMeasurement(SensorValue _value)
            :this()
        {            
            this.Values.Add(_value);
        }

        /// <summary>
        /// Outside this class, a call with no arguments binds here because the parameterless
        /// constructor is private, and it gives an empty measurement.
        /// </summary>
        public SensorMeasurement(params SensorValue[] _values)
            : this()
        {            
            this.Values.AddRange(_values);
        }
        /// <summary>
        /// applies rounding on local values of the sensor measurement 
        /// should be called before displaying SensorValue
        /// </summary>

        public void RoundSensorValues(DecimalDigits _decDigits, int _defaultRound)
        {
            // Rounds in place and permanently: Magnitude is overwritten, so a later call with more
            // digits cannot bring precision back. With no DecimalDigits every value uses
            // _defaultRound. Otherwise the i-th value uses NumDecDigits[i], and values past the
            // end of that list fall back to the default; for example, digits [2] with default 1
            // turn 3.14159 and 2.71828 into 3.14 and 2.7.
            if (_decDigits == null)
            {
                for (int i = 0; i < Values.Count; i++)
                    Values[i].RoundMagnitude(_defaultRound);
            }
            else
            {
                for (int i = 0; i < Values.Count; i++)
                {
                    if (i < _decDigits.NumDecDigits.Count)
                        Values[i].RoundMagnitude(_decDigits.NumDecDigits[i]);
                    else
                        Values[i].RoundMagnitude(_defaultRound);
                }
            }
        }

        public override string ToString()
        {
            // Output is the timestamp, an underscore, then each value's text separated by '|',
            // e.g. a time followed by "_21.5°C(Temperature)|45%(RelativeHumidity)"; with no values
            // only the time and the underscore remain.
            string ret = Timestamp.ToString() + "_";
            foreach (SensorValue value in Values)
                ret += value.ToString() + "|";
            //trim last comma
            if (ret.EndsWith("|"))
                ret = ret.Substring(0, ret.Length - 1);
            return ret;                        
        }
        
        /// <summary>
        /// Splits one raw response into measurements. Byte 0 is 0x51, byte 1 the number of
        /// measurements, byte 2 'Y' or 'y', byte 3 the number of values per measurement, followed
        /// by one 8-byte record per value, read in order. For example, a header of 0x51, 2, 'Y', 3
        /// needs at least 48 more bytes and yields two measurements of three values; any bytes
        /// beyond that are ignored.
        /// </summary>
        public static SensorMeasurement[] ParseFromTelid200Raw(Byte[] _t200rawBytes)//for the new changed protocol specification
        {
            if(_t200rawBytes.Length<4)
                throw new ArgumentOutOfRangeException("Not enough bytes!");
            if (_t200rawBytes[0] != 0x51)//'Q'
                throw new ArgumentException("Q not found");
                        
            // 'Y' and 'y' differ only in whether the timestamps are respread below; any other byte
            // rejects the frame.
            Boolean faceI = false;
            if ((Char)_t200rawBytes[2] == 'Y')
                faceI = false;
            else if ((Char)_t200rawBytes[2] == 'y')
                faceI = true;
            else
                throw new ArgumentException("Y/y not found");
            
            // Both counts are single bytes, so at most 255 measurements of 255 values each; zero
            // measurements gives an empty array.
            int numMess = _t200rawBytes[1];
            int numVal = _t200rawBytes[3];

            // Works on a copy so the caller's array stays untouched; dropping the header makes
            // each record start at index 0 of the working list.
            List<Byte> workingList = new List<byte>();
            workingList.AddRange(_t200rawBytes);
            workingList.RemoveRange(0, 4);

            // Checking the full size up front guarantees that every GetRange(0, 8) in the loop has
            // eight bytes to take.
            if(workingList.Count < numMess * numVal * 8)
                throw new ArgumentOutOfRangeException("Not enough bytes!");

            List<SensorMeasurement> m =  new List<SensorMeasurement>();
            
            // With zero values per measurement nothing is consumed, so the result is that many
            // empty measurements when extra bytes follow the header, and none when no bytes
            // follow.
            while (workingList.Count > 0 && m.Count < numMess)
            {
                // Created inside the loop, so each measurement gets its own DateTime.Now stamp,
                // taken in quick succession.
                SensorMeasurement n = new SensorMeasurement();
                for (int j = 0; j < numVal; j++)
                { 
                    n.Values.Add(SensorValue.ParseFromT200Raw(workingList.GetRange(0,8)));
                    workingList.RemoveRange(0, 8);
                }
                m.Add(n);
            }
            // For an uppercase 'Y' frame with several measurements, the stamps are spread
            // backwards in 10 ms steps from the newest. With three measurements, m[2] moves back
            // 10 ms, m[1] 20 ms and m[0] 30 ms, which keeps them in order and 10 ms apart. A
            // single measurement, or a 'y' frame, keeps its creation stamps.
            if (!faceI && m.Count > 1)
            { 
                //the timestamp of the first measurements are probably off, we have to assign them new timestamps
                int timestampOffset = 10;
                for (int i = m.Count - 1; i >= 0; i--)
                {
                    m[i].Timestamp = m[i].Timestamp.AddMilliseconds(-timestampOffset);
                    timestampOffset += 10;
                }
            }
            return m.ToArray();
        }
    }

    /// <summary>
    /// Class to encapsulate a sensor value with type (of phys size), mag. and unit.
    /// </summary>            
    internal class SensorValue
    {        
        /// <summary>
        /// type of phys. size (Temp, Acc, Pressure, etc..)
        /// </summary>        
        public double Magnitude { get; private set; }
        /// <summary>
        /// Unit text from UnitStrings.GetUnitString, chosen separately from ValueType: "2Y" gives
        /// Temperature with "°F".
        /// </summary>
        public string Unit { get; private set; }
        public PhysicalSizes ValueType { get; private set; }
        public override string ToString()
        {
            // Magnitude is formatted with the current culture, directly followed by the unit and
            // then the size in parentheses, e.g. 21.5°C(Temperature).
            return String.Format("{0}{1}({2})", this.Magnitude, this.Unit, this.ValueType);
        }

        public SensorValue(PhysicalSizes _type, double _magnitude, string _unit)
        {
            this.Magnitude = _magnitude;
            this.Unit = _unit;            
            this.ValueType = _type;
        }

        /// <summary>
        /// Reads one 8-byte record. Bytes 0 to 3 are the type identifier, turned to text by
        /// ASCII.FromByteArray and trimmed; bytes 4 to 7 are a single-precision float in the
        /// machine's byte order, widened to double. Size and unit both come from the same
        /// identifier, and because GetUnitString throws for an identifier it does not list, an
        /// unknown identifier aborts the parse instead of producing an UNKNOWN value.
        /// </summary>
        internal static SensorValue ParseFromT200Raw(List<Byte> _t200rawBytes)
        {
            string type = ASCII.FromByteArray(_t200rawBytes.GetRange(0, 4).ToArray()).Trim();
            return new SensorValue(PhysicalSizesFunctions.ParseFromTypeIdentifier(type),
                                    BitConverter.ToSingle(_t200rawBytes.GetRange(4, 4).ToArray(), 0),
                                    UnitStrings.GetUnitString(type));
        }

        /// <summary>
        /// Math.Round with a digit count rounds halves to even by default, so 2.5 at 0 digits
        /// becomes 2; a count below 0 or above 15 makes it throw ArgumentOutOfRangeException.
        /// </summary>
        internal void RoundMagnitude(int _numDecDigits)
        {
            this.Magnitude = Math.Round(this.Magnitude, _numDecDigits);
        }
    }

    /// <summary>
    /// All symbols are defined here and a function to return the symbol associated with a certain phy.Groesse
    /// </summary>
    public struct Symbols
    {
        /// <summary>
        /// These are static fields rather than constants, so assigning one changes the prefix
        /// returned by every later SymbolsFunctions lookup.
        /// </summary>
        public static string Temperature = "T = ";
        public static string Resistance = "R = ";
        public static string Voltage = "V = ";
        public static string Current = "I = ";
        public static string Pressure = "p = ";
        public static string Humidity = "RH = ";
        public static string IO = "I/O: ";
        public static string HumidityIndex = "RH Index = ";
        public static string xAxis = "x = ";
        public static string yAxis = "y = ";
        public static string zAxis = "z = ";
        public static string AverageValue = "rms = ";
        public static string Weight = "m = ";
        public static string Illuminance = "Ev = ";
        public static string UVindex = "UVI = ";
        public static string Force = "F = ";
    }
    /// <summary>
    /// all symbols are defined here and a function to return the symbol associated with a certain phy.Groesse
    /// </summary>
    internal class SymbolsFunctions
    { 
        /// <summary>
        /// The index is important for phy. values that have more than one symbol...
        /// </summary>
        /// <param name="_size"></param>
        /// <param name="_index"></param>
        /// <returns></returns>
        internal static string GetSymbolFromPhysicalSize(PhysicalSizes _size, int _index = 0)
        {
            // Returns the display prefix for a size. WaterContent, ElecCharge and Torque throw
            // ArgumentException. Inclination, sizes without a case, and an Acceleration index
            // other than 0, 1 or 2 all return an empty string.
            switch (_size)
            {
                case PhysicalSizes.IO: return Symbols.IO;
                case PhysicalSizes.Temperature: return Symbols.Temperature;
                case PhysicalSizes.RelativeHumidity: return Symbols.Humidity;
                case PhysicalSizes.WaterContent: throw new ArgumentException("Not implemented!");
                case PhysicalSizes.HumidityIndex: return Symbols.HumidityIndex;
                case PhysicalSizes.AirPressure: return Symbols.Pressure;
                case PhysicalSizes.ElecVoltage: return Symbols.Voltage;
                case PhysicalSizes.ElecCurrent: return Symbols.Current;
                case PhysicalSizes.ElecCharge: throw new ArgumentException("Not implemented!");
                case PhysicalSizes.ElecResistance: return Symbols.Resistance;
                case PhysicalSizes.Acceleration:
                    // _index picks the axis for the three acceleration components (0 x, 1 y, 2 z);
                    // any other index breaks out of the switch.
                    switch (_index)
                    {
                        case 0: return Symbols.xAxis;
                        case 1: return Symbols.yAxis;
                        case 2: return Symbols.zAxis;
                    }
                    break;
                case PhysicalSizes.Inclination: return "";
                case PhysicalSizes.LightIntensity: return Symbols.Illuminance;
                case PhysicalSizes.UVindex: return Symbols.UVindex;
                case PhysicalSizes.Force: return Symbols.Force;
                case PhysicalSizes.Torque: throw new ArgumentException("Not implemented!");
                case PhysicalSizes.Weight: return Symbols.Weight;
                case PhysicalSizes.RMS: return Symbols.AverageValue;
            }
            return "";
        }
        
    }
   

    /// <summary>
    /// RingArray-backed store of plot points; the parameterless constructor sizes it for 20 points,
    /// and the other takes the capacity from the caller.
    /// </summary>
    public class ValuePointCollection : RingArray<ValuePoint>
    {
        const int TOTAL_POINTS = 20;
        public ValuePointCollection() : base(TOTAL_POINTS)
        { 
        }
        public ValuePointCollection(int _totalPoints) : base(_totalPoints)
        {
        }
    }
    /// <summary>
    /// The two constructors differ only in argument order and set the same fields, so call sites
    /// may use either order.
    /// </summary>
    public class ValuePoint
    {
        public DateTime Timestamp { get; set; }
        public double Value { get; set; }        
        
        public ValuePoint(double _value, DateTime _timestamp)
        {
            Timestamp = _timestamp;
            Value = _value;            
        }      
        public ValuePoint(DateTime _timestamp, double _value)
        {
            Timestamp = _timestamp;
            Value = _value;            
        }        
    }
    #endregion

    #region Calibration
    /// <summary>
    /// Holds six 16-bit coefficients that arrive big-endian (high byte first), unlike the
    /// little-endian BME280 pairs.
    /// </summary>
    public class MSxxxx_CalibrationValues
    {
        public UInt16 C1, C2, C3, C4, C5, C6;        
        public Boolean IsValid;

        public MSxxxx_CalibrationValues()
        {
            C1 = 0;
            C2 = 0; 
            C3 = 0;
            C4 = 0;
            C5 = 0;
            C6 = 0;
            IsValid = false;
        }

        /// <summary>
        /// Full-block form: it needs at least 14 bytes, byte 0 must be 0x04 and byte 1 either 0x00
        /// or 0x80, and any other byte 1 throws. The coefficients follow at bytes 2 to 13; for
        /// example, 0x9C, 0x40 gives 0x9C * 256 + 0x40 = 40000. IsValid is set here from the header
        /// checks alone, not from the coefficient values.
        /// </summary>
        public MSxxxx_CalibrationValues(byte[] _calibBytes)
        {            
            if (_calibBytes.Length < 14)
            {
                throw new Exception("Not enough calibration bytes");
            }
            if(_calibBytes[0] != 0x04)
            {
                throw new Exception("Error in calibration bytes");
            }
            switch(_calibBytes[1])
            {
                case 0x80:                    
                case 0x00:                                        
                    C1 = (UInt16)(_calibBytes[2] * 256 + (_calibBytes[3]));
                    C2 = (UInt16)(_calibBytes[4] * 256 + (_calibBytes[5]));
                    C3 = (UInt16)(_calibBytes[6] * 256 + (_calibBytes[7]));
                    C4 = (UInt16)(_calibBytes[8] * 256 + (_calibBytes[9]));
                    C5 = (UInt16)(_calibBytes[10] * 256 + (_calibBytes[11]));
                    C6 = (UInt16)(_calibBytes[12] * 256 + (_calibBytes[13]));
                    IsValid = true;
                break;
                default:
                    throw new Exception("Error in calibration bytes (Phy-Size");
            }
        }

        /// <summary>
        /// Word-at-a-time form: each call stores one big-endian word in the coefficient chosen by
        /// its address, from 0xA2 for C1 up to 0xAC for C6 in steps of two; other addresses store
        /// nothing. IsValid is recomputed on every call and turns true only once all six
        /// coefficients are non-zero, so the words can arrive in any order, but a coefficient whose
        /// value is zero keeps the set invalid.
        /// </summary>
        public void InitUhf_Wordx(Byte _wordAddr, Byte[] _calibWordX)
        {
            if (_calibWordX.Length < 2)
            {
                throw new Exception("Not enough calibration bytes");
            }            
            switch (_wordAddr)
            {
                case 0xA2:
                    C1 = (UInt16)(_calibWordX[0] * 256 + (_calibWordX[1]));
                    break;
                case 0xA4:
                    C2 = (UInt16)(_calibWordX[0] * 256 + (_calibWordX[1]));
                    break;
                case 0xA6:
                    C3 = (UInt16)(_calibWordX[0] * 256 + (_calibWordX[1]));
                    break;
                case 0xA8:
                    C4 = (UInt16)(_calibWordX[0] * 256 + (_calibWordX[1]));
                    break;
                case 0xAA:
                    C5 = (UInt16)(_calibWordX[0] * 256 + (_calibWordX[1]));
                    break;
                case 0xAC:
                    C6 = (UInt16)(_calibWordX[0] * 256 + (_calibWordX[1]));
                    break;
            }
            IsValid = (C1 != 0 && C2 != 0 && C3 != 0 && C4 != 0 && C5 != 0 && C6 != 0);
        }
    };

    /// <summary>
    /// Holds two CODE/TEMP pairs and a 2-bit Version unpacked from an 8-byte block whose first two
    /// bytes are kept in CRC.
    /// </summary>
    public class T412RfMicronCalibrationValues
    {
        public Int32 CODE1;
        public Int32 TEMP1;
        public Int32 CODE2;
        public Int32 TEMP2;
        Byte[] CRC;
        public Byte Version;

        public T412RfMicronCalibrationValues()
        {
            CODE1 = 0;
            TEMP1 = 0;
            CODE2 = 0;
            TEMP2 = 0;
            CRC = new byte[2];
            Version = 0;
        }

        public T412RfMicronCalibrationValues(List<Byte> _calibBytes)
            : this(_calibBytes.ToArray())
        {
            
        }

        /// <summary>
        /// Bytes 2 to 7 form one 48-bit big-endian bit string laid out as CODE1 (12 bits), TEMP1
        /// (11), CODE2 (12), TEMP2 (11) and Version (2). Fields that cross a word boundary are
        /// stitched from the tail of one 16-bit word and the head of the next, and bytes after
        /// index 7 are ignored.
        /// </summary>
        public T412RfMicronCalibrationValues(Byte[] _calibBytes)
            : this()
        {
            if (_calibBytes == null)
            {
                throw new ArgumentNullException();
            }

            if (_calibBytes.Length < 8)
                throw new ArgumentException(String.Format("Not enough bytes! Expected: 8, received: {0}",_calibBytes.Length));
         
            // The first two bytes are stored as they are and play no part in the decoded fields.
            CRC = new Byte[] { _calibBytes[0], _calibBytes[1] };
            
            Int32 byteString = _calibBytes[2] * 256 + _calibBytes[3];
            // Example: a first word of 0x1234 gives CODE1 = 0x123 = 291 and puts 0x4 << 7 = 512 in
            // the top four bits of TEMP1.
            CODE1 = (byteString & 0xFFF0) >> 4;
            TEMP1 = (byteString & 0x000F) << 7;
            byteString = _calibBytes[4] * 256 + _calibBytes[5];
            // The top seven bits of the second word complete TEMP1, so TEMP1 always lies in 0 to
            // 2047.
            TEMP1 += (byteString & 0xFE00) >> 9;
            CODE2 = (byteString & 0x01FF) << 3;
            byteString = _calibBytes[6] * 256 + _calibBytes[7];
            // CODE2 takes nine bits from the second word and three from the third, so it ranges
            // over 0 to 4095.
            CODE2 += (byteString & 0xE000) >> 13;
            TEMP2 = (byteString & 0x1FFC) >> 2;
            Version = (Byte)(byteString & 0x0003);
        }
    }
    /// <summary>
    /// Class representing a weight and a pressure calibration - used in the weight sensor proxy.
    /// </summary>
    public class WeightCalibrationValues
    {
        public Double Weight_Gain;
        public Double Weight_Offset;
        public UInt16 Press_C1, Press_C2, Press_C3, Press_C4, Press_C5, Press_C6;
        
        /// <summary>
        /// Accepts exactly 10 bytes (weight only) or 22 or more (weight plus pressure); 11 to 21
        /// bytes throw. Byte 0 must be 0x09 and byte 1 must be 0x01. Without the pressure part, the
        /// Press_ fields keep their default of 0.
        /// </summary>
        public WeightCalibrationValues(List<Byte> _calibBytes)
        {
            if (_calibBytes.Count < 10)
            {
                throw new Exception("Not enough calibration bytes");
            }
            if (_calibBytes.Count > 10 && _calibBytes.Count < 22)
            {
                throw new Exception("Not enough calibration bytes");
            }
            if (_calibBytes[0] != 0x09)
            {
                throw new Exception("Error Phy.Groß calib");
            }
            if (_calibBytes[1] != 0x01)
            {
                throw new Exception(" Error Sensor Typ Calib");                
            }
            List<byte> tempList = new List<byte>();
            // The gain is a big-endian float in bytes 2 to 5. Reversing a copy puts it in the
            // order BitConverter reads on a little-endian machine, and the caller's list is not
            // changed.
            tempList.AddRange(_calibBytes.GetRange(2, 4).ToArray());
            tempList.Reverse();
            Weight_Gain = BitConverter.ToSingle(tempList.ToArray(), 0);
            // Builds bytes 6 to 9 into a big-endian 32-bit value. Any overflow wraps in the
            // default unchecked context, and because addition binds tighter than &, the whole sum
            // is masked to its low 31 bits; the sign bit is handled next.
            Weight_Offset = _calibBytes[6] * 256 * 256 * 256 + _calibBytes[7] * 256 * 256 + _calibBytes[8] * 256 + _calibBytes[9] & Int32.MaxValue;
            // Subtracting 2^31 when the top bit was set yields the two's-complement value: FF FF
            // FF FF masks to 2147483647 and becomes -1, while 00 00 01 00 stays 256.
            if ((_calibBytes[6] & 0x80) != 0)
            {
                Weight_Offset = Weight_Offset - 2147483648.0;
            }

            if (_calibBytes.Count > 10)
            {
                Press_C1 = (UInt16)(_calibBytes[10] * 256 + (_calibBytes[11]));
                Press_C2 = (UInt16)(_calibBytes[12] * 256 + (_calibBytes[13]));
                Press_C3 = (UInt16)(_calibBytes[14] * 256 + (_calibBytes[15]));
                Press_C4 = (UInt16)(_calibBytes[16] * 256 + (_calibBytes[17]));
                Press_C5 = (UInt16)(_calibBytes[18] * 256 + (_calibBytes[19]));
                Press_C6 = (UInt16)(_calibBytes[20] * 256 + (_calibBytes[21]));
            }            
        }
    }

    /// <summary>
    /// Four code bytes in named fields, all zeroed by the only constructor.
    /// </summary>
    public class Codebytes
    {
        public byte ProductCode, VersionCode, SubVerCode, AppCode;
        /// <summary>
        /// for testing purposes!! 
        /// </summary>
        public Codebytes()
        {
            ProductCode = 0;
            VersionCode = 0;
            SubVerCode = 0;
            AppCode = 0;
        }

    }

    /// <summary>
    /// Three characters in named fields; the parameterless constructor fills them with spaces.
    /// </summary>
    public class DIN_ProductChars
    {
        public Char ProductGroup, ProductCode, ProductVersion;
        /// <summary>
        /// for testing purposes!!
        /// </summary>
        public DIN_ProductChars()
        {
            ProductGroup = ' ';
            ProductCode = ' ';
            ProductVersion = ' ';
        }

        public DIN_ProductChars(Char _pgroup, Char _pcode, Char _pver)
        {
            ProductGroup = _pgroup;
            ProductCode = _pcode;
            ProductVersion = _pver;
        }
    }

    /// <summary>
    /// Decodes a pressure range, a temperature range, an optional Amp/Offset pair, a calibration
    /// date and a mode string from one block. Amp defaults to 1 and Offset to 0, and these are the
    /// values kept when a 20-byte block carries no Amp or Offset.
    /// </summary>
    public class T243CalibrationValues
    {
        /// <summary>
        /// Date of sensor calibration
        /// </summary>
        public DateTime CalibrationTime;
        /// <summary>
        /// Sensormode, example PR
        /// </summary>
        public String CalibrationMode;
        /// <summary>
        /// minimum pressure in Pascal
        /// </summary>
        public Single Pmin;
        /// <summary>
        /// maximum pressure in Pascal
        /// </summary>
        public Single Pmax;
        /// <summary>
        /// minimum temperature in °C
        /// </summary>
        public Single Tmin;
        /// <summary>
        /// maximum temperature in °C
        /// </summary>
        public Single Tmax;
        /// <summary>
        /// Calibration paramter amplifier
        /// </summary>
        public Single Amp;
        /// <summary>
        /// Calibration paramter offset
        /// </summary>
        public Single Offset;
        /// <summary>
        /// Not filled by the byte-list constructor, so it stays 0 there.
        /// </summary>
        public int KellerID;       

        public T243CalibrationValues()
        {
            CalibrationTime = new DateTime();
            CalibrationMode = "";
            Pmin = 0;
            Pmax = 0;
            Pmin = 0;
            Tmin = 0;
            Tmax = 0;
            Amp = 1;
            Offset = 0;
            KellerID = 0;
        }

        /// <summary>
        /// Accepts exactly 20 bytes, or 32 and more; 21 to 31 bytes throw. Byte 0 must be 0x04, and
        /// byte 1 must be 0x01 or 0x02.
        /// </summary>
        public T243CalibrationValues(List<Byte> _calibBytes)
            : this()
        {
            //Pressure
            if (_calibBytes.Count < 20)
            {
                throw new Exception("Not enough calibration bytes");
            }
            if (_calibBytes.Count > 20 && _calibBytes.Count < 32)//pressure and weight
            {
                throw new Exception("Not enough calibration bytes");
            }
            if (_calibBytes[0] != 0x04)
            {
                throw new Exception("Error Phy.Groß calib");
            }
            if (_calibBytes[1] != 0x01 && _calibBytes[1] != 0x02)
            {
                throw new Exception(" Error Sensor Typ Calib");
            }
            Byte myByte;
            // Bytes 2 and 3 form a big-endian word packing the year minus 2010 in bits 15 to 11,
            // the month in bits 10 to 7, the day in bits 6 to 2 and the mode in bits 1 to 0. A
            // month or day of zero, a month above 12, or a day past the month's end makes the
            // DateTime constructor throw ArgumentOutOfRangeException.
            UInt16 temp = (UInt16)(_calibBytes[2] * 256 + _calibBytes[3]);
            this.CalibrationTime = new DateTime(((temp & 0xF800)>>11) + 2010, (temp & 0x0780)>>7, (temp & 0x007C) >>2);

            myByte = (Byte)(temp & 0x0003);
            // The mode occupies two bits, so one of the four named modes is always chosen.
            switch (myByte)
            {
                case 0x00:
                    this.CalibrationMode = "PR";
                    break;
                case 0x01:
                    this.CalibrationMode = "PA";
                    break;
                case 0x02:
                    this.CalibrationMode = "PAA";
                    break;
                case 0x03: 
                    this.CalibrationMode = "AUX"; 
                    break;
                default: 
                    this.CalibrationMode = "X"; 
                    break;
            }
            
            // List<T>.Reverse works in place, so the caller's list is left reversed after
            // construction. Reversing turns the big-endian floats at the end of the block into
            // little-endian groups counted from the front, the order BitConverter reads on a
            // little-endian machine.
            _calibBytes.Reverse();
            //Weight
            if (_calibBytes.Count < 32)
            {
                // For a 20-byte block, reversed groups 0, 4, 8 and 12 are original bytes 16 to 19,
                // 12 to 15, 8 to 11 and 4 to 7, giving Tmax, Tmin, Pmax and Pmin in that backward
                // order.
                Tmax = BitConverter.ToSingle(_calibBytes.GetRange(0, 4).ToArray(), 0);
                Tmin = BitConverter.ToSingle(_calibBytes.GetRange(4, 4).ToArray(), 0);
                Pmax = BitConverter.ToSingle(_calibBytes.GetRange(8, 4).ToArray(), 0);
                Pmin = BitConverter.ToSingle(_calibBytes.GetRange(12, 4).ToArray(), 0);
            }
            else
            {
                // For exactly 32 bytes, reversed group 4 is original bytes 24 to 27, so the last
                // four bytes (28 to 31) are skipped, Offset and Amp come from 24 and 20, and the
                // limits keep the same original offsets 4 to 19 as the 20-byte layout. In a longer
                // block the groups are counted from its end, so these offsets shift.
                Offset = BitConverter.ToSingle(_calibBytes.GetRange(4, 4).ToArray(), 0);
                Amp = BitConverter.ToSingle(_calibBytes.GetRange(8, 4).ToArray(), 0);
                Tmax = BitConverter.ToSingle(_calibBytes.GetRange(12, 4).ToArray(), 0);
                Tmin = BitConverter.ToSingle(_calibBytes.GetRange(16, 4).ToArray(), 0);
                Pmax = BitConverter.ToSingle(_calibBytes.GetRange(20, 4).ToArray(), 0);
                Pmin = BitConverter.ToSingle(_calibBytes.GetRange(24, 4).ToArray(), 0);
            }
        }
    };
    #endregion

    /// <summary>
    /// Central table of unit text, looked up either by the Units enumeration or by a sensor type
    /// identifier.
    /// </summary>
    public class UnitStrings
    {
        #region Temperature
        /// <summary>
        /// Grad Celsius °C
        /// </summary>
        private const String Temp_GradCelsius = "°C";
        /// <summary>
        /// Grad Fahrenheit °F
        /// </summary>
        private const String Temp_GradFahrenheit = "°F";
        /// <summary>
        /// Kelvin K
        /// </summary>
        private const String Temp_Kelvin = "K";
        /// <summary>
        /// Grad Rankine °R
        /// </summary>
        private const String Temp_GradRankine = "°R";
        #endregion

        #region Relative Humidity
        /// <summary>
        /// Prozent %
        /// </summary>
        private const String RH_Percentage = "%";
        #endregion

        #region Water Content
        /// <summary>
        /// Prozent %
        /// </summary>
        private const String WC_VWC = "%";
        #endregion

        #region Air Pressure
        /// <summary>
        /// bar
        /// </summary>
        private const String AP_bar = "bar";
        /// <summary>
        /// mBar
        /// </summary>
        private const String AP_mbar = "mbar";
        /// <summary>
        /// psi
        /// </summary>
        private const String AP_psi = "psi";
        /// <summary>
        /// MPa
        /// </summary>
        private const String AP_MPa = "MPa";
        /// <summary>
        /// kPa
        /// </summary>
        private const String AP_kPa = "kPa";
        /// <summary>
        /// hPa
        /// </summary>
        private const String AP_hPa = "hPa";
        /// <summary>
        /// Pa
        /// </summary>
        private const String AP_Pa = "Pa";
        /// <summary>
        /// atm
        /// </summary>
        private const String AP_atm = "atm";
        /// <summary>
        /// mmHg
        /// </summary>
        private const String AP_mmHg = "mmHg";
        #endregion

        #region Electric Voltage
        /// <summary>
        /// Volts V
        /// </summary>
        private const String EV_Volts = "V";
        /// <summary>
        /// mVolts mV
        /// </summary>
        private const String EV_mVolts = "mV";
        /// <summary>
        /// μVolts μV
        /// </summary>
        private const String EV_microVolts = "µV";
        /// <summary>
        /// nV
        /// </summary>
        private const String EV_nV = "nV";
        #endregion

        #region Electric Current
        /// <summary>
        /// Ampere A
        /// </summary>
        private const String EC_Amp = "A";
        /// <summary>
        /// mA
        /// </summary>
        private const String EC_mA = "mA";
        /// <summary>
        /// μA
        /// </summary>
        private const String EC_microA = "µA";
        #endregion

        #region Electric Charge
        /// <summary>
        /// Coulomb Q
        /// </summary>
        private const String ECh_Q = "Q";
        #endregion

        #region Electric Resistance
        /// <summary>
        /// Ohm Ω
        /// </summary>
        private const String ER_Ohm = "Ω";
        /// <summary>
        /// kOhm kΩ
        /// </summary>
        private const String ER_kOhm = "kΩ";
        /// <summary>
        /// MOhm MΩ
        /// </summary>
        private const String ER_MOhm = "MΩ";
        #endregion

        #region Acceleration
        /// <summary>
        /// g-force
        /// </summary>
        private const String Acc_g = "g";
        /// <summary>
        /// mg-force
        /// </summary>
        private const String Acc_mg = "mg";
        /// <summary>
        /// μg-force
        /// </summary>
        private const String Acc_microg = "µg";
        #endregion

        #region Inclination
        /// <summary>
        /// Grad °
        /// </summary>
        private const String Inc_Grad = "°";
        /// <summary>
        /// [minute] ′
        /// </summary>
        private const String Inc_Min = "′";
        /// <summary>
        /// [second] ′′
        /// </summary>
        private const String Inc_Sec = "″";
        #endregion

        #region LightIntensity
        /// <summary>
        /// Lux
        /// </summary>
        private const String LI_lux = "lux";
        /// <summary>
        /// kLux
        /// </summary>
        private const String LI_klux = "klux";
        #endregion

        #region UV Index
        /// <summary>
        /// UV index UVI
        /// </summary>
        private const String UV_UVI = "";
        #endregion

        #region Force
        /// <summary>
        /// Newton N
        /// </summary>
        private const String F_Newton = "N";
        /// <summary>
        /// kNewton kN
        /// </summary>
        private const String F_kNewton = "kN";
        #endregion

        #region Torque
        /// <summary>
        /// Nm
        /// </summary>
        private const String To_Nm = "Nm";
        /// <summary>
        /// kNm
        /// </summary>
        private const String To_kNm = "kNm";
        #endregion

        #region Weight
        /// <summary>
        /// grams
        /// </summary>
        private const String We_Grams = "g";
        #endregion

        /// <summary>
        /// Each listed Units member maps to its text; any other value throws.
        /// </summary>
        public static String GetUnitString(Units _unit)
        { 
            switch(_unit)
            {
                case Units.Temp_GradCelsius: return Temp_GradCelsius;
                case Units.Temp_GradFahrenheit: return Temp_GradFahrenheit;
                case Units.Temp_GradRankine: return Temp_GradRankine;
                case Units.Temp_Kelvin: return Temp_Kelvin;

                case Units.RH_Percentage: return RH_Percentage;

                case Units.WC_VWC: return WC_VWC;

                case Units.AP_bar: return AP_bar;
                case Units.AP_mbar: return AP_mbar;
                case Units.AP_psi: return AP_psi;
                case Units.AP_MPa: return AP_MPa;
                case Units.AP_kPa: return AP_kPa;
                case Units.AP_hPa: return AP_hPa;
                case Units.AP_Pa: return AP_Pa;
                case Units.AP_atm: return AP_atm;
                case Units.AP_mmHg: return AP_mmHg;

                case Units.EV_Volts: return EV_Volts;
                case Units.EV_mVolts: return EV_mVolts;
                case Units.EV_microVolts: return EV_microVolts;
                case Units.EV_nV: return EV_nV;

                case Units.EC_Amp: return EC_Amp;
                case Units.EC_mA: return EC_mA;
                case Units.EC_microA: return EC_microA;
                case Units.ECh_Q: return ECh_Q;

                case Units.ER_Ohm: return ER_Ohm;
                case Units.ER_kOhm: return ER_kOhm;
                case Units.ER_MOhm: return ER_MOhm;

                case Units.Acc_g: return Acc_g;
                case Units.Acc_mg: return Acc_mg;
                case Units.Acc_microg: return Acc_microg;

                case Units.Inc_Grad: return Inc_Grad;
                case Units.Inc_Min: return Inc_Min;
                case Units.Inc_Sec: return Inc_Sec;

                case Units.LI_lux: return LI_lux;
                case Units.LI_klux: return LI_klux;

                case Units.UV_UVI: return UV_UVI;

                case Units.F_Newton: return F_Newton;
                case Units.F_kNewton: return F_kNewton;

                case Units.To_Nm: return To_Nm;
                case Units.To_kNm: return To_kNm;

                case Units.We_Grams: return We_Grams;

                default: throw new Exception("Unit not implemented");
            }
        }
        /// <summary>
        /// Exact, case-sensitive match that follows the same decades as ParseFromTypeIdentifier, so
        /// "24Y" gives "kPa" here and AirPressure there. Identifiers it does not list, such as
        /// "12Y" or "27Y", throw, which also aborts SensorValue.ParseFromT200Raw.
        /// </summary>
        public static String GetUnitString(string _typeIdent)
        {
            switch (_typeIdent)
            {
                case "1Y": return Temp_GradCelsius;
                case "2Y": return Temp_GradFahrenheit;

                case "10Y": return RH_Percentage;
                case "11Y": return WC_VWC;

                case "20Y": return AP_bar;
                case "21Y": return AP_mbar;
                case "22Y": return AP_psi;
                case "23Y": return AP_MPa;
                case "24Y": return AP_kPa;
                case "25Y": return AP_hPa;
                case "26Y": return AP_Pa;

                case "30Y": return EV_Volts;
                case "31Y": return EV_mVolts;
                case "32Y": return EV_microVolts;
                case "33Y": return EV_nV;

                case "40Y": return EC_Amp;
                case "41Y": return EC_mA;
                case "42Y": return EC_microA;

                case "50Y": return ECh_Q;

                case "60Y": return ER_Ohm;
                case "61Y": return ER_kOhm;
                case "62Y": return ER_MOhm;

                case "70Y": return Acc_g;
                case "71Y": return Acc_mg;
                case "72Y": return Acc_microg;

                case "80Y": return Inc_Grad;
                case "81Y": return Inc_Min;
                case "82Y": return Inc_Sec;

                case "90Y": return LI_lux;
                case "91Y": return LI_klux;

                case "100Y": return UV_UVI;

                case "110Y": return F_Newton;
                case "111Y": return F_kNewton;

                case "120Y": return To_Nm;
                case "121Y": return To_kNm;

                default: throw new Exception("Unit not implemented");
            }
        }
    };
}
