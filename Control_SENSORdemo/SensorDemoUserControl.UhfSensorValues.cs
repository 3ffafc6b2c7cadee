/*
 * Turns the raw response bytes of one completed UHF sensor-tag operation into values shown on a
 * matching tag control. FoundUHFValue splits the operation name into a sensor-type prefix, a hex
 * antenna port and a hex UID, decodes the UID, and looks up the Control4Var whose product group,
 * code, version and serial number match. It then switches on the prefix to choose a byte layout
 * and a conversion formula. Each branch checks the response length and its validity markers,
 * converts raw counts into physical values, applies the configured unit and rounding, and hands a
 * SensorMeasurement to the control. One family of pressure branches also needs three bytes that an
 * earlier temperature operation stored on the same control, so that operation must be handled
 * first.
 */
using System;
using System.Globalization;
using System.Linq;
using microsensys.DevTools;
using System.Windows.Media.Animation;

using Control_SENSORdemo.Settings;
using Control_SENSORdemo.SecondaryControls;
using Control_SENSORdemo.HelperClasses;
using microsensys.DevTools.DataStructures;
using microsensys.DevTools.DataStructures.ISO15459;
using microsensys.DevTools.Converter;

namespace Control_SENSORdemo
{
    /// <summary>
    /// Interaction logic for SensorDemoUserControl.xaml
    /// </summary>
    public partial class SensorDemoUserControl
    {
        #region FOUND UHF VALUES

        /// <summary>
        /// Handles one read: _operationName has the form "&lt;prefix&gt;_&lt;port&gt;_&lt;uid&gt;"
        /// and _response holds the raw bytes. There are three ways a branch can end. A response
        /// that is too short throws a plain Exception, usually before the control lookup is
        /// checked, so a short response is reported even when no control matches. A missing
        /// control, a missing calibration or a failed validity test return quietly and add nothing.
        /// A good reading adds a measurement to the control, traces it and starts the value LED
        /// animation.
        /// </summary>
        private void FoundUHFValue(string _operationName, byte[] _response)
        {
            // The bytes are traced before any parsing, so names that are rejected below still
            // leave a record of what arrived.
            Tracer.WriteLine(String.Format("FoundUHFValue. OpName: {0}, {1}",
                _operationName, HEXString.FromByteArray(_response, " ")));

            // Splitting on '_' means the part before the first underscore is the whole prefix. For
            // example "X sensor_0A_<hex uid>" yields "X sensor", "0A" and the UID text. Parts
            // after the third are ignored, and fewer than three parts end the call with no output
            // and no exception.
            string[] splitted = _operationName.Split('_');
            if (splitted.Length < 3) return;

            // The underscore is added back so the prefix can match the case labels, which all end
            // in '_'.
            string operationPrefix = splitted[0] + "_";
            int antennaPort;
            // The port is parsed as hex, so "0A" gives 10 and "10" gives 16. Text that does not
            // parse does not reject the read; it falls back to port 0.
            if (!Int32.TryParse(splitted[1], NumberStyles.HexNumber, CultureInfo.CurrentCulture, out antennaPort))
            {
                antennaPort = 0;
            }

            // The third part is the UID as hex text. No length or character check is made here;
            // HEXString.ToByteArray gets it as is.
            string uid_as_HEXstring = splitted[2];

            // The UID bytes are read by ASCII_6bit.ToASCIIString from offset 0, and the resulting
            // text is parsed into UID_QCMICS. Its ProductGroup, ProductCode, ProductVersion and
            // SerNum fields are the lookup key for the control, and later branches also test
            // ProductCode.
            byte[] uid_as_byteArray = HEXString.ToByteArray(uid_as_HEXstring);
            string uid_as_ASCIIstring = ASCII_6bit.ToASCIIString(uid_as_byteArray, 0);
            UID_QCMICS uid = new UID_QCMICS(uid_as_ASCIIstring);
            if (uid == null) return;

            // find TE_Control with matching TELID
            Control4Var hostControl
                = this.FindCustomControl_UHF(uid.ProductGroup, uid.ProductCode, uid.ProductVersion, uid.SerNum);
            // temp is one scratch value shared by all branches and holds each reading as it moves
            // from raw count through unit conversion to the rounded result. hostControl, found
            // just above, may be null. Most branches still run their length check, and many fetch
            // rounding options with null product info, before they return on a null control.
            double temp;
            // Only the prefix chooses the decoding. A prefix with no case label falls out of the
            // switch and nothing is shown or thrown. Where several labels share one body, their
            // response layout and formula are identical.
            switch (operationPrefix)
            {

                // TELID403 sensor_
                case "TELID403 sensor_":
                    {
                        // Calibration = null
                        if (_response.Length < 1)
                        {
                            // The length test comes before the control check in this and most
                            // other branches. A response of the wrong size therefore propagates to
                            // the caller even when no control for the tag exists.
                            throw new Exception("Wrong length! Should be at least 1");
                        }
                        if (hostControl == null) return;
                        // Only bit 7 of the first byte counts: 0x80 or 0xC3 give 1 and 0x7F gives
                        // 0. The other seven bits are ignored, and no rounding or unit applies to
                        // this 0/1 value.
                        if ((_response[0] & 0x80) != 0)
                            temp = 1;
                        else
                            temp = 0;

                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.IO, temp, ""));
                        // Every branch that reports a value ends with these three calls in this
                        // order: add to the control, with the beep setting passed through per
                        // measurement; trace the values; start the LED storyboard.
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID411
                case "TELID411 sensor_":
                    {
                        // Calibration = none
                        if (_response.Length < 2)
                        {
                            throw new Exception("Wrong length! Should be at least 2");
                        }

                        // The rounding options are read before the null check. With no control the
                        // product-info argument is null, and RND is then unused because the next
                        // line returns.
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(1, 0, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;
                        // The upper six bits of the 16-bit word are masked off, leaving a 10-bit
                        // count from 0 to 1023. Example: bytes 0x01 0xF4 give 500, and 500 * 0.18
                        // - 89.3 = 0.7. A count of 0 maps to -89.3 and 1023 to about 94.84, before
                        // unit conversion.
                        temp = (UInt16)((_response[0] * 256 + _response[1]) & 0x3FF);
                        {
                            temp *= 0.18;
                            temp += -89.3;

                            // The value is converted to the configured temperature unit before
                            // rounding, so the digit count from RND applies to the number as
                            // displayed.
                            temp = this.GetTemperatureNewUnit(temp);
                            temp = this.RoundValue(temp, null, RND, 0, 1);

                            SensorMeasurement measurement
                                = new SensorMeasurement(
                                    new SensorValue(PhysicalSizes.Temperature, temp, m_Settings.GetTempUnitString()));
                            hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                            this.TracerLogResults(measurement);
                            this.StartValueLEDStoryboard();

                        }

                    }
                    break;

                // TELID412
                case "TELID412 sensor_":
                    {
                        // Calibration = none
                        if (_response.Length < 2)
                        {
                            throw new Exception("Wrong length! Should be at least 2");
                        }

                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(1, 0, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;

                        // Bytes 0 and 1 form a word whose low nine bits hold a signed count in
                        // quarter steps: two fraction bits and seven whole bits, with bit 8 as the
                        // sign.
                        UInt32 u32 = (UInt32)(_response[0] * 256) + _response[1];
                        // A 9-bit pattern of exactly 0x100 is dropped without output. It is the
                        // most negative code, and the negation below could not turn it into a
                        // magnitude that fits the 9-bit mask.
                        if ((u32 & 0x1FF) == 0x100)
                        {
                            return;
                        }

                        // Bit 15 set also ends the branch with no output, whatever the other bits
                        // hold.
                        if ((u32 & 0x8000) != 0)
                        {
                            return;
                        }


                        // Channel-Output Negativ?
                        Int32 signed = 1;
                        // When bit 8 is set, the word is sign-extended to 32 bits and negated by
                        // two's complement so that only a magnitude is left to split. Example:
                        // 0x01FF extends to 0xFFFFFFFF, inverts to 0 and becomes 1, which gives
                        // -0.25 after the split below.
                        if ((u32 & 0x100) > 0)
                        {
                            signed = -1;
                            u32 |= 0xFFFFFE00;	// MSB Extended
                            u32 = ~u32;
                            u32 += 1;
                        }

                        // After masking to nine bits, the two low bits are quarters and the rest
                        // are whole units. Example: 0x0065 = 101 gives deci = (101 & 3) * 0.25 =
                        // 0.25 and 101 >> 2 = 25, so temp = 25.25.
                        u32 &= 0x1FF;			// Clear MSB
                        double deci = ((u32) & 0x03) * 0.25;

                        u32 >>= 2;

                        // The sign is applied to the sum of the whole and fractional parts, so a
                        // magnitude of 25.25 with signed = -1 becomes -25.25.
                        temp = signed * (u32 + deci);

                        temp = this.GetTemperatureNewUnit(temp);
                        temp = this.RoundValue(temp, null, RND, 0, 1);

                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.Temperature, temp, m_Settings.GetTempUnitString()));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;


                // TELID412.HT
                case "TELID412.HT sensor_":
                    {
                        // Calibration = none
                        if (_response.Length < 2)
                        {
                            throw new Exception("Wrong length! Should be at least 2");
                        }

                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(1, 1, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;
                        UInt32 u32 = (UInt32)(_response[0] * 256) + _response[1];

                        // Bit 0 of the second byte selects the layout. When it is set, the word is
                        // shifted right by 3 for 13 bits; when clear, by 4 for 12 bits. In both
                        // layouts bit 7 of the first byte is the sign, and each count is 0.0625.
                        if ((_response[1] & 0x01) != 0)
                        {
                            // 13 Bit Resolution
                            u32 >>= 3;
                            // For a negative 13-bit value, the sign sits in bit 12 after the
                            // shift, so the low 12 bits minus 4096 give the signed count. Example:
                            // 0xFFF9 shifts to 0x1FFF, masks to 4095, and 4095 - 4096 = -1, or
                            // -0.0625. A positive 0x0C81 shifts to 400, or 25.0.
                            if ((_response[0] & 0x80) != 0)
                            {
                                // negative
                                u32 &= 0x0FFF;
                                temp = ((int)u32 - 4096) * 0.0625;
                            }
                            else
                            {
                                temp = u32 * 0.0625;
                            }
                        }
                        else
                        {
                            // 12 Bit Resolution
                            u32 >>= 4;
                            // For 12 bits, the sign sits in bit 11 after the shift. Example:
                            // 0xFFF0 shifts to 0xFFF and masks to 0x7FF = 2047, and 2047 - 2048 =
                            // -1, or -0.0625. A positive 0x1900 shifts to 400, or 25.0.
                            if ((_response[0] & 0x80) != 0)
                            {
                                // negative
                                u32 &= 0x07FF;
                                temp = ((int)u32 - 2048) * 0.0625;
                            }
                            else
                            {
                                temp = u32 * 0.0625;
                            }
                        }

                        temp = this.GetTemperatureNewUnit(temp);
                        temp = this.RoundValue(temp, null, RND, 0, 1);

                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.Temperature, temp, m_Settings.GetTempUnitString()));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID412.HT 02
                case "TELID412.HT 02 sensor_":
                    {
                        // Calibration = none
                        if (_response.Length < 6)
                        {
                            throw new Exception("Wrong length! Should be at least 6");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));
                        // The first two bytes must be exactly 0x01 and 0xFB. Any other pair ends
                        // the call with no output, and this test runs before the control check, so
                        // it applies even when no control matches.
                        if (_response[0] != 0x01 || _response[1] != 0xfb) return;

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(1, 2, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;

                        // extract value as 16bit signed
                        Int16 int16_val = (Int16)(_response[2] * 256 + _response[3]);
                        if (int16_val == 0) return;	// no valid measurement

                        // remove unused bits
                        int16_val >>= 2;

                        temp = int16_val * 0.03125;

                        // temperature to new unit
                        temp = this.GetTemperatureNewUnit(temp);

                        temp = this.RoundValue(temp, null, RND, 0, 1);

                        // add and show the currently measured value
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.Temperature, temp, m_Settings.GetTempUnitString()));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID432.strip
                case "TELID432.strip sensor_":
                    {
                        // Calibration = none
                        if (_response.Length != 4)
                        {
                            Tracer.WriteLine("Wrong Bytes Length! Should be 4 Bytes.");
                        }

                        // no valid reading is signaled if 8 of 11 SDA0 High
                        if ((_response[3] & 0x08) == 0)
                        {
                            temp = _response[2];
                        }
                        else
                        {
                            temp = 0xFF;
                        }

                        // The control check comes after decoding here, so the byte tests above run
                        // even for a tag with no control.
                        if (hostControl == null) return;

                        // add and show the currently measured value
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.HumidityIndex, temp, ""));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();
                    }
                    break;

