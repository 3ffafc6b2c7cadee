/*
 * Turns raw tag responses into calibration objects and decoded sensor readings, and plays LED
 * storyboards on the UI thread. FoundUhfCalib splits an operation name into a prefix and a UID,
 * finds the matching UHF control, and builds or completes that control's Calibration from the
 * response bytes, sometimes across several responses. Each GetSensor_n decoder checks byte 0 of a
 * frame against its own number and switches on byte 1 to pick an encoding. It then converts
 * big-endian raw counts into SensorMeasurement values through GetTemperatureNewUnit,
 * GetPressureNewUnit and RoundValue, and traces the result. The decoders read shared state from
 * m_temporalControl, whose loaded product codes select formula variants, and from m_Settings,
 * which supplies decimal digits and unit strings. GetSensor_4 also takes a calibration object:
 * either MSxxxx_CalibrationValues, the type the TELID44x branches build, or T243CalibrationValues.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using microsensys.DevTools.DataStructures.ISO15459;
using microsensys.DevTools.Communication;
using Control_SENSORdemo.SecondaryControls;
using System;
using Control_SENSORdemo.Settings;
using System.Xml.Serialization;
using Control_SENSORdemo.HelperClasses;
using System.Windows.Media.Animation;

namespace Control_SENSORdemo
{
    /// <summary>
    /// Interaction logic for SensorDemoUserControl.xaml
    /// </summary>
    public partial class SensorDemoUserControl : UserControl
    {
        #region delegates

        /// <summary>
        /// Handles one calibration response. The part of _operationName up to the first underscore
        /// selects the handler, and the rest is a hex UID that identifies which control receives
        /// the calibration. Names that match no branch leave every control unchanged. Some
        /// calibrations arrive in several responses, so the result is kept on the control's
        /// Calibration property between calls.
        /// </summary>
        private void FoundUhfCalib(string _operationName, byte[] _response)
        {
            microsensys.DevTools.Tracer.WriteLine(String.Format("FoundUhfCalib. OpName: {0}, {1}", _operationName, microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " ")));
            // The Substring length is IndexOf + 1, so the underscore stays in realOpName, which is
            // why every compared name ends in '_'. Example: "TELID44x calib3_0A1B" gives
            // realOpName "TELID44x calib3_" and uidHexString "0A1B". Without an underscore,
            // IndexOf returns -1, realOpName becomes empty and no branch can match, while
            // uidHexString is the whole name.
            string realOpName = _operationName.Substring(0, (_operationName.IndexOf("_") + 1));
            string uidHexString = _operationName.Substring(_operationName.IndexOf("_") + 1);

            // The hex text is turned into bytes, those bytes are read from index 0 by
            // ASCII_6bit.ToASCIIString, and the resulting text is parsed by UID_QCMICS. The parsed
            // UID supplies the four fields used to look up the control.
            UID_QCMICS uid = new UID_QCMICS(microsensys.DevTools.Converter.ASCII_6bit.ToASCIIString(
                                        microsensys.DevTools.Converter.HEXString.ToByteArray(uidHexString), 0));
            if (uid == null) { return; }

            // Product group, code, version and serial number together pick the UHF control whose
            // Calibration the branches below replace or extend.
            SecondaryControls.Control4Var tempControl = FindCustomControl_UHF(uid.ProductGroup, uid.ProductCode, uid.ProductVersion, uid.SerNum);

            // The response is copied into a list so GetRange can slice it. The three-part TELID4x2
            // branches drop the first three bytes, while the TELID44x branches pass the full copy.
            List<byte> data = new List<byte>();
            data.AddRange(_response);

            //TELID412
            if (realOpName == "TELID412.Rfmicron calib_")
            {
                // The whole response builds a new calibration in one step, replacing whatever the
                // control held before.
                tempControl.Calibration = new T412RfMicronCalibrationValues(_response);
                return;
            }
            // calib1 replaces Calibration with a first-part object built from the response minus
            // its first three bytes. GetRange(3, Count - 3) on a 20-byte response yields bytes 3
            // to 19, which is 17 bytes. A response shorter than three bytes gives a negative
            // count, and GetRange throws ArgumentOutOfRangeException.
            if (realOpName == "TELID492.R calib1_") { tempControl.Calibration = BME280CalibrationValues.InitUhf_FirstPart(data.GetRange(1 + 2, data.Count - 1 - 2).ToArray()); return; }
            // calib2 only completes an object that calib1 created, so calib1 must arrive first. If
            // Calibration is still null, this part is dropped silently. A later calib1 starts over
            // with a fresh object.
            if (realOpName == "TELID492.R calib2_") { if (tempControl.Calibration == null) { return; } (tempControl.Calibration as BME280CalibrationValues).InitUhf_SecondPart(data.GetRange(1 + 2, data.Count - 1 - 2).ToArray()); return; }
            // TELID432 and TELID442 follow the same two-step sequence and the same three-byte
            // slicing as TELID492.
            if (realOpName == "TELID432.R calib1_") { tempControl.Calibration = BME280CalibrationValues.InitUhf_FirstPart(data.GetRange(1 + 2, data.Count - 1 - 2).ToArray()); return; }
            if (realOpName == "TELID432.R calib2_") { if (tempControl.Calibration == null) { return; } (tempControl.Calibration as BME280CalibrationValues).InitUhf_SecondPart(data.GetRange(1 + 2, data.Count - 1 - 2).ToArray()); return; }
            if (realOpName == "TELID442.R calib1_") { tempControl.Calibration = BME280CalibrationValues.InitUhf_FirstPart(data.GetRange(1 + 2, data.Count - 1 - 2).ToArray()); return; }
            if (realOpName == "TELID442.R calib2_") { if (tempControl.Calibration == null) { return; } (tempControl.Calibration as BME280CalibrationValues).InitUhf_SecondPart(data.GetRange(1 + 2, data.Count - 1 - 2).ToArray()); return; }
            // The six TELID44x reads each fill one piece of a shared MSxxxx_CalibrationValues.
            // Whichever read comes first creates the object, so the reads may arrive in any order.
            // The first argument to InitUhf_Wordx distinguishes the reads: it steps by 2 from 5 *
            // 32 + 2 = 162 up to 5 * 32 + 12 = 172. The full unsliced response is passed each
            // time.
            if (realOpName == "TELID44x calib1_") { if (tempControl.Calibration == null) { tempControl.Calibration = new MSxxxx_CalibrationValues(); } (tempControl.Calibration as MSxxxx_CalibrationValues).InitUhf_Wordx(5 * 32 + 2, data.ToArray()); return; }
            if (realOpName == "TELID44x calib2_") { if (tempControl.Calibration == null) { tempControl.Calibration = new MSxxxx_CalibrationValues(); } (tempControl.Calibration as MSxxxx_CalibrationValues).InitUhf_Wordx(5 * 32 + 4, data.ToArray()); return; }
            if (realOpName == "TELID44x calib3_") { if (tempControl.Calibration == null) { tempControl.Calibration = new MSxxxx_CalibrationValues(); } (tempControl.Calibration as MSxxxx_CalibrationValues).InitUhf_Wordx(5 * 32 + 6, data.ToArray()); return; }
            if (realOpName == "TELID44x calib4_") { if (tempControl.Calibration == null) { tempControl.Calibration = new MSxxxx_CalibrationValues(); } (tempControl.Calibration as MSxxxx_CalibrationValues).InitUhf_Wordx(5 * 32 + 8, data.ToArray()); return; }
            if (realOpName == "TELID44x calib5_") { if (tempControl.Calibration == null) { tempControl.Calibration = new MSxxxx_CalibrationValues(); } (tempControl.Calibration as MSxxxx_CalibrationValues).InitUhf_Wordx(5 * 32 + 10, data.ToArray()); return; }
            // This is the last recognised name. Any other realOpName falls past it and leaves
            // Calibration as it was.
            if (realOpName == "TELID44x calib6_") { if (tempControl.Calibration == null) { tempControl.Calibration = new MSxxxx_CalibrationValues(); } (tempControl.Calibration as MSxxxx_CalibrationValues).InitUhf_Wordx(5 * 32 + 12, data.ToArray()); return; }
        }

        /// <summary>
        /// Plays the sb_Found storyboard on SensorReadLED. Dispatcher.Invoke runs the lambda
        /// synchronously on the control's UI thread, so callers on other threads block until Begin
        /// has been called. Every exception is swallowed by the empty catch, including the one
        /// FindResource throws for a missing key and an invalid cast if the resource is not a
        /// Storyboard.
        /// </summary>
        void StartValueLEDStoryboard()
        {
            try
            {
                this.Dispatcher.Invoke(
                    () =>
                    {
                        Storyboard sb = (Storyboard)FindResource("sb_Found");
                        sb.Begin(SensorReadLED);
                    });
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same pattern as StartValueLEDStoryboard, but it plays sb_FoundTag. Both methods animate
        /// the same SensorReadLED element and differ only in the storyboard resource they look up.
        /// </summary>
        void StartFoundLEDStoryboard()
        {
            try
            {
                this.Dispatcher.Invoke(
                    () =>
                    {
                        Storyboard sb = (Storyboard)FindResource("sb_FoundTag");
                        sb.Begin(SensorReadLED);
                    });
            }
            catch
            {
            }
        }

        #endregion


        #region ControlTemperature_245/259

        /// <summary>
        /// Decodes a digital input frame. Byte 0 and byte 1 must both be 0, and byte 2 carries the
        /// state bits. Each state becomes a SensorValue of 0.0 or 1.0 with an empty unit string.
        /// Frames longer than three bytes are accepted, and the extra bytes are ignored.
        /// </summary>
        SensorMeasurement GetSensor_0(byte[] _data)
        {
            microsensys.DevTools.Tracer.WriteLine("getSensor_0");
            if (_data.Length < 3) { throw new Exception("Wrong length! Should be at least 3"); }
            if (_data[0] != 0) { throw new Exception("Wrong Phy. Größe! Should be 0"); }
            if (_data[1] != 0) { throw new Exception("Sensor bigger than 0 still not implemented!"); }

            #region IO Test device

            SensorMeasurement returnValue = null;
            // Only a loaded HF code block whose VersionCode is 5 produces two channels. A null
            // block or any other version falls through to the single-channel form below.
            if (m_temporalControl.TELID_HF_BytesCodes != null)
            {
                if (m_temporalControl.TELID_HF_BytesCodes.VersionCode == 5)
                {
                    #region 2xIO
                    // Bit 0 becomes the first value and bit 1 the second. The shift by 1 keeps the
                    // second value at 0 or 1 rather than 2. For byte 2 = 0x02 this yields 0 and 1,
                    // while the single-channel fallback would yield just 0.
                    returnValue = new SensorMeasurement(
                        new SensorValue(PhysicalSizes.IO, Convert.ToDouble(((_data[2]) & 1)), ""),
                        new SensorValue(PhysicalSizes.IO, Convert.ToDouble(((_data[2]) & 2) >> 1), "")
                        );
                    #endregion
                }
            }

            // This fallback covers both a missing code block and any version other than 5, and
            // reports only bit 0.
            if (returnValue == null)
            {
                returnValue = new SensorMeasurement(
                    new SensorValue(PhysicalSizes.IO, Convert.ToDouble(((_data[2]) & 1)), "")
                    );
            }

            #endregion

            // Every decoder logs its finished measurement through TracerLogResults before
            // returning it.
            TracerLogResults(returnValue);
            return returnValue;
        }

        /// <summary>
        /// Decodes a temperature frame of exactly four bytes. Byte 0 must be 1, and bytes 2 and 3
        /// hold a big-endian 16-bit raw word. The decoded value goes through GetTemperatureNewUnit
        /// and is then rounded to the decimal digits that m_Settings stores for this byte 0 / byte
        /// 1 pair.
        /// </summary>
        SensorMeasurement GetSensor_1(byte[] _data)
        {
            microsensys.DevTools.Tracer.WriteLine("getSensor_1");
            if (_data.Length != 4) { throw new Exception("Wrong length! Should be 4"); }
            if (_data[0] != 1) { throw new Exception("Wrong Phy. Größe! Should be 1"); }
            // Together these two checks leave 0, 1 and 128 as the only accepted selectors, and
            // each of them has a case in the switch below.
            if (_data[1] > 1 && _data[1] < 128) { throw new Exception("Sensor in range 0x02-0x7F still not implemented!"); }
            if (_data[1] > 128) { throw new Exception("Sensor bigger than 0x80 still not implemented!"); }

            SensorMeasurement returnValue = null;
            // Byte 2 is the high byte. For example, 0x19 followed by 0x00 gives 6400.
            UInt16 temp = (UInt16)(_data[2] * 256 + _data[3]);
            double measuredValue = 0;
            DecimalDigits startRead = m_Settings.GetDecimalDigits(_data[0], _data[1]);

            #region rev.PWM

            switch (_data[1])
            {
                // Selectors 0 and 128 decode identically. The upper 12 bits of the word are read
                // as a two's-complement count worth 0.0625 per step.
                case 0:
                case 128:
                    {
                        // Bit 7 of byte 2 is the word's sign bit. For negative values, shift right
                        // by 4, keep the low 11 bits, then subtract 2048 to restore the sign.
                        // Example: 0xFF00 becomes 0x0FF0, then 0x07F0 = 2032, and (2032 - 2048) *
                        // 0.0625 = -1.0.
                        if ((_data[2] & 0x80) != 0)
                        {
                            temp >>= 4;
                            temp &= 0x07FF;
                            measuredValue = GetTemperatureNewUnit(((temp - 2048) * 0.0625));
                            measuredValue = RoundValue(measuredValue, startRead);
                        }
                        else
                        {
                            // Positive example: 0x1900 >> 4 = 400, and 400 * 0.0625 = 25.0.
                            temp >>= 4;
                            measuredValue = GetTemperatureNewUnit(temp * 0.0625);
                            measuredValue = RoundValue(measuredValue, startRead);
                        }

                        returnValue = new SensorMeasurement(
                            new SensorValue(PhysicalSizes.Temperature, measuredValue, m_Settings.GetTempUnitString())
                            );
                        break;
                    }
                // Selector 1 uses 0.125 per step and undoes the two's complement explicitly
                // instead of subtracting an offset.
                case 1:
                    {
                        // Negative path: subtract 1, invert and keep 15 bits to get the magnitude,
                        // drop the 4 low bits, then negate. Example: 0xFF00 becomes 0xFEFF, then
                        // 0x0100 = 256, then 256 >> 4 = 16, giving -(16 * 0.125) = -2.0.
                        if ((temp & 0x8000) != 0)
                        {
                            temp--;
                            temp = (UInt16)((~temp) & 0x7FFF);
                            temp >>= 4;
                            measuredValue = GetTemperatureNewUnit(-(temp * 0.125));
                            measuredValue = RoundValue(measuredValue, startRead);
                        }
                        else
                        {
                            // Positive example: 0x1900 & 0x7FFF = 0x1900, then >> 4 = 400, and 400
                            // * 0.125 = 50.0.
                            temp = (UInt16)((temp & 0x7FFF) >> 4);
                            measuredValue = GetTemperatureNewUnit(temp * 0.125);
                            measuredValue = RoundValue(measuredValue, startRead);
                        }

                        returnValue = new SensorMeasurement(
                            new SensorValue(PhysicalSizes.Temperature, measuredValue, m_Settings.GetTempUnitString())
                            );
                        break;
                    }
            }

            #endregion

            if (returnValue == null) { throw new Exception("Sensor not supported"); }

            TracerLogResults(returnValue);
            return returnValue;
        }

        //UHF HTS221
        SensorMeasurement GetSensor_3(byte[] _data)
        {
            // Decodes a six-byte humidity and temperature frame. Byte 0 must be 3, and byte 1
            // selects one of two conversion formulas, 0x00 or 0x80; any other selector throws.
            // Bytes 2 and 3 hold the big-endian temperature word, and bytes 4 and 5 the humidity
            // word. The measurement lists relative humidity first and temperature second.
            microsensys.DevTools.Tracer.WriteLine("getSensor_3");
            if (_data.Length != 6) { throw new Exception("Wrong length! Should be 6"); }
            if (_data[0] != 3) { throw new Exception("Wrong Phy. Größe! Should be 3"); }

            switch (_data[1])
            {
                case 0x00: //serial data HTS221
                case 0x80:
                    {
                        #region serial data HTS221

                        // One digit setting applies to both values. The temperature rounding calls
                        // pass the extra arguments null and 1, which the humidity calls do not.
                        DecimalDigits startRead = m_Settings.GetDecimalDigits(_data[0], _data[1]);
                        SensorMeasurement returnValue = null;
                        UInt16 read;
                        double measuredValue;

                        switch (_data[1])
                        {
                            case 0x00:
                                {
                                    read = (UInt16)(_data[4] * 256 + _data[5]);
                                    // The mask 0xFFFC clears the two lowest bits before scaling.
                                    // Example: 0x8000 gives -6 + 125 * 32768 / 65536 = 56.5.
                                    read &= 0xFFFC;
                                    measuredValue = (-6 + 125 * (((double)read) / (Math.Pow(2, 16))));
                                    measuredValue = RoundValue(measuredValue, startRead);
                                    returnValue = new SensorMeasurement(new SensorValue(PhysicalSizes.RelativeHumidity, measuredValue, UnitStrings.GetUnitString(Units.RH_Percentage)));

                                    read = (UInt16)(_data[2] * 256 + _data[3]);
                                    read &= 0xFFFC;
                                    // Example: 0x8000 gives -46.85 + 175.72 * 0.5 = 41.01 before
                                    // unit conversion and rounding.
                                    measuredValue = GetTemperatureNewUnit(-46.85 + 175.72 * ((double)read) / (Math.Pow(2, 16)));
                                    measuredValue = RoundValue(measuredValue, startRead, null, 1);
                                    returnValue.Values.Add(new SensorValue(PhysicalSizes.Temperature, measuredValue, m_Settings.GetTempUnitString()));
                                    break;
                                }
                            case 0x80:
                                {
                                    // Selector 0x80 does not mask the low bits and uses different
                                    // constants. A humidity word of 0x8000 gives 100 * 0.5 = 50.0.
                                    read = (UInt16)(_data[4] * 256 + _data[5]);
                                    measuredValue = (100 * (((double)read) / (Math.Pow(2, 16))));
                                    measuredValue = RoundValue(measuredValue, startRead);
                                    returnValue = new SensorMeasurement(new SensorValue(PhysicalSizes.RelativeHumidity, measuredValue, UnitStrings.GetUnitString(Units.RH_Percentage)));

                                    read = (UInt16)(_data[2] * 256 + _data[3]);
                                    // Example: 0x8000 gives -45 + 175 * 0.5 = 42.5 before unit
                                    // conversion and rounding.
                                    measuredValue = GetTemperatureNewUnit(-45 + 175 * ((double)read) / (Math.Pow(2, 16)));
                                    measuredValue = RoundValue(measuredValue, startRead, null, 1);
                                    returnValue.Values.Add(new SensorValue(PhysicalSizes.Temperature, measuredValue, m_Settings.GetTempUnitString()));
                                    break;
                                }
                        }

                        if (returnValue == null) { throw new Exception("Sensor not supported"); }

                        TracerLogResults(returnValue);
                        return returnValue;

                        #endregion serial data HTS221
                    }

                // Any selector other than 0x00 and 0x80 ends here.
                default: throw new Exception("Sensor not implemented!");
            }
        }

        //UHF BME280
        private SensorMeasurement GetSensor_4(object _calib, byte[] _data)
        {
            // Decodes frames carrying pressure and temperature. Byte 0 must be 4. Selectors 0 and
            // 128 compensate 24-bit raw counts with the C1 to C6 coefficients of an
            // MSxxxx_CalibrationValues. Selectors 1 and 2 scale 16-bit words with a
            // T243CalibrationValues. The current tag's product code, version code or product
            // version character picks the formula variant. Every successful path returns pressure
            // first and temperature second.
            microsensys.DevTools.Tracer.WriteLine("getSensor_4");
            // Both lengths pass this check, but the 0 and 128 paths read up to index 7 and so need
            // the 8-byte form. The analog path reads only indexes 2 to 5.
            if ((_data.Length != 8) && (_data.Length != 6)) { throw new Exception("Wrong length! Should be 8 or 6"); }
            if (_data[0] != 4) { throw new Exception("Wrong Phy. Größe! Should be 4"); }
            // After these two checks, only selectors 0, 1, 2 and 128 reach the switch.
            if (_data[1] > 2 && _data[1] < 128) { throw new Exception("Sensor in range 0x03-0x7F still not implemented!"); }
            if (_data[1] > 128) { throw new Exception("Sensor bigger than 2 still not implemented!"); }

            DecimalDigits startRead = m_Settings.GetDecimalDigits(_data[0], _data[1]);
            SensorMeasurement returnValue = null;
            double measuredValue;

            switch (_data[1])
            {
                case 0: //serial data BME280
                    {
                        #region serial data BME280

                        // ProductCode and VersionCode from this block choose the formula below, so
                        // the block must already be loaded.
                        if (m_temporalControl.TELID_HF_BytesCodes == null)
                        {
                            throw new Exception("Code Bytes not load!");
                        }

                        // A null calibration or one of another type skips this block and reaches
                        // the "No calibration!" throw after it. A calibration of the right type
                        // whose IsValid is false throws the same message inside the block.
                        if (_calib != null)
                        {
                            if (_calib is MSxxxx_CalibrationValues)
                            {
                                #region BME280 245/259/439

                                MSxxxx_CalibrationValues temp = _calib as MSxxxx_CalibrationValues;
                                if (!temp.IsValid)
                                {
                                    throw new Exception("No calibration!");
                                }
                                // Raw pressure is a 24-bit big-endian count taken from bytes 2 to
                                // 4. For example, 0x01 0x00 0x00 gives 65536.
                                uint readRawPressure = (UInt32)(_data[2] * 256 * 256 + _data[3] * 256 + _data[4]);
                                // readTemp is the 24-bit count from bytes 5 to 7 minus C5 * 256. A
                                // count exactly equal to C5 * 256 gives 0.
                                int readTemp = (Int32)(((_data[5] * 256 * 256) + (_data[6] * 256) + _data[7]) - temp.C5 * (Math.Pow(2, 8)));
                                // temperatureValue is in hundredths, because it is later divided
                                // by 100.0 before unit conversion. A readTemp of 0 gives 2000,
                                // which is 20.00. The cast truncates toward zero.
                                int temperatureValue = (int)(2000 + readTemp * (temp.C6 / (Math.Pow(2, 23))));
                                int T2;
                                Int64 Offset, Offset2, SENS, SENS2;
                                int P;

                                // Product code 0x24 is split further by VersionCode, and 0x2F has
                                // a single formula set. Any other product code throws.
                                switch (m_temporalControl.TELID_HF_BytesCodes.ProductCode)
                                {
                                    case 0x24:
                                        #region CT245

                                        switch (m_temporalControl.TELID_HF_BytesCodes.VersionCode)
                                        {
                                            case 0x11:
                                                {
                                                    #region V1.1 & V1.3
                                                    // V1.1 scales Offset by 2^17 and 2^6 and SENS by
                                                    // 2^16 and 2^7. With readTemp = 0 they reduce to C2
                                                    // * 131072 and C1 * 65536.
                                                    Offset = temp.C2 * (Int64)Math.Pow(2, 17) + (((Int64)temp.C4 * readTemp) / (Int64)Math.Pow(2, 6));
                                                    SENS = temp.C1 * (Int64)Math.Pow(2, 16) + (((Int64)temp.C3 * readTemp) / (Int64)Math.Pow(2, 7));
                                                    // The second-order correction applies when integer
                                                    // division by 100 gives less than 20, that is, for
                                                    // temperatureValue up to 1999. The extra term starts
                                                    // only at -1600 or below, because -1599 / 100
                                                    // truncates to -15, which is not less than -15.
                                                    if (temperatureValue / 100 < 20)
                                                    {
                                                        #region t2, Offset2, Sens2 Berechnung

                                                        // Math.Pow works in double, so squaring readTemp
                                                        // cannot overflow an int. The cast truncates the
                                                        // quotient.
                                                        T2 = (int)(Math.Pow(readTemp, 2) / (Math.Pow(2, 31)));
                                                        Offset2 = (Int64)(61 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 4))));
                                                        SENS2 = (Int64)(2 * (Math.Pow((temperatureValue - 2000), 2)));
                                                        if (temperatureValue / 100 < -15)
                                                        {
                                                            Offset2 += (Int64)(15 * (Math.Pow((temperatureValue + 1500), 2)));
                                                            SENS2 += (Int64)(8 * (Math.Pow((temperatureValue + 1500), 2)));
                                                        }

                                                        #endregion
                                                    }
                                                    else
                                                    {
                                                        T2 = 0;
                                                        Offset2 = 0;
                                                        SENS2 = 0;
                                                    }
                                                    // The corrections are subtracted only after all
                                                    // three are known, because Offset2 and SENS2 are
                                                    // computed from the uncorrected temperatureValue.
                                                    temperatureValue = temperatureValue - T2;
                                                    Offset = Offset - Offset2;
                                                    SENS = SENS - SENS2;

                                                    // P = ((raw * SENS) / 2^21 - Offset) / 2^15. Because
                                                    // Math.Pow returns double, this is evaluated in
                                                    // double and then truncated to an int.
                                                    P = (Int32)((((readRawPressure * SENS) / (Math.Pow(2, 21)) - Offset)) / (Math.Pow(2, 15)));

                                                    // This variant divides P by 100.0. V2.2, V2.3, 0x2F
                                                    // and the 128 / '0' path divide by 10.0 instead, so
                                                    // P = 101325 reaches GetPressureNewUnit as 1013.25
                                                    // here but as 10132.5 there. GetPressureNewUnit also
                                                    // receives startRead, while temperature is rounded
                                                    // separately.
                                                    measuredValue = GetPressureNewUnit(P / 100.0, startRead);
                                                    returnValue = new SensorMeasurement(new SensorValue(PhysicalSizes.AirPressure,
                                                        measuredValue, m_Settings.GetPressureUnitString()));

                                                    measuredValue = GetTemperatureNewUnit(temperatureValue / 100.0);
                                                    measuredValue = RoundValue(measuredValue, startRead, null, 1);
                                                    returnValue.Values.Add(new SensorValue(PhysicalSizes.Temperature, measuredValue, m_Settings.GetTempUnitString()));

                                                    break;
                                                    #endregion
                                                }

                                            case 0x21:
                                                {
                                                    #region V2.1

                                                    // V2.1 and later scale Offset by 2^16 and 2^7 and
                                                    // SENS by 2^15 and 2^8, which is half of the V1.1
                                                    // reference terms.
                                                    Offset = temp.C2 * (Int64)Math.Pow(2, 16) + (((Int64)temp.C4 * readTemp) / (Int64)Math.Pow(2, 7));
                                                    SENS = temp.C1 * (Int64)Math.Pow(2, 15) + (((Int64)temp.C3 * readTemp) / (Int64)Math.Pow(2, 8));
                                                    if (temperatureValue / 100 < 20)
                                                    {
                                                        #region t2, Offset2, Sens2 Berechnung

                                                        T2 = (int)(Math.Pow(readTemp, 2) / (Math.Pow(2, 31)));
                                                        // In V2.1, Offset2 has no divisor, SENS2 is divided
                                                        // by 8, and the term below -15 adds to SENS2 only.
                                                        Offset2 = (Int64)(3 * (Math.Pow((temperatureValue - 2000), 2)));
                                                        SENS2 = (Int64)(7 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 3))));
                                                        if (temperatureValue / 100 < -15)
                                                        {
                                                            SENS2 += (Int64)(2 * (Math.Pow((temperatureValue + 1500), 2)));
                                                        }

                                                        #endregion
                                                    }
                                                    else
                                                    {
                                                        T2 = 0;
                                                        Offset2 = 0;
                                                        SENS2 = 0;
                                                        // For temperatureValue of 4600 or above (4599 / 100
                                                        // is 45, which is not greater than 45), SENS2
                                                        // becomes negative, so the final subtraction raises
                                                        // SENS. For example, 5000 gives SENS2 = -(500^2) / 8
                                                        // = -31250.
                                                        if (temperatureValue / 100 > 45)
                                                        {
                                                            SENS2 -= (Int64)(Math.Pow((temperatureValue - 4500), 2) / (Math.Pow(2, 3)));
                                                        }
                                                    }
                                                    temperatureValue = temperatureValue - T2;
                                                    Offset = Offset - Offset2;
                                                    SENS = SENS - SENS2;

                                                    P = (Int32)((((readRawPressure * SENS) / (Math.Pow(2, 21)) - Offset)) / (Math.Pow(2, 15)));

                                                    measuredValue = GetPressureNewUnit(P / 100.0, startRead);
                                                    returnValue = new SensorMeasurement(new SensorValue(PhysicalSizes.AirPressure,
                                                        measuredValue, m_Settings.GetPressureUnitString()));

                                                    measuredValue = GetTemperatureNewUnit(temperatureValue / 100.0);
                                                    measuredValue = RoundValue(measuredValue, startRead, null, 1);
                                                    returnValue.Values.Add(new SensorValue(PhysicalSizes.Temperature, measuredValue, m_Settings.GetTempUnitString()));

                                                    break;

                                                    #endregion
                                                }
                                            // In V2.2 a correction applies at every temperature.
                                            // Below 20, T2 = 3 * readTemp^2 / 2^33; otherwise T2 =
                                            // 7 * readTemp^2 / 2^37, Offset2 = (t - 2000)^2 / 16
                                            // and SENS2 = 0. The product is formed before the int
                                            // cast.
                                            case 0x22:
                                                {
                                                    #region V2.2

                                                    Offset = temp.C2 * (Int64)Math.Pow(2, 16) + (((Int64)temp.C4 * readTemp) / (Int64)Math.Pow(2, 7));
                                                    SENS = temp.C1 * (Int64)Math.Pow(2, 15) + (((Int64)temp.C3 * readTemp) / (Int64)Math.Pow(2, 8));
                                                    if (temperatureValue / 100 < 20)
                                                    {
                                                        #region t2, Offset2, Sens2 Berechnung

                                                        T2 = (int)((3) * (Math.Pow(readTemp, 2) / (Math.Pow(2, 33))));
                                                        Offset2 = (Int64)(3 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 1))));
                                                        SENS2 = (Int64)(5 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 3))));
                                                        if (temperatureValue / 100 < -15)
                                                        {
                                                            Offset2 += (Int64)(7 * (Math.Pow((temperatureValue + 1500), 2)));
                                                            SENS2 += (Int64)(4 * (Math.Pow((temperatureValue + 1500), 2)));
                                                        }
                                                        #endregion
                                                    }
                                                    else
                                                    {
                                                        T2 = (int)((7) * (Math.Pow(readTemp, 2) / (Math.Pow(2, 37))));
                                                        Offset2 = (Int64)(1 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 4))));
                                                        SENS2 = 0;
                                                    }
                                                    temperatureValue = temperatureValue - T2;
                                                    Offset = Offset - Offset2;
                                                    SENS = SENS - SENS2;

                                                    P = (Int32)((((readRawPressure * SENS) / (Math.Pow(2, 21)) - Offset)) / (Math.Pow(2, 15)));

                                                    // This variant divides P by 10.0, unlike V1.1 and
                                                    // V2.1.
                                                    measuredValue = GetPressureNewUnit(P / 10.0, startRead);
                                                    returnValue = new SensorMeasurement(new SensorValue(PhysicalSizes.AirPressure,
                                                        measuredValue, m_Settings.GetPressureUnitString()));

                                                    measuredValue = GetTemperatureNewUnit(temperatureValue / 100.0);
                                                    measuredValue = RoundValue(measuredValue, startRead, null, 1);
                                                    returnValue.Values.Add(new SensorValue(PhysicalSizes.Temperature, measuredValue, m_Settings.GetTempUnitString()));

                                                    break;

                                                    #endregion
                                                }
                                            // V2.3 uses the same formulas and the same 10.0
                                            // divisor as V2.2.
                                            case 0x23:
                                                {
                                                    #region V2.3

                                                    Offset = temp.C2 * (Int64)Math.Pow(2, 16) + (((Int64)temp.C4 * readTemp) / (Int64)Math.Pow(2, 7));
                                                    SENS = temp.C1 * (Int64)Math.Pow(2, 15) + (((Int64)temp.C3 * readTemp) / (Int64)Math.Pow(2, 8));
                                                    if (temperatureValue / 100 < 20)
                                                    {
                                                        #region t2, Offset2, Sens2 Berechnung

                                                        T2 = (int)((3) * (Math.Pow(readTemp, 2) / (Math.Pow(2, 33))));
                                                        Offset2 = (Int64)(3 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 1))));
                                                        SENS2 = (Int64)(5 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 3))));
                                                        if (temperatureValue / 100 < -15)
                                                        {
                                                            Offset2 += (Int64)(7 * (Math.Pow((temperatureValue + 1500), 2)));
                                                            SENS2 += (Int64)(4 * (Math.Pow((temperatureValue + 1500), 2)));
                                                        }
                                                        #endregion
                                                    }
                                                    else
                                                    {
                                                        T2 = (int)((7) * (Math.Pow(readTemp, 2) / (Math.Pow(2, 37))));
                                                        Offset2 = (Int64)(1 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 4))));
                                                        SENS2 = 0;
                                                    }
                                                    temperatureValue = temperatureValue - T2;
                                                    Offset = Offset - Offset2;
                                                    SENS = SENS - SENS2;

                                                    P = (Int32)((((readRawPressure * SENS) / (Math.Pow(2, 21)) - Offset)) / (Math.Pow(2, 15)));

                                                    measuredValue = GetPressureNewUnit(P / 10.0, startRead);
                                                    returnValue = new SensorMeasurement(new SensorValue(PhysicalSizes.AirPressure,
                                                        measuredValue, m_Settings.GetPressureUnitString()));

                                                    measuredValue = GetTemperatureNewUnit(temperatureValue / 100.0);
                                                    measuredValue = RoundValue(measuredValue, startRead, null, 1);
                                                    returnValue.Values.Add(new SensorValue(PhysicalSizes.Temperature, measuredValue, m_Settings.GetTempUnitString()));

                                                    break;


                                                    #endregion
                                                }
                                            // An unknown VersionCode leaves returnValue null. The
                                            // breaks then lead to "Sensor not supported" at the
                                            // end of the method rather than to a throw here.
                                            default:
                                                break;
                                        }
                                        break;

                                        #endregion CT245
                                    // Product 0x2F uses the same formulas as V2.2 and V2.3 and is
                                    // not split by version.
                                    case 0x2F:
                                        #region CT439

                                        Offset = temp.C2 * (Int64)Math.Pow(2, 16) + (((Int64)temp.C4 * readTemp) / (Int64)Math.Pow(2, 7));
                                        SENS = temp.C1 * (Int64)Math.Pow(2, 15) + (((Int64)temp.C3 * readTemp) / (Int64)Math.Pow(2, 8));
                                        if (temperatureValue / 100 < 20)
                                        {
                                            #region t2, Offset2, Sens2 Berechnung

                                            T2 = (int)((3) * (Math.Pow(readTemp, 2) / (Math.Pow(2, 33))));
                                            Offset2 = (Int64)(3 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 1))));
                                            SENS2 = (Int64)(5 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 3))));
                                            if (temperatureValue / 100 < -15)
                                            {
                                                Offset2 += (Int64)(7 * (Math.Pow((temperatureValue + 1500), 2)));
                                                SENS2 += (Int64)(4 * (Math.Pow((temperatureValue + 1500), 2)));
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            T2 = (int)((7) * (Math.Pow(readTemp, 2) / (Math.Pow(2, 37))));
                                            Offset2 = (Int64)(1 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 4))));
                                            SENS2 = 0;
                                        }
                                        temperatureValue = temperatureValue - T2;
                                        Offset = Offset - Offset2;
                                        SENS = SENS - SENS2;

                                        P = (Int32)((((readRawPressure * SENS) / (Math.Pow(2, 21)) - Offset)) / (Math.Pow(2, 15)));

                                        measuredValue = GetPressureNewUnit(P / 10.0, startRead);
                                        returnValue = new SensorMeasurement(new SensorValue(PhysicalSizes.AirPressure,
                                            measuredValue, m_Settings.GetPressureUnitString()));

                                        measuredValue = GetTemperatureNewUnit(temperatureValue / 100.0);
                                        measuredValue = RoundValue(measuredValue, startRead, null, 1);
                                        returnValue.Values.Add(new SensorValue(PhysicalSizes.Temperature, measuredValue, m_Settings.GetTempUnitString()));

                                        break;

                                        #endregion CT439
                                    default:
                                        throw new Exception("ProductCode not supported");
                                }
                                // This break leaves the selector switch, carrying a result or,
                                // after an unknown version code, a null result.
                                break;

                                #endregion
                            }
                        }
                        throw new Exception("No calibration!");

                        #endregion serial data BME280
                    }

                // Selectors 1 and 2 share one decoder. The HF code block must be loaded even
                // though the formula reads none of its fields.
                case 1: //analog
                case 2:
                    {
                        #region analog

                        if (m_temporalControl.TELID_HF_BytesCodes == null)
                        {
                            throw new Exception("Code Bytes not load!");
                        }

                        if (_calib != null)
                        {
                            // A non-null calibration of another type skips this block and reaches
                            // the break below with no result. That case ends in "Sensor not
                            // supported", not in "No calibration!".
                            if (_calib is T243CalibrationValues)
                            {
                                #region MCP342x 243

                                T243CalibrationValues temp = _calib as T243CalibrationValues;
                                // Bytes 2 and 3 form a word that is mapped linearly: 16384 gives
                                // Pmin and 49152 gives Pmax. With Pmin 0, Pmax 10 and a word of
                                // 32768, the result is 5. That value is then multiplied by Amp and
                                // shifted by Offset.
                                double Pbar = (_data[2] * 256 + (_data[3]) - 16384.0) * (temp.Pmax - temp.Pmin) / 32768.0 + temp.Pmin;
                                Pbar = temp.Amp * Pbar + temp.Offset;
                                measuredValue = GetPressureNewUnit(Pbar, startRead);
                                returnValue = new SensorMeasurement(new SensorValue(PhysicalSizes.AirPressure, measuredValue, m_Settings.GetPressureUnitString()));

                                // The top 12 bits of bytes 4 and 5 count 0.05 per step above a
                                // base of 24 steps. For example, 0x0180 >> 4 = 24 gives Tmin, and
                                // 0x0200 >> 4 = 32 gives Tmin + 0.4.
                                var temperature = ((((_data[4] * 256) + (_data[5])) >> 4) - 24.0) * 0.05 + temp.Tmin;
                                measuredValue = GetTemperatureNewUnit(temperature);
                                measuredValue = RoundValue(measuredValue, startRead, null, 1);

                                returnValue.Values.Add(new SensorValue(PhysicalSizes.Temperature, measuredValue, m_Settings.GetTempUnitString()));

                                break;


                                #endregion
                            }
                            break;
                        }
                        throw new Exception("No calibration!");

                        #endregion analog
                    }

                // Selector 128 uses the same byte layout and the same calibration checks as
                // selector 0. However, it requires TELID_DIN_ProductInfo instead of the HF code
                // bytes and chooses its formulas by the ProductVersion character.
                case 128:
                    {
                        #region serial data

                        if (m_temporalControl.TELID_DIN_ProductInfo == null)
                        {
                            throw new Exception("Code Bytes not load!");
                        }

                        if (_calib != null)
                        {
                            if (_calib is MSxxxx_CalibrationValues)
                            {
                                #region BME280 257

                                MSxxxx_CalibrationValues temp = _calib as MSxxxx_CalibrationValues;
                                if (!temp.IsValid) { throw new Exception("No calibration!"); }
                                uint readRawPressure = (UInt32)(_data[2] * 256 * 256 + _data[3] * 256 + _data[4]);
                                int readTemp = (Int32)(((_data[5] * 256 * 256) + (_data[6] * 256) + _data[7]) - temp.C5 * (Math.Pow(2, 8)));
                                int temperatureValue = (int)(2000 + readTemp * (temp.C6 / (Math.Pow(2, 23))));
                                int T2;
                                Int64 Offset, Offset2, SENS, SENS2;
                                int P;

                                // '0' has its own formula set, while '1' and '2' share another.
                                // Any other character leaves returnValue null and ends in "Sensor
                                // not supported".
                                switch (m_temporalControl.TELID_DIN_ProductInfo.ProductVersion)
                                {
                                    case '0':
                                        {
                                            #region CXTSD257-v1.0

                                            Offset = temp.C2 * (Int64)Math.Pow(2, 16) + (((Int64)temp.C4 * readTemp) / (Int64)Math.Pow(2, 7));
                                            SENS = temp.C1 * (Int64)Math.Pow(2, 15) + (((Int64)temp.C3 * readTemp) / (Int64)Math.Pow(2, 8));
                                            if (temperatureValue / 100 < 20)
                                            {
                                                #region t2, Offset2, Sens2 Berechnung

                                                // Here the cast sits inside the product, so
                                                // readTemp^2 / 2^33 is truncated before being
                                                // multiplied by 3. The 0x22, 0x23 and 0x2F paths
                                                // multiply first and truncate after. The
                                                // high-temperature T2 below uses a factor of 2
                                                // instead of 7.
                                                T2 = 3 * (int)(Math.Pow(readTemp, 2) / (Math.Pow(2, 33)));
                                                Offset2 = (Int64)(3 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 1))));
                                                SENS2 = (Int64)(5 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 3))));
                                                if (temperatureValue / 100 < -15)
                                                {
                                                    Offset2 += (Int64)(7 * (Math.Pow((temperatureValue + 1500), 2)));
                                                    SENS2 += (Int64)(4 * (Math.Pow((temperatureValue + 1500), 2)));
                                                }
                                                #endregion
                                            }
                                            else
                                            {
                                                T2 = 2 * (int)(Math.Pow(readTemp, 2) / (Math.Pow(2, 37)));
                                                Offset2 = (Int64)(1 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 4))));
                                                SENS2 = 0;
                                            }
                                            temperatureValue = temperatureValue - T2;
                                            Offset = Offset - Offset2;
                                            SENS = SENS - SENS2;

                                            // This version divides by 2^13 instead of 2^15, so for
                                            // the same inputs P comes out four times larger before
                                            // the 10.0 scaling.
                                            P = (Int32)((((readRawPressure * SENS) / (Math.Pow(2, 21)) - Offset)) / (Math.Pow(2, 13)));

                                            measuredValue = GetPressureNewUnit(P / 10.0, startRead);
                                            returnValue = new SensorMeasurement(new SensorValue(PhysicalSizes.AirPressure,
                                                measuredValue, m_Settings.GetPressureUnitString()));

                                            measuredValue = GetTemperatureNewUnit(temperatureValue / 100.0);
                                            measuredValue = RoundValue(measuredValue, startRead, null, 1);
                                            returnValue.Values.Add(new SensorValue(PhysicalSizes.Temperature, measuredValue, m_Settings.GetTempUnitString()));

                                            break;


                                            #endregion
                                        }
                                    case '1':
                                    case '2':
                                        {
                                            #region CXTSD257-v1.1 + v1.2

                                            // Versions '1' and '2' use the V1.1 scaling of 2^17 /
                                            // 2^6 and 2^16 / 2^7. They apply one correction tier
                                            // below 20, with no extra term below -15, and no
                                            // correction at all from 20 upward.
                                            Offset = temp.C2 * (Int64)Math.Pow(2, 17) + (((Int64)temp.C4 * readTemp) / (Int64)Math.Pow(2, 6));
                                            SENS = temp.C1 * (Int64)Math.Pow(2, 16) + (((Int64)temp.C3 * readTemp) / (Int64)Math.Pow(2, 7));
                                            if (temperatureValue / 100 < 20)
                                            {
                                                #region t2, Offset2, Sens2 Berechnung

                                                // The quotient readTemp^2 / 2^35 is truncated to an
                                                // int before it is multiplied by 11.
                                                T2 = 11 * (int)(Math.Pow(readTemp, 2) / (Math.Pow(2, 35)));
                                                Offset2 = (Int64)(31 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 3))));
                                                SENS2 = (Int64)(63 * (Math.Pow((temperatureValue - 2000), 2) / (Math.Pow(2, 5))));

                                                #endregion
                                            }
                                            else
                                            {
                                                T2 = 0;
                                                Offset2 = 0;
                                                SENS2 = 0;
                                            }
                                            temperatureValue = temperatureValue - T2;
                                            Offset = Offset - Offset2;
                                            SENS = SENS - SENS2;

                                            P = (Int32)((((readRawPressure * SENS) / (Math.Pow(2, 21)) - Offset)) / (Math.Pow(2, 15)));

                                            // These versions divide P by 100.0, matching V1.1 of
                                            // product 0x24.
                                            measuredValue = GetPressureNewUnit(P / 100.0, startRead);
                                            returnValue = new SensorMeasurement(new SensorValue(PhysicalSizes.AirPressure,
                                                measuredValue, m_Settings.GetPressureUnitString()));

                                            measuredValue = GetTemperatureNewUnit(temperatureValue / 100.0);
                                            measuredValue = RoundValue(measuredValue, startRead, null, 1);
                                            returnValue.Values.Add(new SensorValue(PhysicalSizes.Temperature, measuredValue, m_Settings.GetTempUnitString()));

                                            break;



                                            #endregion
                                        }

                                    default:
                                        break;
                                }

                                #endregion
                            }
                            // As in the analog branch, a non-null calibration of another type, or
                            // an unknown version character, arrives here with no result.
                            break;
                        }
                        throw new Exception("No calibration!");

                        #endregion serial data
                    }

                default:
                    throw new Exception("Not supported");
            }

            // This is reached with a null result after an unknown version code or version
            // character, or after a calibration of the wrong type in the analog and 128 paths.
            if (returnValue == null) { throw new Exception("Sensor not supported"); }

            TracerLogResults(returnValue);
            return returnValue;
        }


        #endregion
    }


}