                // TELID473.R1
                case "TELID473.R1 sensor_":
                    {
                        // Calibration = none
                        if (_response.Length < 1)
                        {
                            throw new Exception("Wrong length! Should be at least 1");
                        }

                        if (hostControl == null) return;
                        // change the displayed value
                        if ((_response[0] & 0x80) != 0)
                            temp = 1;
                        else
                            temp = 0;

                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.IO, temp, ""));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();
                    }
                    break;

                // TELID412.Rfmicron
                case "TELID412.Rfmicron sensor_":
                    {
                        // Calibration = exists
                        if (_response.Length < 2)
                        {
                            throw new Exception("Wrong length! Should be at least 2");
                        }

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(1, 0, hostControl?.TELID_DIN_ProductInfo);
                        // This formula needs calibration points stored on the control. Without a
                        // control or without calibration the branch returns after the length check
                        // and shows nothing.
                        if (hostControl == null || hostControl.Calibration == null)
                        {
                            return;
                        }

                        // get output code
                        int code;

                        // The response length chooses the layout. With more than two bytes, byte 0
                        // is a quality byte and bytes 2..3 hold the code. With exactly two bytes,
                        // bytes 0..1 hold the code.
                        if (_response.Length > 2)
                        {
                            // Extended UHF11 sensor: Byte 1 for checking the quality, Byte 3-4 for output code
                            if (Platform.IsMSSComputer)
                            {
                                hostControl.Set_RFmicron_DataQuality(_response[0]);
                            }
                            code = (_response[2] * 256 + _response[3]);
                        }
                        else
                        {
                            // UHF10 sensor
                            code = (_response[0] * 256 + _response[1]);
                        }
                        // A code of 0 is taken as no reading, and the branch returns before the
                        // calibration is touched.
                        if (code == 0) return;

                        // linear calibration curve
                        T412RfMicronCalibrationValues CAL = hostControl.Calibration as T412RfMicronCalibrationValues;
                        temp = CAL.TEMP2 - CAL.TEMP1;
                        temp /= CAL.CODE2 - CAL.CODE1;
                        temp *= (code - CAL.CODE1);
                        temp += CAL.TEMP1;
                        temp -= 800.0;
                        temp /= 10.0;

                        temp = this.GetTemperatureNewUnit(temp);
                        temp = this.RoundValue(temp, null, RND, 0, 1);

                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.Temperature, temp, m_Settings.GetTempUnitString()));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();
                    }
                    break;

                // TELID451
                case "TELID451 sensor_":
                    {
                        // Calibration = exists
                        if (_response.Length < 4)
                        {
                            throw new Exception("Wrong length! Should be at least 4");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(5, 0, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;

                        // extract value as 16bit signed
                        Int16 int16_val = (Int16)(_response[0] * 256 + _response[1]);
                        if (int16_val == 0) return; // no valid measurement

                        // remove unused bits
                        int16_val >>= 2;
                        int16_val &= 0x0FFF; // two's complement to negative numbers

                        temp = int16_val * (1.8 / Math.Pow(2, 12));
                        // Voltage is only rounded. No unit conversion follows, and the unit text
                        // is always volts.
                        temp = this.RoundValue(temp, null, RND, 0, 2);

                        // add and show the currently measured value
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.ElecVoltage, temp, UnitStrings.GetUnitString(Units.EV_Volts)));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID412+Fuji
                case "TELID412+Fuji sensor_":
                    {
                        // Calibration = none
                        if (_response.Length < 4)
                        {
                            throw new Exception("Wrong length! Should be at least 4");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // Bytes 2..3 carry the reading, and bytes 0..1 are only traced. Both bytes
                        // zero is rejected before the rounding options are fetched.
                        if (_response[2] == 0 && _response[3] == 0)
                        {
                            return; // no valid measure
                        }

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(1, 2, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;

                        // extract value as 16bit signed
                        Int16 int16_val = (Int16)(_response[2] * 256 + _response[3]);
                        if (int16_val == 0) return;	// no valid measurement

                        // remove unused bits
                        int16_val >>= 3;
                        temp = int16_val * 0.0625;

                        // temperature to new unit
                        temp = this.GetTemperatureNewUnit(temp);

                        temp = this.RoundValue(temp, null, RND, 0, 1);

                        // add and show the currently measured value
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.Temperature, temp, m_Settings.GetTempUnitString()));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();
                    }
                    break;

                // TELID412+Rocky100+TMP121
                case "TELID412+Rocky100+TMP121 sensor_":
                // TELID412.R
                case "TELID412.R sensor_":
                    {
                        // Calibration = none
                        if (_response.Length < 4)
                        {
                            throw new Exception("Wrong length! Should be at least 4");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // Bytes 2..3 both 0x00 or both 0xFF are rejected as no reading. A mixed
                        // pair such as 0xFF00 passes and is decoded as a negative value.
                        if (_response[2] == 0 && _response[3] == 0 ||
                            _response[2] == 0xFF && _response[3] == 0xFF)
                        {
                            return; // no valid measure
                        }

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(1, 2, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;

                        // The two raw bytes are shown on the control as four hex digits, for
                        // example "0C80". Any exception thrown while setting this text is
                        // swallowed, so the measurement below is still added.
                        try
                        {
                            hostControl.SetNewTextRocky(string.Format("{0:X2}{1:X2}", _response[2], _response[3]));
                        }
                        catch
                        { }


                        // extract value as 16bit signed
                        Int16 int16_val = (Int16)(_response[2] * 256 + _response[3]);
                        if (int16_val == 0) return;	// no valid measurement

                        // remove unused bits
                        int16_val >>= 3;
                        // Same conversion as the branch above: the arithmetic shift by 3 gives
                        // 0.0625 steps, so 0x0C80 shows as 25.0 before the unit change.
                        temp = int16_val * 0.0625;

                        // temperature to new unit
                        temp = this.GetTemperatureNewUnit(temp);

                        temp = this.RoundValue(temp, null, RND, 0, 1);

                        // add and show the currently measured value
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.Temperature, temp, m_Settings.GetTempUnitString()));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID452.R
                case "TELID452.R sensor_":
                // TELID412+Rocky100+ADS1118
                case "TELID412+Rocky100+ADS1118 sensor_":
                    {
                        // Calibration = none
                        if (_response.Length < 4)
                        {
                            throw new Exception("Wrong length! Should be at least 4");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        if (_response[2] == 0 && _response[3] == 0 ||
                            _response[2] == 0xFF && _response[3] == 0xFF)
                        {
                            return; // no valid measure
                        }

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(5, 2, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;

                        try
                        {
                            hostControl.SetNewTextRocky(string.Format("{0:X2}{1:X2}", _response[2], _response[3]));
                        }
                        catch
                        { }


                        // Bytes 2..3 are read as signed 16-bit and divided by 2048, with no shift.
                        // 0x1000 = 4096 gives 2.0 V and 0xF000 = -4096 gives -2.0 V. No unit
                        // conversion is applied.
                        temp = (Int16)(_response[2] * 256 + _response[3]) / 2048.0;

                        temp = this.RoundValue(temp, null, RND, 0, 4);

                        // add and show the currently measured value
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.ElecVoltage, temp, UnitStrings.GetUnitString(Units.EV_Volts)));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();
                    }
                    break;

                // TELID452.R.T-ADC
                case "TELID452.R.T-ADC sensor_":
                    {
                        // Calibration = none
                        if (_response.Length < 12)
                        {
                            throw new Exception("Wrong length! Should be at least 12");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // concatenate high and low byte components
                        if (_response[10] == 0 && _response[11] == 0 ||
                            _response[10] == 0xFF && _response[11] == 0xFF)
                        {
                            return; // no valid measure
                        }

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(5, 2, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;

                        // two 16bit signed ints, first is ADC value, second is NTC value
                        Int32 tempVal = _response[10] * 256 + _response[11];
                        if (tempVal == 0) return;	// no valid measurement

                        // The sign is applied by hand: the low 15 bits are kept and 32768 is
                        // subtracted when bit 15 is set, which gives the same value as an Int16
                        // cast. Example: 0xF000 keeps 0x7000 = 28672, minus 32768 is -4096, and
                        // divided by 2048 that is -2.0 V.
                        tempVal &= 0x7fff; // two's complement for negative numbers

                        // extract signed bit (first bit of high byte)
                        if ((_response[10] & 0x80) != 0)
                        {										// Check if bit 15 is SET
                            tempVal -= 32768;						// 16 Bit 2s COMPLEMENT
                        }
                        // conversion to Volts
                        temp = tempVal / 2048.0;

                        // round to unitNtc (Hex part)
                        temp = this.RoundValue(temp, null, RND, 0, 1);

                        // create measurement needed for sending to UI
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.ElecVoltage, temp, UnitStrings.GetUnitString(Units.EV_Volts)),
                                new SensorValue(PhysicalSizes.Temperature, double.NaN, m_Settings.GetTempUnitString()));
                        // The measurement always has two values, voltage first and temperature
                        // second. The value this operation does not measure is NaN. The sibling
                        // temperature branch below fills the other slot and leaves voltage as NaN.
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID452.R.T-Temp
                case "TELID452.R.T-Temp sensor_":
                    {
                        // Calibration = none
                        if (_response.Length < 12)
                        {
                            throw new Exception("Wrong length! Should be at least 12");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // ADC conversion complete?
                        if (_response[8] != 0x01 || _response[9] != 0xfb) return;

                        // concatenate high and low byte components
                        if (_response[10] == 0 && _response[11] == 0 ||
                            _response[10] == 0xFF && _response[11] == 0xFF)
                        {
                            return; // no valid measure
                        }

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(5, 2, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;

                        // extract signed 12Bit channel from Two's complement
                        Int16 int16_val = (Int16)(_response[10] * 256 + _response[11]);
                        if (int16_val == 0) return;	// no valid measurement

                        // The arithmetic shift keeps the sign. After the 13-bit mask, the sign is
                        // put back by subtracting 8192 when bit 15 of the word was set. Example:
                        // 0xFF80 = -128 shifts to -32, masks to 0x1FE0 = 8160, and 8160 - 8192 =
                        // -32, times 0.03125 is -1.0. 0x0C80 gives 800, or 25.0.
                        int16_val >>= 2;
                        int16_val &= 0x1FFF;	// two's complement to negative numbers

                        if ((_response[10] & 0x80) != 0)
                        { 
                            // Check if bit 15 is SET
                            int16_val -= 8192;
                        }
                        temp = int16_val * 0.03125;

                        // temperature to new unit
                        temp = this.GetTemperatureNewUnit(temp);

                        temp = this.RoundValue(temp, null, RND, 0, 1);

                        // add and show the currently measured value
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.ElecVoltage, double.NaN, UnitStrings.GetUnitString(Units.EV_Volts)),
                                new SensorValue(PhysicalSizes.Temperature, temp, m_Settings.GetTempUnitString()));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID412+Rocky100+BME280
                case "TELID412+Rocky100+BME280 sensor_":
                    {
                        // Calibration = exists
                        if (_response.Length < 10)
                        {
                            throw new Exception("Wrong length! Should be at least 10");
                        }
                        // Only when all three bytes 6..8 are zero, or all are 0xFF, is the read
                        // dropped. A single zero or 0xFF byte among them is still accepted.
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // concatenate high and low byte components
                        if (_response[6] == 0 && _response[7] == 0 && _response[8] == 0 ||
                            _response[6] == 0xFF && _response[7] == 0xFF && _response[8] == 0xFF)
                        {
                            return; // no valid measure
                        }

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(9, 2, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;

                        try
                        {
                            hostControl.SetNewTextRocky(string.Format("{0:X2}{1:X2}{2:X2}",
                                _response[6], _response[7], _response[8]));
                        }
                        catch
                        { }


                        // Bytes 6..8 form a 24-bit unsigned value, for example 0x01 0x02 0x03
                        // gives 66051. It is shown without scaling or unit, as an unknown
                        // quantity, only rounded.
                        int tempVal = _response[6] * 65536 + _response[7] * 256 + _response[8];
                        if (tempVal == 0) return;	// no valid measure

                        temp = tempVal;

                        // round to unitNtc (Hex part)
                        temp = this.RoundValue(temp, null, RND, 0, 1);

                        // create measurement needed for sending to UI
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.UNKNOWN, temp, ""));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();
                    }
                    break;

                // TELID482.R
                case "TELID482.R sensor_":
                // TELID412+Rocky100+ADXL362
                case "TELID412+Rocky100+ADXL362 sensor_":
                    {
                        // The whole branch runs inside a try block whose catch only traces the
                        // message and stack trace. Unlike every other branch, a short response or
                        // any other exception here never reaches the caller.
                        try
                        {
                            // Calibration = exists
                            if (_response.Length < 8)
                            {
                                throw new Exception("Wrong length! Should be at least 8");
                            }
                            Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                            // concatenate high and low byte components
                            if (_response[4] == 0 && _response[5] == 0 && _response[6] == 0 ||
                                _response[4] == 0xFF && _response[5] == 0xFF && _response[6] == 0xFF ||
                                _response[7] != 0x40)
                            {
                                // Bytes 4..6 all zero or all 0xFF, or byte 7 being anything other
                                // than 0x40, end the branch with no output.
                                return; // no valid measure
                            }

                            // get options for rounding
                            DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(1, 2, hostControl?.TELID_DIN_ProductInfo);
                            // With no control the branch simply skips its output; there is no
                            // early return as in the other branches.
                            if (hostControl != null)
                            {
                                try
                                {
                                    hostControl.SetNewTextRocky(string.Format("{0:X2}{1:X2}{2:X2}",
                                        _response[4], _response[5], _response[6]));
                                }
                                catch { }

                                SensorMeasurement measurementAcc
                                    = null;

                                // calculate for all ac values
                                for (int i = 0; i < 3; i++)
                                {

                                    // Each of bytes 4, 5 and 6 is a signed 8-bit count. With bit 7
                                    // set, (b & 0x7F) - 128 equals its two's-complement value.
                                    // Each count is 16/1000 g. Example: 0x3F = 63 gives 1.008 g,
                                    // and 0xC1 gives 65 - 128 = -63, or -1.008 g.
                                    if ((_response[i + 4] & 0x80) != 0)
                                    {
                                        temp = ((_response[i + 4] & 0x7F) - 128) * 16;
                                    }
                                    else
                                    {
                                        temp = _response[i + 4] * 16;
                                    }
                                    temp /= 1000.0;

                                    // The loop index 0..2 goes in the fourth argument, where
                                    // branches with a single value pass 0.
                                    temp = this.RoundValue(temp, null, RND, i, 1);

                                    // show values for each measurement value
                                    if (measurementAcc == null)
                                    {
                                        // The first axis creates the measurement and the next two
                                        // are appended to its Values. The list therefore keeps the
                                        // order of bytes 4, 5 and 6, and the measurement is never
                                        // null when it is added.
                                        measurementAcc
                                            = new SensorMeasurement(
                                                new SensorValue(PhysicalSizes.Acceleration, temp, UnitStrings.GetUnitString(Units.Acc_g)));
                                    }
                                    else
                                        measurementAcc.Values.Add(
                                            new SensorValue(PhysicalSizes.Acceleration, temp, UnitStrings.GetUnitString(Units.Acc_g)));


                                }

                                hostControl.AddNewSensorMeasurement(measurementAcc, antennaPort, this.m_beepEnabled);
                                this.TracerLogResults(measurementAcc);
                                this.StartValueLEDStoryboard();

                            }
                        }
                        catch (Exception exc)
                        {
                            Tracer.WriteLine(exc.Message);
                            Tracer.WriteLine(exc.StackTrace);
                        }
                    }
                    break;

                // TELID432.R
                case "TELID432.R sensor_": // reminder: UID not unique for SW types
                // TELID442.R
                case "TELID442.R sensor_":
                // TELID492.R
                case "TELID492.R sensor_":
                    {
                        // Calibration = none
                        if (_response.Length < 11)
                        {
                            throw new Exception("Wrong length! Should be at least 10");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // concatenate high and low byte components
                        if (_response[3] == 0 && _response[4] == 0 ||
                            _response[3] == 0xFF && _response[4] == 0xFF)
                        {
                            return; // no valid measure
                        }
                        // For any product code other than 'C', the pair 0x80 0x00 in bytes 3..4 is
                        // also dropped with no output. Code 'C' accepts that pair.
                        if ( (uid.ProductCode != 'C') && (_response[3] == 0x80 && _response[4] == 0x00))
                        {
                            return;// sid == 0x80 is for TELID432.R errata IC if acc signal is sent
                        }
                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(9, 2, hostControl?.TELID_DIN_ProductInfo);
                        // Calibration must exist and be a BME280CalibrationValues; any other type
                        // ends the call quietly. IsValid being false does the same just below.
                        if (hostControl == null || hostControl.Calibration == null
                            || !(hostControl.Calibration is BME280CalibrationValues)) return;
                        BME280CalibrationValues CAL = hostControl.Calibration as BME280CalibrationValues;

                        if (!CAL.IsValid)
                        {
                            return; // no valid measure
                        }

                        // get raw temperature probe
                        double var1, per1;
                        // The raw temperature has 20 bits: bytes 6 and 7 plus the high nibble of
                        // byte 8, shifted right by 4. Example: 0x80 0x00 0x0F gives (0x800000 +
                        // 0x00) >> 4 = 524288; the low nibble 0xF is dropped by the mask.
                        double tempVal
                            = (_response[6] * 65536 + _response[7] * 256 + (_response[8] & 0xF0)) >> 4;

                        // calculate fine resolution temperature (i.e., LSB "5120" = 1 degree Celsius)
                        var1 = (tempVal / 16384.0 - CAL.dig_T1 / 1024.0) * CAL.dig_T2;
                        per1 = (tempVal / 131072.0 - CAL.dig_T1 / 8192.0) * (tempVal / 131072.0 - CAL.dig_T1 / 8192.0) * CAL.dig_T3;

                        // The compensated value is truncated to int and kept in fineResoT because
                        // both the pressure and humidity formulas below start from it. The
                        // temperature is fineResoT / 5120, so 128000 gives 25.0.
                        int fineResoT = (int)(var1 + per1);
                        temp = fineResoT / 5120.0;

                        // get raw pressure probe
                        double var2, var3;
                        // tempVal is reused, now for the 20-bit raw pressure from bytes 3 and 4
                        // and the high nibble of byte 5. The temperature raw value is no longer
                        // needed at this point.
                        tempVal
                            = (_response[3] * 65536 + _response[4] * 256 + (_response[5] & 0xF0)) >> 4;

                        // calculate pressure in Pa, then convert to mbar (hPa)
                        var1 = fineResoT / 2.0 - 64000.0;
                        var2 = var1 * var1 * CAL.dig_P6 / 32768.0;
                        var2 += var1 * CAL.dig_P5 * 2.0;
                        var2 = var2 / 4.0 + CAL.dig_P4 * 65536.0;
                        var1 = (CAL.dig_P3 * var1 * var1 / 524288.0 +
                                CAL.dig_P2 * var1) / 524288.0;
                        var1 = (1.0 + var1 / 32768.0) * CAL.dig_P1;
                        // var1 is the divisor in the next steps. A zero here ends the call with no
                        // output instead of dividing by zero.
                        if (var1 == 0)
                        {
                            return; // no valid measure
                        }
                        // The pressure goes into var3 in steps: first the raw value is turned
                        // around against 1048576 and scaled, then the second-order terms with
                        // dig_P7..dig_P9 are added. Its final value is divided by 100 before unit
                        // conversion below.
                        var3 = 1048576.0 - tempVal;
                        var3 = (var3 - var2 / 4096.0) * 6250.0 / var1;
                        var1 = CAL.dig_P9 * var3 * var3 / 2147483648.0;
                        var2 = var3 * CAL.dig_P8 / 32768.0;
                        var3 += (var1 + var2 + CAL.dig_P7) / 16.0;

                        // calculate humidity
                        per1 = tempVal = _response[9] * 256 + _response[10];
                        var2 = fineResoT - 76800.0;
                        per1 = (per1 - (CAL.dig_H4 * 64.0 + CAL.dig_H5 / 16384.0 * var2)) *
                               (CAL.dig_H2 / 65536.0 *
                                (1.0 + CAL.dig_H6 / 67108864.0 * var2 *
                                 (1.0 + CAL.dig_H3 / 67108864.0 * var2)));

                        per1 = per1 * (1.0 - CAL.dig_H1 * per1 / 524288.0);
                        // The result is clamped to 0..100, so the reported relative humidity never
                        // shows below 0 or above 100 percent.
                        if (per1 > 100)
                            per1 = 100.0;
                        if (per1 < 0)
                            per1 = 0.0;

                        // Only temp is converted to the configured unit. Pressure and humidity
                        // were already computed from fineResoT, which this conversion does not
                        // change.
                        temp = this.GetTemperatureNewUnit(temp);

                        // ProductCode chooses which values are reported: 'L' gives temperature,
                        // humidity and pressure; 'C' gives temperature and humidity; 'D' gives
                        // pressure then temperature. Any other code adds no measurement, yet the
                        // LED storyboard below still starts.
                        if (uid.ProductCode == 'L')
                        {
                            // add and show the currently measured value
                            temp = RoundValue(temp, null, RND, 0, 1);
                            per1 = RoundValue(per1, null, RND, 1, 0);
                            // The pressure is divided by 100 and passed to GetPressureNewUnit
                            // together with RND and an index, 2 here and 1 in the 'D' case. The
                            // call's result replaces var3 and is what is shown.
                            var3 = this.GetPressureNewUnit(var3 / 100, null, RND, 2);

                            SensorMeasurement measurement
                                = new SensorMeasurement(
                                    new SensorValue(PhysicalSizes.Temperature, temp, m_Settings.GetTempUnitString()),
                                    new SensorValue(PhysicalSizes.RelativeHumidity, per1, UnitStrings.GetUnitString(Units.RH_Percentage)),
                                    new SensorValue(PhysicalSizes.AirPressure, var3, m_Settings.GetPressureUnitString()));
                            hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                            this.TracerLogResults(measurement);
                        }
                        if (uid.ProductCode == 'C')
                        {
                            temp = RoundValue(temp, null, RND, 0, 1);
                            per1 = RoundValue(per1, null, RND, 1, 0);

                            SensorMeasurement measurement
                                = new SensorMeasurement(
                                    new SensorValue(PhysicalSizes.Temperature, temp, m_Settings.GetTempUnitString()),
                                    new SensorValue(PhysicalSizes.RelativeHumidity, per1, UnitStrings.GetUnitString(Units.RH_Percentage)));
                            hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                            this.TracerLogResults(measurement);
                        }
                        if (uid.ProductCode == 'D')
                        {
                            // add and show the currently measured value
                            var3 = this.GetPressureNewUnit(var3 / 100, null, RND, 1);
                            temp = RoundValue(temp, null, RND, 0, 1);

                            SensorMeasurement measurement
                                = new SensorMeasurement(
                                    new SensorValue(PhysicalSizes.AirPressure, var3, m_Settings.GetPressureUnitString()),
                                    new SensorValue(PhysicalSizes.Temperature, temp, m_Settings.GetTempUnitString()));
                            hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                            this.TracerLogResults(measurement);
                        }
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID422.R.l
                case "TELID422.R.l sensor_":
                    {
                        // Calibration = exists
                        if (_response.Length < 12)
                        {
                            throw new Exception("Wrong length! Should be at least 12");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // concatenate high and low byte components
                        if (_response[10] == 0 && _response[11] == 0 ||
                            _response[10] == 0xFF && _response[11] == 0xFF)
                        {
                            return; // no valid measure
                        }

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(2, 1, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;

                        try
                        {
                            hostControl.SetNewTextRocky(string.Format("{0:X2}{1:X2}",
                                _response[10], _response[11]));
                        }
                        catch
                        { }

                        // extract value as 16bit signed
                        temp
                            = (Int16)(_response[10] * 256 + _response[11]) *
                              (2.048 / Math.Pow(2, 16));
                        // Bytes 10..11 are read as signed 16-bit and times 2.048 / 65536 give
                        // volts; this line then multiplies by 100000. Example: 0x0100 = 256 gives
                        // 0.008 V and 800 lux. A negative word yields a negative value here, with
                        // no clamp.
                        temp = (temp * Math.Pow(10, 6)) / 10;	// convert from V to Lux

                        temp = this.RoundValue(temp, null, RND, 0, 0);

                        // add and show the currently measured values
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.LightIntensity, temp, UnitStrings.GetUnitString(Units.LI_lux)));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID422.R.uv
                case "TELID422.R.uv sensor_":
                    {
                        // Calibration = exists
                        if (_response.Length < 12)
                        {
                            throw new Exception("Wrong length! Should be at least 12");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // concatenate high and low byte components
                        if (_response[10] == 0 && _response[11] == 0 ||
                            _response[10] == 0xFF && _response[11] == 0xFF)
                        {
                            return; // no valid measure
                        }

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(2, 2, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;

                        try
                        {
                            hostControl.SetNewTextRocky(string.Format("{0:X2}{1:X2}",
                                _response[10], _response[11]));
                        }
                        catch
                        { }

                        // extract value as 16bit signed
                        temp
                            = (Int16)(_response[10] * 256 + _response[11]) *
                              (2.048 / Math.Pow(2, 16));
                        // Volts times 1000, minus 261, divided by 51, and results below zero are
                        // set to 0. Example: 0x4000 = 16384 gives 0.512 V, and (512 - 261) / 51 is
                        // about 4.92. 0x2000 gives 0.256 V and a negative result, shown as 0.
                        temp = ((temp * Math.Pow(10, 3)) - 261) / 51; // convert from V to UVI
                        if (temp < 0) temp = 0;

                        temp = this.RoundValue(temp, null, RND, 0, 1);

                        // add and show the currently measured values
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.UVindex, temp, UnitStrings.GetUnitString(Units.UV_UVI)));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID422.R.l.uv LUX
                case "TELID422.R.l.uv LUX sensor_":
                    {
                        // Calibration = exists
                        if (_response.Length < 12)
                        {
                            throw new Exception("Wrong length! Should be at least 12");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // concatenate high and low byte components
                        if (_response[10] == 0 && _response[11] == 0 ||
                            _response[10] == 0xFF && _response[11] == 0xFF)
                        {
                            return; // no valid measure
                        }

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(2, 1, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;

                        try
                        {
                            hostControl.SetNewTextRocky(string.Format("{0:X2}{1:X2}",
                                _response[10], _response[11]));
                        }
                        catch
                        { }

                        // extract value as 16bit signed
                        temp
                            = (Int16)(_response[10] * 256 + _response[11]) *
                              (2.048 / Math.Pow(2, 16));
                        temp = (temp * Math.Pow(10, 6)) / 10;	// convert from V to Lux

                        temp = this.RoundValue(temp, null, RND, 0, 0);

                        // add and show the currently measured values
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.LightIntensity, temp, UnitStrings.GetUnitString(Units.LI_lux)),
                                new SensorValue(PhysicalSizes.UVindex, double.NaN, UnitStrings.GetUnitString(Units.UV_UVI)));
                        // Light intensity fills the first slot and the UV slot holds NaN. The UVI
                        // branch below uses the same two slots the other way round.
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID422.R.l.uv UVI
                case "TELID422.R.l.uv UVI sensor_":
                    {
                        // Calibration = exists
                        if (_response.Length < 12)
                        {
                            throw new Exception("Wrong length! Should be at least 12");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // concatenate high and low byte components
                        if (_response[10] == 0 && _response[11] == 0 ||
                            _response[10] == 0xFF && _response[11] == 0xFF)
                        {
                            return; // no valid measure
                        }

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(2, 2, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;

                        try
                        {
                            hostControl.SetNewTextRocky(string.Format("{0:X2}{1:X2}",
                                _response[10], _response[11]));
                        }
                        catch
                        { }

                        // extract value as 16bit signed
                        temp
                            = (Int16)(_response[10] * 256 + _response[11]) *
                              (2.048 / Math.Pow(2, 16));
                        // The same volts-to-index formula and clamp as the single UV branch: a
                        // word of 0x4000 again gives about 4.92.
                        temp = ((temp * Math.Pow(10, 3)) - 261) / 51; // convert from V to UVI
                        if (temp < 0) temp = 0;

                        temp = this.RoundValue(temp, null, RND, 0, 1);

                        // add and show the currently measured values
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.LightIntensity, double.NaN, UnitStrings.GetUnitString(Units.LI_lux)),
                                new SensorValue(PhysicalSizes.UVindex, temp, UnitStrings.GetUnitString(Units.UV_UVI)));
                        // The light slot holds NaN, so the control receives a measurement of the
                        // same shape as the LUX branch, with only the UV value filled.
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID451.CiS
                case "TELID451.CiS sensor_":
                    {
                        // Calibration = none
                        if (_response.Length < 6)
                        {
                            throw new Exception("Wrong length! Should be at least 6");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // concatenate high and low byte components
                        if ((_response[2] & 0x20) == 0 ||
                            (_response[4] & 0x20) == 0)
                        {
                            // Bit 5 must be set in both byte 2 and byte 4. If either is clear the
                            // read is dropped before any rounding options are fetched.
                            return; // no valid measure
                        }

                        // Offset and Gain
                        int int16_offset
                            = (int)Math.Pow(2, ((_response[2] & 0xC0) >> 6));
                        // The top two bits of bytes 2 and 4 choose divisors 2^0..2^3, so 1, 2, 4
                        // or 8, for int16_offset and int16_gain respectively. Example: 0x61 has
                        // top bits 01, which gives 2.
                        int int16_gain
                            = (int)Math.Pow(2, ((_response[4] & 0xC0) >> 6));

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(5, 3, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null) return;

                        // extract value as 16bit signed
                        int int16_SecStateVal
                            = ((_response[2] * 256 + _response[3]) & 0x03FF) / int16_offset;
                        // Each value is the low 10 bits of its word, integer-divided by its
                        // divisor. Example: bytes 2..3 = 0x21 0xF4 give 0x1F4 = 500 with divisor
                        // 1, and bytes 4..5 = 0x22 0x58 give 0x258 = 600. The temperature is then
                        // -0.645 * 600 + 390 = 3.0.
                        int int16_InputStateValue
                            = ((_response[4] * 256 + _response[5]) & 0x03FF) / int16_gain;

                        double temperature
                            = -0.645 * int16_InputStateValue + 390.0;

                        temperature = this.RoundValue(temperature, null, RND, 0, 1);
                        // Rounding happens before the range tests, so the limits apply to the
                        // rounded temperature. A first value outside 100..1000, or a temperature
                        // below -50 or above 200, throws ArgumentOutOfRangeException to the caller
                        // instead of being shown. With bytes 4..5 = 0x22 0x0A the count is 10, the
                        // temperature is 383.55, and the call throws.
                        if (int16_SecStateVal < 100)
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                        if (int16_SecStateVal > 1000)
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                        if (int16_SecStateVal == 0)
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                        if (temperature < -50)
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                        if (temperature > 200)
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                        // The temperature carries a fixed Celsius unit and skips
                        // GetTemperatureNewUnit, so the user's unit setting does not apply here.
                        // The first value is shown as a bare count.
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.UNKNOWN, int16_SecStateVal, ""),
                                new SensorValue(PhysicalSizes.Temperature, temperature, UnitStrings.GetUnitString(Units.Temp_GradCelsius)));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID44x sensorT
                case "TELID44x sensorT_":
                    {
                        // Temperature
                        if (_response.Length < 5)
                        {
                            throw new Exception("Wrong length! Should be at least 5");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // backup temp bytes
                        if (hostControl == null) return;
                        // No measurement is made. The first three response bytes are copied into a
                        // fresh array on the control, replacing any earlier copy, for the next
                        // pressure operation to use. Without a control the bytes are dropped.
                        hostControl.T44x_TempBytes = new byte[3];
                        Array.Copy(_response, hostControl.T44x_TempBytes, 3);
                    }
                    break;

                // TELID44x sensorP-02BA
                case "TELID44x sensorP-02BA_":
                    {
                        // Calibration = exists

                        if (_response.Length < 5)
                        {
                            throw new Exception("Wrong length! Should be at least 5");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // When a control exists but has no stored temperature bytes yet, this
                        // throws. With no control the check is skipped and the branch returns just
                        // below.
                        if (hostControl != null && hostControl.T44x_TempBytes == null)
                        {
                            throw new Exception("Temp bytes not read!");
                        }

                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(4, 0, hostControl?.TELID_DIN_ProductInfo);

                        // Calibration must be MSxxxx_CalibrationValues with IsValid true;
                        // otherwise nothing is shown.
                        if (hostControl == null || !(hostControl.Calibration is MSxxxx_CalibrationValues))
                        {
                            return;
                        }
                        MSxxxx_CalibrationValues cal = hostControl.Calibration as MSxxxx_CalibrationValues;

                        // fast accessor
                        if (!cal.IsValid)
                        {
                            return; // no valid measure
                        }

                        // get raw temperature probe
                        uint tempVal = (uint)(hostControl.T44x_TempBytes[0] * 65536) +
                                    (uint)(hostControl.T44x_TempBytes[1] * 256) +
                                    (uint)(hostControl.T44x_TempBytes[2]);

                        // calculate temperature / pressure
                        int temperature, pressure;
                        // The 24-bit value of this response minus C5 * 256 gives var1. The
                        // temperature is 2000 + var1 * C6 / 2^23, in hundredths, truncated to int.
                        // Example: raw 7700000, C5 30000 and C6 28000 give var1 20000 and 2000 +
                        // 66.76, truncated to 2066, or 20.66.
                        int var1 = (int)((uint)(_response[0] * 65536 + _response[1] * 256 + _response[2]) - cal.C5 * Math.Pow(2, 8));
                        temperature
                            = (int)(2000 + (var1 * (cal.C6 / Math.Pow(2, 23))));

                        // off and sens are built from calibration values plus var1 scaled by this
                        // variant's powers of two: C2 * 2^17 and C4 / 2^6, then C1 * 2^16 and C3 /
                        // 2^7. The other pressure branches use the same shape with different
                        // exponents.
                        long off = cal.C2 * (long)Math.Pow(2, 17) + (long)cal.C4 * var1 / (long)Math.Pow(2, 6);
                        long sens = cal.C1 * (long)Math.Pow(2, 16) + (long)cal.C3 * var1 / (long)Math.Pow(2, 7);
                        int T_i;
                        long off_i, sens_i;
                        // low pressure and temperature corrections
                        if ((temperature / 100) < 20)  // LOW_TEMP B Version < 20 Grad Celsius
                        {
                            // The correction is chosen by integer division of temperature by 100,
                            // which truncates toward zero: 1999 gives 19 and takes this path, 2000
                            // gives 20 and does not. Here T_i = var1^2 / 2^31, off_i = 61 * (t -
                            // 2000)^2 / 16 and sens_i = 2 * (t - 2000)^2. For t = 1500 that is
                            // 953125 and 500000.
                            T_i = (int)(Math.Pow(var1, 2) / Math.Pow(2, 31));
                            off_i = (long)(61 * Math.Pow((temperature - 2000), 2) / Math.Pow(2, 4));
                            sens_i = (long)(2 * Math.Pow((temperature - 2000), 2));

                            if ((temperature / 100) < -15) // very low temperature
                            {
                                // The nested test uses the same truncation: -1599 / 100 is -15 and
                                // is not below -15, while -1600 gives -16 and is. At t = -1600 the
                                // extra terms are 20 * 10000 = 200000 for off_i and 12 * 10000 =
                                // 120000 for sens_i.
                                off_i += (long)(20 * Math.Pow((temperature + 1500), 2));
                                sens_i += (long)(12 * Math.Pow((temperature + 1500), 2));
                            }
                        }
                        else
                        {
                            T_i = 0;
                            off_i = 0;
                            sens_i = 0;
                        }
                        // The corrections are subtracted before either output is computed. When
                        // the temperature test above fails they are all zero and nothing changes.
                        temperature -= T_i;
                        off -= off_i;
                        sens -= sens_i;

                        // values[0] holds pressure and values[1] temperature, in the same order as
                        // the two values in the measurement.
                        double[] values = new double[2];
                        // calculate pressure / temperature
                        values[1] = this.GetTemperatureNewUnit(temperature / 100.0);
                        values[1] = this.RoundValue(values[1], null, RND, 1, 1);

                        // Pressure = (stored value * sens / 2^21 - off) / 2^15, truncated to int.
                        // The three bytes stored by the temperature operation are the value
                        // multiplied by sens here, while the current response fed var1. The result
                        // is divided by 100.0 and given to GetPressureNewUnit, which converts and
                        // rounds it.
                        pressure = (int)((tempVal * sens / Math.Pow(2, 21) - off) /
                                       Math.Pow(2, 15));
                        values[0] = this.GetPressureNewUnit(pressure / 100.0, null, RND, 0);
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.AirPressure, values[0], m_Settings.GetPressureUnitString()),
                                new SensorValue(PhysicalSizes.Temperature, values[1], m_Settings.GetTempUnitString()));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID44x sensorP-05BA
                case "TELID44x sensorP-05BA_":
                    {
                        // Calibration = exists
                        if (_response.Length < 5)
                        {
                            throw new Exception("Wrong length! Should be at least 5");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // The same stored-bytes test as the previous branch: it throws only when a
                        // control exists without them.
                        if (hostControl != null && hostControl.T44x_TempBytes == null)
                        {
                            throw new Exception("Temp bytes not read!");
                        }

                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(4, 0, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null || !(hostControl.Calibration is MSxxxx_CalibrationValues)) return;
                        MSxxxx_CalibrationValues cal = hostControl.Calibration as MSxxxx_CalibrationValues;
                        if (!cal.IsValid)
                        {
                            return; // no valid measure
                        }

                        // get raw temperature probe
                        uint tempVal = (uint)(hostControl.T44x_TempBytes[0] * 65536) +
                                    (uint)(hostControl.T44x_TempBytes[1] * 256) +
                                    (uint)(hostControl.T44x_TempBytes[2]);

                        // calculate temperature / pressure
                        int temperature, pressure;
                        int var1 = (int)((uint)(_response[0] * 65536 + _response[1] * 256 + _response[2]) - cal.C5 * Math.Pow(2, 8));
                        temperature
                            = (int)(2000 + (var1 * (cal.C6 / Math.Pow(2, 23))));

                        // Differs from the previous branch only in its powers of two: off uses C2
                        // * 2^18 and C4 / 2^5, and sens uses C1 * 2^17 and C3 / 2^7. The pressure
                        // is still divided by 100.0.
                        long off = cal.C2 * (long)Math.Pow(2, 18) + (long)cal.C4 * var1 / (long)Math.Pow(2, 5);
                        long sens = cal.C1 * (long)Math.Pow(2, 17) + (long)cal.C3 * var1 / (long)Math.Pow(2, 7);
                        int T_i;
                        long off_i, sens_i;
                        // low pressure and temperature corrections
                        if ((temperature / 100) < 20)  // LOW_TEMP B Version < 20 Grad Celsius
                        {
                            // Below 20 the corrections are var1^2 / 2^33, 3 * (t - 2000)^2 / 8 and
                            // 7 * (t - 2000)^2 / 8. Below -15 only sens_i gains 3 * (t + 1500)^2;
                            // off_i gets no extra term in this branch.
                            T_i = (int)(Math.Pow(var1, 2) / Math.Pow(2, 33));
                            off_i = (long)(3 * Math.Pow((temperature - 2000), 2) / Math.Pow(2, 3));
                            sens_i = (long)(7 * (Math.Pow((temperature - 2000), 2) / Math.Pow(2, 3)));

                            if ((temperature / 100) < -15) // very low temperature
                            {
                                sens_i += (long)(3 * Math.Pow((temperature + 1500), 2));
                            }
                        }
                        else
                        {
                            T_i = 0;
                            off_i = 0;
                            sens_i = 0;
                        }
                        temperature -= T_i;
                        off -= off_i;
                        sens -= sens_i;

                        double[] values = new double[2];
                        // calculate pressure / temperature
                        values[1] = this.GetTemperatureNewUnit(temperature / 100.0);
                        values[1] = this.RoundValue(values[1], null, RND, 1, 1);

                        // The same pressure formula and 2^15 divisor as the previous branch. Only
                        // off and sens differ, so the same raw bytes give a different pressure.
                        pressure = (int)((tempVal * sens / Math.Pow(2, 21) - off) /
                                       Math.Pow(2, 15));
                        values[0] = this.GetPressureNewUnit(pressure / 100.0, null, RND, 0);
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.AirPressure, values[0], m_Settings.GetPressureUnitString()),
                                new SensorValue(PhysicalSizes.Temperature, values[1], m_Settings.GetTempUnitString()));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();


                    }
                    break;

                // TELID44x sensorP-14BA
                case "TELID44x sensorP-14BA_":
                    {
                        // Calibration = exists
                        if (_response.Length < 5)
                        {
                            throw new Exception("Wrong length! Should be at least 5");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // The same stored-bytes test as the branches above.
                        if (hostControl != null && hostControl.T44x_TempBytes == null)
                        {
                            throw new Exception("Temp bytes not read!");
                        }

                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(4, 0, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null || !(hostControl.Calibration is MSxxxx_CalibrationValues))
                        {
                            return;
                        }
                        MSxxxx_CalibrationValues CAL = hostControl.Calibration as MSxxxx_CalibrationValues;

                        // fast accessor
                        if (!CAL.IsValid)
                        {
                            return; // no valid measure
                        }

                        // get raw temperature probe
                        uint tempVal = (uint)(hostControl.T44x_TempBytes[0] * 65536) +
                                    (uint)(hostControl.T44x_TempBytes[1] * 256) +
                                    (uint)(hostControl.T44x_TempBytes[2]);

                        // calculate temperature / pressure
                        int temperature, pressure;
                        int var1 = (int)((uint)(_response[0] * 65536 + _response[1] * 256 + _response[2]) - CAL.C5 * Math.Pow(2, 8));
                        temperature
                            = (int)(2000 + (var1 * (CAL.C6 / Math.Pow(2, 23))));

                        // off uses C2 * 2^16 and C4 / 2^7, and sens uses C1 * 2^15 and C3 / 2^8.
                        // The pressure is divided by 10.0 rather than 100.0 before unit
                        // conversion.
                        long off = CAL.C2 * (long)Math.Pow(2, 16) + (long)CAL.C4 * var1 / (long)Math.Pow(2, 7);
                        long sens = CAL.C1 * (long)Math.Pow(2, 15) + (long)CAL.C3 * var1 / (long)Math.Pow(2, 8);
                        int T_i;
                        long off_i, sens_i;
                        // low pressure and temperature corrections
                        if ((temperature / 100) < 20)  // LOW_TEMP B Version < 20 Grad Celsius
                        {
                            // Below 20: T_i = 3 * var1^2 / 2^33, off_i = 3 * (t - 2000)^2 / 2 and
                            // sens_i = 5 * (t - 2000)^2 / 8. Below -15 the extra terms are 7 * (t
                            // + 1500)^2 for off_i and 4 * (t + 1500)^2 for sens_i.
                            T_i = (int)(3 * (Math.Pow(var1, 2) / Math.Pow(2, 33)));
                            off_i = (long)(3 * Math.Pow((temperature - 2000), 2) / Math.Pow(2, 1));
                            sens_i = (long)(5 * (Math.Pow((temperature - 2000), 2) / Math.Pow(2, 3)));

                            if ((temperature / 100) < -15) // very low temperature
                            {
                                off_i += (long)(7 * Math.Pow((temperature + 1500), 2));
                                sens_i += (long)(4 * Math.Pow((temperature + 1500), 2));
                            }
                        }
                        else
                        {
                            // This variant also corrects at 20 and above: T_i = 7 * var1^2 / 2^37
                            // and off_i = (t - 2000)^2 / 16, with no sensitivity correction. At t
                            // = 2400, off_i = 160000 / 16 = 10000.
                            T_i = (int)(7 * (Math.Pow(var1, 2) / Math.Pow(2, 37)));
                            off_i = (long)(1 * Math.Pow((temperature - 2000), 2) / Math.Pow(2, 4));
                            sens_i = 0;
                        }
                        temperature -= T_i;
                        off -= off_i;
                        sens -= sens_i;

                        double[] values = new double[2];
                        // calculate pressure / temperature
                        values[1] = this.GetTemperatureNewUnit(temperature / 100.0);
                        values[1] = this.RoundValue(values[1], null, RND, 1, 1);

                        pressure = (int)((tempVal * sens / Math.Pow(2, 21) - off) /
                                       Math.Pow(2, 15));
                        values[0] = this.GetPressureNewUnit(pressure / 10.0, null, RND, 0);
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.AirPressure, values[0], m_Settings.GetPressureUnitString()),
                                new SensorValue(PhysicalSizes.Temperature, values[1], m_Settings.GetTempUnitString()));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID44x sensorP-30BA
                case "TELID44x sensorP-30BA_":
                    {
                        // Calibration = exists
                        if (_response.Length < 5)
                        {
                            throw new Exception("Wrong length! Should be at least 5");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // The same stored-bytes test as the branches above.
                        if (hostControl != null && hostControl.T44x_TempBytes == null)
                        {
                            throw new Exception("Temp bytes not read!");
                        }

                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(4, 0, hostControl?.TELID_DIN_ProductInfo);
                        if (hostControl == null || !(hostControl.Calibration is MSxxxx_CalibrationValues))
                        {
                            return;
                        }
                        MSxxxx_CalibrationValues cal = hostControl.Calibration as MSxxxx_CalibrationValues;

                        // fast accessor
                        if (!cal.IsValid)
                        {
                            return; // no valid measure
                        }

                        // get raw temperature probe
                        uint tempVal = (uint)(hostControl.T44x_TempBytes[0] * 65536) +
                                    (uint)(hostControl.T44x_TempBytes[1] * 256) +
                                    (uint)(hostControl.T44x_TempBytes[2]);

                        // calculate temperature / pressure
                        int temperature, pressure;
                        int var1 = (int)((uint)(_response[0] * 65536 + _response[1] * 256 + _response[2]) - cal.C5 * Math.Pow(2, 8));
                        temperature
                            = (int)(2000 + (var1 * (cal.C6 / Math.Pow(2, 23))));

                        // off, sens and both correction blocks match the previous branch term for
                        // term. Only the final pressure divisor differs.
                        long off = cal.C2 * (long)Math.Pow(2, 16) + (long)cal.C4 * var1 / (long)Math.Pow(2, 7);
                        long sens = cal.C1 * (long)Math.Pow(2, 15) + (long)cal.C3 * var1 / (long)Math.Pow(2, 8);
                        int T_i;
                        long off_i, sens_i;
                        // low pressure and temperature corrections
                        if ((temperature / 100) < 20)  // LOW_TEMP B Version < 20 Grad Celsius
                        {
                            T_i = (int)(3 * Math.Pow(var1, 2) / Math.Pow(2, 33));
                            off_i = (long)(3 * Math.Pow((temperature - 2000), 2) / Math.Pow(2, 1));
                            sens_i = (long)(5 * (Math.Pow((temperature - 2000), 2) / Math.Pow(2, 3)));

                            if ((temperature / 100) < -15) // very low temperature
                            {
                                off_i += (long)(7 * Math.Pow((temperature + 1500), 2));
                                sens_i += (long)(4 * Math.Pow((temperature + 1500), 2));
                            }
                        }

                        else
                        {
                            T_i = (int)(7 * Math.Pow(var1, 2) / Math.Pow(2, 37));
                            off_i = (long)(1 * Math.Pow((temperature - 2000), 2) / Math.Pow(2, 4));
                            sens_i = 0;
                        }
                        temperature -= T_i;
                        off -= off_i;
                        sens -= sens_i;

                        double[] values = new double[2];
                        // calculate pressure / temperature
                        values[1] = this.GetTemperatureNewUnit(temperature / 100.0);
                        values[1] = this.RoundValue(values[1], null, RND, 1, 1);

                        // Divides by 2^13 where the previous branch divides by 2^15, so the same
                        // inputs give about four times the pressure before the division by 10.0.
                        pressure = (int)((tempVal * sens / Math.Pow(2, 21) - off) /
                                       Math.Pow(2, 13));
                        values[0] = this.GetPressureNewUnit(pressure / 10.0, null, RND, 0);
                        SensorMeasurement measurement
                            = new SensorMeasurement(
                                new SensorValue(PhysicalSizes.AirPressure, values[0], m_Settings.GetPressureUnitString()),
                                new SensorValue(PhysicalSizes.Temperature, values[1], m_Settings.GetTempUnitString()));
                        hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                        this.TracerLogResults(measurement);
                        this.StartValueLEDStoryboard();

                    }
                    break;

                // TELID442.AL
                case "TELID442.AL sensor_":
                    {
                        // Calibration = exists
                        if (_response.Length < 6)
                        {
                            throw new Exception("Wrong length! Should be at least 6");
                        }
                        Tracer.WriteLine(HEXString.FromByteArray(_response, " "));

                        // concatenate high and low byte components
                        if ((_response[2] & 0x20) == 0 ||
                            (_response[4] & 0x20) == 0)
                        {
                            // As in the branch with the 10-bit mask, bit 5 must be set in both
                            // byte 2 and byte 4, and the top two bits choose divisors of 1, 2, 4
                            // or 8.
                            return; // no valid measure
                        }

                        // Offset and Gain
                        int int16_offset
                            = (int)Math.Pow(2, ((_response[2] & 0xC0) >> 6));
                        int int16_gain
                            = (int)Math.Pow(2, ((_response[4] & 0xC0) >> 6));

                        // get options for rounding
                        DecimalDigits_UHF RND = m_Settings.GetDecimalDigits_UHF(4, 3, hostControl?.TELID_DIN_ProductInfo);

                        // A missing control skips the output without returning. Unlike the branch
                        // with the 10-bit mask, no range checks are made here.
                        if (hostControl != null)
                        {
                            // extract value as 16bit signed
                            int int16_SecStateVal
                                = ((_response[2] * 256 + _response[3]) & 0x01FF) / int16_offset;
                            // Each value keeps only the low 9 bits (mask 0x1FF) before the integer
                            // division. Example: bytes 4..5 = 0x21 0x90 give 0x190 = 400 with
                            // divisor 1, so the temperature is -0.645 * 400 + 390 = 132.0.
                            int int16_InputStateValue
                                = ((_response[4] * 256 + _response[5]) & 0x01FF) / int16_gain;

                            double temperature
                                = -0.645 * int16_InputStateValue + 390.0;

                            // The temperature is rounded but not unit-converted, and it carries a
                            // fixed Celsius unit.
                            temperature = this.RoundValue(temperature, null, RND, 0, 1);
                            SensorMeasurement measurement
                                = new SensorMeasurement(
                                    new SensorValue(PhysicalSizes.UNKNOWN, int16_SecStateVal, ""),
                                    new SensorValue(PhysicalSizes.Temperature, temperature, UnitStrings.GetUnitString(Units.Temp_GradCelsius)));
                            hostControl.AddNewSensorMeasurement(measurement, antennaPort, this.m_beepEnabled);
                            this.TracerLogResults(measurement);
                            this.StartValueLEDStoryboard();

                        }
                    }
                    break;
            }
        }

        #endregion
    }
}
