/*
 * Turns raw sensor byte arrays into SensorMeasurement objects for resistance/temperature/voltage
 * (type 5), acceleration (8), weight with pressure and temperature (9), Telid200 (A0) and BME280
 * data. Each decoder checks the length and header bytes, then reads per-value decimal places from
 * m_Settings. Types 5 and 9 also pick a decode path from the code bytes in
 * m_temporalControl.TELID_HF_BytesCodes. Raw integers become physical values, are rounded through
 * RoundValue and, for temperature and pressure, are converted to the unit chosen in m_Settings.
 * Results are traced through TracerLogResults before being returned. Input that matches no path
 * ends in an Exception. The file also holds a 24-bit ID reader and the single-instance help
 * window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using microsensys.DevTools;
using Control_SENSORdemo.Settings;
using Control_SENSORdemo.Help;
using Control_SENSORdemo.HelperClasses;
using Control_SENSORdemo.SecondaryControls;

namespace Control_SENSORdemo
{
    /// <summary>
    /// Interaction logic for SensorDemoUserControl.xaml
    /// </summary>
    public partial class SensorDemoUserControl : UserControl
    {
        #region PRIVATE METHODS

        /// <summary>
        /// Returns the Sensor Measurement results for resistance, temperature and voltage
        /// </summary>
        /// <param name="_data">First bytes after Sensor byte</param>
        /// <returns></returns>
        SensorMeasurement GetSensor_5(Byte[] _data)
        {
            // Expects _data[0] = 5 and _data[1] = 0, followed by a payload whose required length
            // depends on the product, version, sub-version and app codes loaded in
            // m_temporalControl. Code combinations that no branch handles leave measurement null,
            // which ends in the "Sensor not supported" exception.
            Tracer.WriteLine("getSensor_5");
            if (_data.Length < 2)
            {
                throw new Exception("Not enough bytes!");
            }
            //Byte 1. Physical Size: Only MeasureSens supported
            if (_data[0] != 5)
            {
                throw new Exception("Wrong Phy. Größe! Should be 5");
            }
            //Byte 2: Only Sensor 0
            if (_data[1] != 0)
            {
                throw new Exception("Sensor bigger than 0 still not implemented!");
            }
            //Byte 3: Always 0

            if (m_temporalControl.TELID_HF_BytesCodes == null)
            {
                throw new Exception("Code Bytes not load!");
            }

            // Per-value decimal places are looked up by physical size, sensor number and the
            // loaded code bytes; RoundValue falls back to a default count when no entry exists for
            // an index.
            DecimalDigits digits = m_Settings.GetDecimalDigits(_data[0], _data[1], m_temporalControl.TELID_HF_BytesCodes);

            // A working copy without the two header bytes, so that payload offsets start at zero
            // and RemoveRange can consume the payload in blocks while _data keeps its original
            // indexing.
            List<Byte> data = new List<Byte>();
            data.AddRange(_data);
            data.RemoveRange(0, 2);

            double val = 0.0;
            long add = 0;

            SensorMeasurement measurement = null;

            // Product code 38 uses a 30-byte frame: two floats Ig1 and Ig2, a third 4-byte block
            // that is skipped, then four 4-byte samples.
            if (m_temporalControl.TELID_HF_BytesCodes.ProductCode == 38) //GasConverter
            {
                #region Gas converter bytes differents to old Devices

                //Gas Converter Decode Output sample bytes over HFPortal 
                //1C 26 00
                //A4 A9 7F DB 00 02 DF 00 00 2C 03 00 07 7B F7 00 00 2C 02 00 04 39 AF 00 00 2C 01 00 01 E2 92 00 00 2C 00 00 01 DD 6A || 0.946792/ -65.029

                if (_data.Length != 30)
                {
                    throw new Exception("Wrong length! Should be 30.");
                }
                // BitConverter reads the float in the machine's byte order, while the samples
                // below are assembled big-endian by hand.
                float Ig1 = BitConverter.ToSingle(data.GetRange(0, 4).ToArray(), 0);
                float Ig2 = BitConverter.ToSingle(data.GetRange(4, 4).ToArray(), 0);

                //remove 12 bytes (II (3 bytes) + sensor bytes (2 bytes) + physical size (1 byte) + sensor value AVG. (4 bytes) +  Sensor number (2 bytes))
                data.RemoveRange(0, 4 * 3);

                // i selects which configured decimal-place entry each sample uses.
                int i = 0;

                // After the 12-byte removal, 16 bytes remain, so the loop yields at most four
                // samples; the count check is a second limit on the same thing.
                while (data.Count > 0)
                {
                    if (measurement != null)
                    if (measurement.Values.Count >= 4)
                        break; //Only get 4 Values

                    // Sign handling shared by every 4-byte decode here: the mask keeps the low 31
                    // bits, and a set top bit subtracts 2^31. Example: 80 00 00 01 gives 1 -
                    // 2147483648 = -2147483647, and 00 00 01 00 gives 256.
                    if ((data[0] & 0x80) == 0)
                    {
                        add = 0;
                    }
                    else
                    {
                        add = -2147483648;
                    }

                    val = (data[0] * 0x01000000) + (data[1] * 0x00010000) + (data[2] * 0x00000100) + (data[3]);
                    val = (long)val & 0x7FFFFFFF;
                    val += add;

                    // Converts the raw count to ohms as val*Ig2/(Ig1*1000 - val), then to
                    // kilo-ohms. The divisor becomes zero when val equals Ig1*1000.
                    val = (val * Ig2 / (Ig1 * 1000 - val));
                    val = val / 1000; // Scale from Ohm to kOhm

                    // All four resistance samples fall back to 4 decimals when no setting exists
                    // for their index.
                    val = RoundValue(val, digits, null, i, 4);

                    if (measurement == null)
                    {
                        measurement = new SensorMeasurement(new SensorValue(PhysicalSizes.ElecResistance, val, UnitStrings.GetUnitString(Units.ER_kOhm)));
                    }
                    else
                    {
                        measurement.Values.Add(new SensorValue(PhysicalSizes.ElecResistance, val, UnitStrings.GetUnitString(Units.ER_kOhm)));
                    }

                    data.RemoveRange(0, 4); // remove 4 bytes W2W bits
                    i++;
                }

                #endregion
            }
            else if (m_temporalControl.TELID_HF_BytesCodes.ProductCode == 37)
            {
                // Inside product 37 the version code picks the decoder, and unmatched versions
                // fall to the default branch without a result.
                switch (m_temporalControl.TELID_HF_BytesCodes.VersionCode)
                {
                    case 35: //Temperature Sensor
                        if (_data.Length != 30)
                        {
                            throw new Exception("Wrong length! Should be 30.");
                        }
                        // Same 30-byte layout as the gas converter, but with three floats: current
                        // Ig, reference resistance Rig and nominal resistance R0.
                        float Ig = BitConverter.ToSingle(data.GetRange(0, 4).ToArray(), 0);
                        float Rig = BitConverter.ToSingle(data.GetRange(4, 4).ToArray(), 0);
                        double R0 = BitConverter.ToSingle(data.GetRange(8, 4).ToArray(), 0);

                        //remove 12 bytes (II (3 bytes) + sensor bytes (2 bytes) + physical size (1 byte) + sensor value AVG. (4 bytes) +  Sensor number (2 bytes))
                        data.RemoveRange(0, 4 * 3);

                        int i = 0;

                        while (data.Count > 0)
                        {
                            if(measurement != null)
                            if (measurement.Values.Count >= 4)
                                break; //Only get 4 Values

                            if ((data[0] & 0x80) == 0)
                            {
                                add = 0;
                            }
                            else
                            {
                                add = -2147483648;
                            }

                            val = (data[0] * 0x01000000) + (data[1] * 0x00010000) + (data[2] * 0x00000100) + (data[3]);
                            val = (long)val & 0x7FFFFFFF;
                            val += add;

                            // First the resistance is formed as val*Rig/(Ig*1000 - val), then a
                            // linear platinum relation with coefficient 0.00385 per °C gives the
                            // temperature. Example: a resistance of 1.1*R0 gives 0.1/0.00385 ≈
                            // 25.97 °C.
                            val = (((val * Rig) / (Ig * 1000 - val)) - R0) / (0.00385 * R0);

                            // Here the Celsius value is rounded before unit conversion, so a
                            // converted value can show more decimals than configured.
                            val = RoundValue(val, digits, null, i, 1);

                            val = GetTemperatureNewUnit(val);

                            if (measurement == null)
                            {
                                measurement = new SensorMeasurement(new SensorValue(PhysicalSizes.Temperature, val, m_Settings.GetTempUnitString()));
                            }
                            else
                            {
                                measurement.Values.Add(new SensorValue(PhysicalSizes.Temperature, val, m_Settings.GetTempUnitString()));
                            }

                            //remove 4 bytes W2W bits
                            data.RemoveRange(0, 4);
                            i++;
                        }

                        // Averages the four samples already in the user's unit. The average is
                        // appended as a fifth value, so this measurement carries five values.
                        double tempAcc = 0.0;
                        foreach (SensorValue value in measurement.Values)
                        {
                            tempAcc += value.Magnitude;
                        }

                        tempAcc = tempAcc / measurement.Values.Count;
                        // i is 4 after the loop, so the average uses the fifth decimal-place
                        // entry, or 1 decimal by default.
                        tempAcc = RoundValue(tempAcc, digits, null, i, 1);

                        measurement.Values.Add(new SensorValue(PhysicalSizes.Temperature, tempAcc, m_Settings.GetTempUnitString()));

                        break;
                    case 19: //HF2 PT100 && Voltage Measurements
                        // Sub-versions 2 and 3 with app code 16 are decoded as a single PT100
                        // temperature before the sub-version switch below is reached; the break
                        // leaves the outer version switch.
                        if ((m_temporalControl.TELID_HF_BytesCodes.SubVerCode == 2 || m_temporalControl.TELID_HF_BytesCodes.SubVerCode == 3)
                            && m_temporalControl.TELID_HF_BytesCodes.AppCode == 16)
                        {
                            //PT100 Temperature
                            if (_data.Length != 18)
                            {
                                throw new Exception("Wrong length! Should be 18.");
                            }

                            // The 18-byte frame holds the three floats at payload offsets 0, 4 and
                            // 8. The raw sample is read straight from _data[14..17], which is
                            // payload offset 12.
                            Ig = BitConverter.ToSingle(data.GetRange(0, 4).ToArray(), 0);
                            Rig = BitConverter.ToSingle(data.GetRange(4, 4).ToArray(), 0);
                            R0 = BitConverter.ToSingle(data.GetRange(8, 4).ToArray(), 0);

                            if ((_data[14] & 0x80) == 0)
                            {
                                add = 0;
                            }
                            else
                            {
                                add = -2147483648;
                            }

                            val = (_data[14] * 0x01000000) + (_data[15] * 0x00010000) + (_data[16] * 0x00000100) + (_data[17]);
                            val = (long)val & 0x7FFFFFFF;
                            val += add;

                            // Same resistance-to-temperature relation as version 35. In this
                            // branch the unit is converted before rounding, the reverse of version
                            // 35's order.
                            val = (((val * Rig) / (Ig * 1000 - val)) - R0) / (0.00385 * R0);

                            val = GetTemperatureNewUnit(val);

                            val = RoundValue(val, digits, null, 0, 1);

                            measurement = new SensorMeasurement(new SensorValue(PhysicalSizes.Temperature, val, m_Settings.GetTempUnitString()));
                            break;
                        }
                        // Reached for version 19 when the PT100 condition above did not match.
                        switch (m_temporalControl.TELID_HF_BytesCodes.SubVerCode)
                        {
                            // A 6-byte frame holding one signed 4-byte count.
                            case 1:
                            case 5:
                                //Voltage
                                if (_data.Length != 6)
                                {
                                    throw new Exception("Wrong length! Should be 6.");
                                }
                                if ((data[0] & 0x80) == 0)
                                {
                                    add = 0;
                                }
                                else
                                {
                                    add = -2147483648;
                                }

                                // Dividing by 10^6 turns the count into the value reported in
                                // volts. Example: 2500000 gives 2.5 V.
                                val = (data[0] * 0x01000000) + (data[1] * 0x00010000) + (data[2] * 0x00000100) + (data[3]);
                                val = (long)val & 0x7FFFFFFF;
                                val += add;
                                //Measurement Unit = nV

                                val = val / (1d * (Math.Pow(10d, 6d)));
                                val = RoundValue(val, digits, null, 0, 3);

                                measurement = new SensorMeasurement(new SensorValue(PhysicalSizes.ElecVoltage, val, UnitStrings.GetUnitString(Units.EV_Volts)));
                                break;
                            // App code 32 selects millivolt resolution (count / 1000), and any
                            // other app code selects volts (count / 10^6); the same 6-byte frame
                            // is used either way.
                            case 4: //mV or Volts Resolution

                                if (_data.Length != 6)
                                {
                                    throw new Exception("Wrong length! Should be 6.");
                                }
                                if ((data[0] & 0x80) == 0)
                                {
                                    add = 0;
                                }
                                else
                                {
                                    add = -2147483648;
                                }
                                val = (data[0] * 0x01000000) + (data[1] * 0x00010000) + (data[2] * 0x00000100) + (data[3]);
                                val = (long)val & 0x7FFFFFFF;
                                val += add;
                                //Measurement Unit = nV

                                if (m_temporalControl.TELID_HF_BytesCodes.AppCode == 32)
                                {
                                    val = val / (1d * (Math.Pow(10d, 3d)));
                                    val = RoundValue(val, digits, null, 0, 3);
                                    measurement = new SensorMeasurement(new SensorValue(PhysicalSizes.ElecVoltage, val, UnitStrings.GetUnitString(Units.EV_mVolts)));
                                }
                                else
                                {
                                    val = val / (1d * (Math.Pow(10d, 6d)));
                                    val = RoundValue(val, digits, null, 0, 3);
                                    measurement = new SensorMeasurement(new SensorValue(PhysicalSizes.ElecVoltage, val, UnitStrings.GetUnitString(Units.EV_Volts)));
                                }
                                break;
                            case 2:
                            case 3:
                                // Version 35 cannot be 19 here, so it breaks without a result and
                                // ends in "Sensor not supported".
                                switch (m_temporalControl.TELID_HF_BytesCodes.VersionCode)
                                {
                                    case 35:
                                        //PT1000!
                                        break;
                                    case 19: 
                                        // The 14-byte frame holds Ig and Rig, then one signed
                                        // 4-byte sample at payload offset 8.
                                        if (_data.Length != 14)
                                        {
                                            throw new Exception("Wrong length! Should be 14.");
                                        }
                                        //PT100

                                        Ig = BitConverter.ToSingle(data.GetRange(0, 4).ToArray(), 0);
                                        Rig = BitConverter.ToSingle(data.GetRange(4, 4).ToArray(), 0);

                                        //remove 8 bytes (II (3 bytes) + sensor bytes (2 bytes) + physical size (1 byte) + sensor value AVG. (2 bytes) +  Sensor number (2 bytes))
                                        data.RemoveRange(0, 4 * 2);

                                        if ((data[0] & 0x80) == 0)
                                        {
                                            add = 0;
                                        }
                                        else
                                        {
                                            add = -2147483648;
                                        }

                                        val = (data[0] * 0x01000000) + (data[1] * 0x00010000) + (data[2] * 0x00000100) + (data[3]);
                                        val = (long)val & 0x7FFFFFFF;
                                        val += add;

                                        // The same divider formula as the temperature paths, but
                                        // without R0, so the result is a resistance, scaled to
                                        // kilo-ohms.
                                        val = ((((1d * val) * Rig) / ((Ig * 1000) - (1d * val))) / 1000);

                                        // Default decimals shrink as the value grows. Example:
                                        // 4.56789 kΩ becomes 4.568, 45.678 becomes 45.68 and
                                        // 456.78 becomes 456.8, unless a configured entry for
                                        // index 0 overrides all three.
                                        if(val < 10.0d)
                                        {
                                            val = RoundValue(val, digits, null, 0, 3);
                                        }
                                        else if (val < 100d)
                                        {
                                            val = RoundValue(val, digits, null, 0, 2);
                                        }
                                        else
                                        {
                                            val = RoundValue(val, digits, null, 0, 1);
                                        }

                                        measurement = new SensorMeasurement(new SensorValue(PhysicalSizes.ElecResistance, val, UnitStrings.GetUnitString(Units.ER_kOhm)));
                                        break;
                                    default:
                                        throw new Exception("Version not supported");
                                }
                                break;
                            default:
                                throw new Exception("Sub Version not supported");
                        }
                        break;
                    // Unknown product-37 versions leave measurement null here.
                    default:
                        break;
                }
            }

            // Also covers product codes other than 37 and 38, which fall through both branches.
            if(measurement == null)
            {
                throw new Exception("Sensor not supported");
            }
            TracerLogResults(measurement);
            return measurement;
        }

        /// <summary>
        /// Returns the Sensor Measurement results for accelerometer
        /// </summary>
        /// <param name="_data">First bytes after Sensor byte</param>
        /// <returns></returns>
        SensorMeasurement GetSensor_8(Byte[] _data)
        {
            // Expects exactly 8 bytes: physical size 8, sensor 0, then three little-endian 16-bit
            // axis words at offsets 2, 4 and 6.
            Tracer.WriteLine("getSensor_8");
            if (_data.Length != 8)
            {
                throw new Exception("Wrong length! Should be 8");
            }
            //Byte 1. Physical Size: Only Accelerometer supported
            if (_data[0] != 8)
            {
                throw new Exception("Wrong Phy. Größe! Should be 8");
            }
            //Byte 2: Only Sensor 0
            if (_data[1] != 0)
            {
                throw new Exception("Sensor 1 still not implemented!");
            }
            //Byte 3: Always 0

            DecimalDigits digits = m_Settings.GetDecimalDigits(_data[0], _data[1], null);

            int add;
            double val = 0.0;
            SensorMeasurement measurement = null;
            // A loop of exactly three passes, one per axis, so the measurement always holds three
            // values in axis order.
            for (int i = 0; i < 3; i++)
            {
                // Low byte first. Example: bytes 64 00 give num = 0x0064 = 100.
                int num = (_data[2 + (2 * i) + 1] * 0x0100) + _data[2 + (2 * i)];

                // A value uses 11 magnitude bits, and any bit in 0x3000 marks it negative, so 2048
                // is subtracted. Example: FF 37 gives num 0x37FF, low bits 2047, result 2047 -
                // 2048 = -1, which is -0.001 g.
                if ((num & 0x3000) == 0)
                {
                    add = 0;
                }
                else
                {
                    add = -2048;
                }

                // Counts are thousandths of g. Example: 100 becomes 0.1 g.
                val = Math.Round(((1.0 * ((num & 0x07ff) + add)) / 1000.0), 3);

                val = RoundValue(val, digits, null, i, 3);

                if (measurement == null)
                {
                    measurement = new SensorMeasurement(new SensorValue(PhysicalSizes.Acceleration, val, UnitStrings.GetUnitString(Units.Acc_g)));
                }
                else
                {
                    measurement.Values.Add(new SensorValue(PhysicalSizes.Acceleration, val, UnitStrings.GetUnitString(Units.Acc_g)));
                }
            }

            if (measurement == null)
            {
                throw new Exception("Sensor not supported");
            }
            TracerLogResults(measurement);
            return measurement;
        }

        /// <summary>
        /// Returns the Sensor Measurement results for Weight Sensor
        /// </summary>
        /// <param name="_data">First bytes after Sensor byte</param>
        /// <returns></returns>
        SensorMeasurement GetSensor_9(Object _calib, Byte[] _data)
        {
            // Accepts a length of exactly 6 or 12 and more; 7 to 11 bytes are rejected. _data[1]
            // may be sensor 0 or 1. The version code selects either the calibrated main sensor or
            // the 2D remote.
            Tracer.WriteLine("getSensor_9");
            //Weight Sensor data
            //Byte 1. Physical Size: Only Weight Sensor supported
            if (_data.Length < 6)
            {
                throw new Exception("Wrong length! Should be at least 6");
            }
            if (_data.Length > 6 && _data.Length < 12)
            {
                throw new Exception("Wrong length! Should be 12");
            }
            //Byte 0
            if (_data[0] != 0x09)
            {
                throw new Exception("Wrong Phy. Größe! Should be 9");
            }
            //Byte 1: Only Sensor 0
            if (_data[1] > 0x01)
            {
                throw new Exception("Sensor bigger than 1 still not implemented!");
            }

            // Looked up before the code-bytes check, with no code bytes passed.
            DecimalDigits digits = m_Settings.GetDecimalDigits(_data[0], _data[1], null);

            if (m_temporalControl.TELID_HF_BytesCodes == null)
            {
                throw new Exception("Code Bytes not load!");
            }

            SensorMeasurement measurement = null;

            switch (m_temporalControl.TELID_HF_BytesCodes.VersionCode)
            {
                case 0x00: //Weight Sensor Main
                    // The main sensor needs a WeightCalibrationValues object and reads bytes up to
                    // index 11, so it relies on a 12-byte frame.
                    if (_calib != null)
                    {
                        if (_calib is WeightCalibrationValues)
                        {
                            //Calculate Calibrated Values
                            double[] measVal = new double[3];
                            int dVal = 0;
                            // Bytes 2..5 form a big-endian signed 32-bit weight count, using the
                            // same 31-bit mask and sign trick as the type-5 decoders.
                            dVal = (_data[2] * 0x01000000) + (_data[3] * 0x00010000) + (_data[4] * 0x00000100) + (_data[5]);
                            dVal = dVal & 0x7FFFFFFF;
                            if ((_data[2] & 0x80) != 0)
                            {
                                dVal += Int32.MinValue;
                            }
                            // Calibrated weight in grams is (count + Weight_Offset) * Weight_Gain.
                            measVal[0] = ((dVal + (_calib as WeightCalibrationValues).Weight_Offset) * (_calib as WeightCalibrationValues).Weight_Gain);

                            // A 24-bit raw pressure reading from bytes 6..8.
                            int dAdc = (_data[6] * 0x010000) + (_data[7] * 0x0100) + (_data[8]);
                            // dTemp is the 24-bit raw temperature (bytes 9..11) minus Press_C5 *
                            // 256.
                            int dTemp = (int)((_data[9] * 0x010000) + (_data[10] * 0x0100) + (_data[11]) - (((_calib as WeightCalibrationValues).Press_C5) * (Math.Pow(2d, 8d))));
                            // dPress first holds the temperature in hundredths of a degree: 2000 +
                            // dTemp * C6 / 2^23. Example: dTemp = 0 gives 2000, which is 20.00 °C.
                            // It is reassigned to pressure further down.
                            int dPress = (int)(2000d + ((dTemp) * ((_calib as WeightCalibrationValues).Press_C6 / (Math.Pow(2d, 23d)))));

                            int T2 = 0;
                            long off2 = 0;
                            long sens2 = 0;
                            // Offset and sensitivity follow the calibration coefficients: OFF =
                            // C2*2^17 + C4*dTemp/2^6 and SENS = C1*2^16 + C3*dTemp/2^7.
                            long off = ((_calib as WeightCalibrationValues).Press_C2 * (Int64)(Math.Pow(2d, 17d))) + ((Int64)((_calib as WeightCalibrationValues).Press_C4 * dTemp) / ((Int64)(Math.Pow(2d, 6d))));
                            long sens = ((_calib as WeightCalibrationValues).Press_C1 * (Int64)(Math.Pow(2d, 16d))) + ((Int64)((_calib as WeightCalibrationValues).Press_C3 * dTemp) / ((Int64)(Math.Pow(2d, 7d))));


                            // Below 20 °C (integer division of hundredths), second-order
                            // corrections are added, and a further term applies below -15 °C.
                            // Above that, T2, off2 and sens2 stay 0.
                            if ((dPress / 100) < 20)
                            { //second order Temperature Compensation
                                T2 = (int)((Math.Pow(dTemp, 2d)) / (Math.Pow(2d, 31d)));
                                off2 = (long)(61 * ((Math.Pow(dPress - 2000, 2d) / (Math.Pow(2d, 4d)))));
                                sens2 = (long)(2 * (Math.Pow(dPress - 2000, 2d)));
                                if ((dPress / 100) < -15)
                                {
                                    off2 = off2 + (long)(15 * (Math.Pow(dPress + 1500, 2)));
                                    sens2 = sens2 + (long)(8 * (Math.Pow(dPress + 1500, 2)));
                                }

                            }

                            // The corrections must be applied before dPress is reused for
                            // pressure, because the temperature result is taken from dPress right
                            // after.
                            dPress = dPress - T2;
                            off = off - (Int64)(off2);
                            sens = sens - (Int64)(sens2);

                            // The temperature is stored before dPress is overwritten.
                            measVal[2] = dPress / (100.0d);

                            // Pressure = (raw * SENS / 2^21 - OFF) / 2^15 in hundredths of a
                            // millibar, then divided by 100 to give millibar.
                            dPress = (int)((((dAdc * sens) / (Math.Pow(2d, 21d)) - (off)) / (Math.Pow(2d, 15d))));
                            measVal[1] = (dPress / 100.0d);

                            // Indices 0, 1 and 2 map weight, pressure and temperature to their
                            // decimal-place entries, with defaults of 0, 1 and 1.
                            measVal[0] = RoundValue(measVal[0], digits, null, 0, 0);
                            measVal[1] = RoundValue(measVal[1], digits, null, 1, 1);
                            // Pressure is rounded in millibar first, then converted and rounded
                            // again in the chosen unit.
                            measVal[1] = GetPressureNewUnit(measVal[1], digits, null, 1);
                            measVal[2] = RoundValue(measVal[2], digits, null, 2, 1);
                            measVal[2] = GetTemperatureNewUnit(measVal[2]);

                            measurement = new SensorMeasurement(new SensorValue(PhysicalSizes.Weight, measVal[0], UnitStrings.GetUnitString(Units.We_Grams)),
                                new SensorValue(PhysicalSizes.AirPressure, measVal[1], m_Settings.GetPressureUnitString()),
                                new SensorValue(PhysicalSizes.Temperature, measVal[2], m_Settings.GetTempUnitString()));

                        }
                        else
                        {
                            throw new Exception("Calibration is not WeightCalibration");
                        }
                    }
                    else
                    {
                        throw new Exception("Calibration is NULL");
                    }
                    break;
                // The 2D remote needs no calibration and works with a 6-byte frame. The signed
                // count from bytes 2..5 is hundredths of a gram.
                case 0x10:  //Weight Sensor 2D Remote

                    //2D Remotes only returns weight value, I'm not sure about BME.

                    int dAdc2 = (_data[2] * 0x01000000) + (_data[3] * 0x00010000) + (_data[4] * 0x00000100) + (_data[5]);
                    dAdc2 = dAdc2 & 0x7FFFFFFF;
                    if ((_data[2] & 0x80) != 0)
                    {
                        dAdc2 += Int32.MinValue;
                    }

                    // Example: bytes 00 00 27 10 give 10000, which is 100 g, rounded to 0 decimals
                    // by default.
                    double measW = (1.0d * dAdc2) / 100;
                    measW = RoundValue(measW, digits, null, 0, 0);

                    measurement = new SensorMeasurement(new SensorValue(PhysicalSizes.Weight, measW, UnitStrings.GetUnitString(Units.We_Grams)));
                    break;
            }

            // Version codes other than 0x00 and 0x10 end here.
            if (measurement == null)
            {
                throw new Exception("Sensor not supported");
            }
            TracerLogResults(measurement);
            return measurement;
        }

        /// <summary>
        /// Returns the Sensor Measurement results for Telid200
        /// </summary>
        /// <param name="_data">First bytes after Sensor byte</param>
        /// <returns></returns>
        SensorMeasurement[] GetSensor_A0(Byte[] _data)
        {
            // The frame holds 0xA0, then a format byte of 0xA0 or 0xB0, then the Telid200 payload.
            // The minimum is 12 bytes in total.
            Tracer.WriteLine("getSensor_A0");
            if (_data.Length < 4 * 3)
            {
                throw new Exception("Wrong length! Should be at least 12");
            }
            //Byte 0
            if (_data[0] != 0xA0)
            {
                throw new Exception("Wrong Phy. Größe! Should be 0xA0");
            }

            SensorMeasurement[] measurements;

            switch (_data[1])
            {
                case 0xA0: // Telid200 bis V01.07
                case 0xB0: // Telid200 seit V02.06
                    // Both header bytes are stripped, so ParseFromTelid200Raw receives only the
                    // payload and may return several measurements.
                    Byte[] telid200Raw = new Byte[_data.Length - (1 + 1)];
                    Array.Copy(_data, 1 + 1, telid200Raw, 0, telid200Raw.Length);
                    measurements = SensorMeasurement.ParseFromTelid200Raw(telid200Raw);

                    // Digits are keyed by both header bytes, so the two Telid200 formats can have
                    // different decimal settings.
                    DecimalDigits digits = m_Settings.GetDecimalDigits(_data[0], _data[1], null);

                    // Each returned measurement is rounded with a default of 1 decimal.
                    foreach (SensorMeasurement measurement in measurements)
                    {
                        measurement.RoundSensorValues(digits, 1);
                    }
                    break;
                default:
                    throw new Exception("Sensor not implemented!");
            }
            
            TracerLogResults(measurements);
            return measurements;
        }

        SensorMeasurement GetSensor_BME280(Object _calib, Byte[] _data)
        {
            // Expects 10 bytes: 0x80, 0xA0, then 3 pressure bytes, 3 temperature bytes and 2
            // humidity bytes. The compensation requires valid BME280CalibrationValues.
            Tracer.WriteLine("getSensor_BME280");
            //60 01 80 A0 00 7E E9 EC 59 B0 34              
            if (_data.Length != (8 + 2))
            {
                throw new Exception("Wrong length! Should be 8 + 2");
            }
            //Byte 1. Physical Size: Received sensor is BME280 (A0)
            if (_data[0] != 0x80)
            {
                throw new Exception("Wrong Phy. Größe! Should be 8");
            }
            //Byte 2: Physical Size: BME280 (Sensor Type A0)
            if (_data[1] != 0xA0)
            {
                throw new Exception("Sensor Typ still not implemented!");
            }

            // Value indices are 0 for temperature, 1 for humidity and 2 for pressure.
            DecimalDigits digits = m_Settings.GetDecimalDigits(_data[0], _data[1], null);


            SensorMeasurement measurement = null;

            // Any failure inside, including a missing or invalid calibration, is swallowed and
            // resurfaces as the generic "Sensor not supported" exception.
            try
            {
                if (_calib != null)
                {
                    if (_calib is BME280CalibrationValues)
                    {
                        BME280CalibrationValues cal = _calib as BME280CalibrationValues;
                        if (!cal.IsValid)
                        {
                            throw new Exception("Not Valid Calibration Values");
                        }

                        // The 20-bit raw temperature comes from bytes 5..7, shifted right by 4.
                        int rawT = (_data[5] * 0x010000) + (_data[6] * 0x0100) + (_data[7]);
                        rawT = rawT >> 4;
                        // Integer temperature compensation; t_fine is shared with the humidity and
                        // pressure steps, so temperature must be computed first.
                        int tFactor1 = ((((rawT >> 3) - (cal.dig_T1 << 1))) * (cal.dig_T2)) >> 11;
                        int tFactor2 = (((((rawT >> 4) - cal.dig_T1) * ((rawT >> 4) - cal.dig_T1)) >> 12) * (cal.dig_T3)) >> 14;
                        int t_fine = tFactor1 + tFactor2;
                        // Hundredths of a degree Celsius. Example: t_fine = 128000 gives (640000 +
                        // 128) >> 8 = 2500, which is 25.00 °C.
                        int adjTemp = (t_fine * 5 + 128) >> 8;

                        double[] meas = new double[3];
                        // Converted to the user's unit before rounding.
                        meas[0] = GetTemperatureNewUnit(adjTemp / 100d);
                        meas[0] = RoundValue(meas[0], digits, null, 0, 1);

                        // rawT is reused for the 16-bit humidity reading in bytes 8..9.
                        rawT = (_data[8] * 0x0100) + (_data[9]);
                        int v_x1_u32r = t_fine - 76800;
                        v_x1_u32r = (((((rawT << 14) - (((cal.dig_H4) << 20)) - ((cal.dig_H5) * v_x1_u32r)) + (16384)) >> 15) * (((((((v_x1_u32r * (cal.dig_H6)) >> 10) * (((v_x1_u32r * (cal.dig_H3)) >> 11) + (32768))) >> 10) + (2097152)) * (cal.dig_H2) + 8192) >> 14));
                        v_x1_u32r = v_x1_u32r - ((((v_x1_u32r >> 15) * (v_x1_u32r >> 15)) >> 7) * (cal.dig_H1) >> 4);
                        // The result is clamped to 0..419430400 before the shift. After >> 12 it
                        // is a fixed-point value with 10 fractional bits, so the upper limit is
                        // 102400 / 1024 = 100 %.
                        v_x1_u32r = (v_x1_u32r < 0 ? 0 : v_x1_u32r);
                        v_x1_u32r = (v_x1_u32r > 419430400 ? 419430400 : v_x1_u32r);
                        v_x1_u32r = v_x1_u32r >> 12;
                        meas[1] = RoundValue(v_x1_u32r / 1024d, digits, null, 1, 2);

                        // The pressure compensation uses 64-bit arithmetic, because the shifts by
                        // 17, 35 and 31 exceed the int range.
                        long pFactor1 = (t_fine) - 128000;
                        long pFactor2 = pFactor1 * pFactor1 * cal.dig_P6;
                        pFactor2 = pFactor2 + ((pFactor1 * cal.dig_P5) << 17);
                        pFactor2 = pFactor2 + ((long)cal.dig_P4 << 35);
                        pFactor1 = ((pFactor1 * pFactor1 * cal.dig_P3) >> 8) + ((pFactor1 * cal.dig_P2) << 12);
                        pFactor1 = ((((long)140737488355328 + pFactor1)) * cal.dig_P1) >> 33;

                        // rawT is reused again, for the 20-bit raw pressure from bytes 2..4.
                        rawT = (_data[2] * 0x010000) + (_data[3] * 0x0100) + (_data[4]);
                        rawT = rawT >> 4;
                        // A zero pFactor1 would make the division below divide by zero, so
                        // pressure is reported as 0 in that case.
                        if (pFactor1 != 0)
                        {
                            long p = 1048576 - rawT;
                            // Starting from 1048576 - raw inverts the reading. 3125 is the scale
                            // factor of the fixed-point pressure formula.
                            p = (((p << 31) - pFactor2) * (long)3125) / pFactor1;
                            long pFactor3 = (cal.dig_P9 * (p >> 13) * (p >> 13)) >> 25;

                            long pFactor4 = (cal.dig_P8 * p) >> 19;
                            p = ((p + pFactor3 + pFactor4) >> 8) + ((long)cal.dig_P7 << 4);
                            // p holds pascals with 8 fractional bits, so dividing by 256 gives Pa
                            // and /100 gives millibar. Example: 25932800 gives 101300 Pa, which is
                            // 1013 mbar.
                            p = p / 256;
                            meas[2] = GetPressureNewUnit(p / 100d, digits, null, 2);
                        }
                        else
                        {
                            meas[2] = 0;
                        }
                        measurement = new SensorMeasurement(new SensorValue(PhysicalSizes.Temperature, meas[0], m_Settings.GetTempUnitString()), 
                            new SensorValue(PhysicalSizes.RelativeHumidity, meas[1], UnitStrings.GetUnitString(Units.RH_Percentage)), 
                            new SensorValue(PhysicalSizes.AirPressure, meas[2], m_Settings.GetPressureUnitString()));
                    }
                    else
                    {
                        throw new Exception("No calibration!");
                    }
                }
                else
                {
                    throw new Exception("No calibration!");
                }
            }
            catch (Exception)
            {
                // Clearing the result here makes every caught error take the single exception path
                // below.
                measurement = null;
            }

            if (measurement == null)
            {
                throw new Exception("Sensor not supported");
            }
            TracerLogResults(measurement);
            return measurement;
        }

        /// <summary>
        /// Settings take priority: the _digits entry at _index first, then _digitsUhf, then
        /// _defaultRound. Example: NumDecDigits [2, 1] rounds index 1 to 1 decimal, while index 3
        /// uses the default.
        /// </summary>
        double RoundValue(double _value, DecimalDigits _digits, DecimalDigits_UHF _digitsUhf = null, int _index = 0, int _defaultRound = 1)
        {
            if (_digits != null)
            {
                if (_index < _digits.NumDecDigits.Count)
                {
                    return Math.Round(_value, _digits.NumDecDigits[_index]);
                }
            }
            if (_digitsUhf != null)
            {
                if (_index < _digitsUhf.NumDecDigits.Count)
                {
                    return Math.Round(_value, _digitsUhf.NumDecDigits[_index]);
                }
            }

            // Reached when both digit sources are null or too short for _index.
            return Math.Round(_value, _defaultRound);
        }

        /// <summary>
        /// Celsius in; Celsius, or any unit not listed, passes through unchanged. Example: 25 °C
        /// gives 77 °F, 298.15 K or 536.67 °R.
        /// </summary>
        internal double GetTemperatureNewUnit(double _tempInGradCelsius)
        {
            double meas = _tempInGradCelsius;
            switch (m_Settings.TemperatureUnit)
            {
                case TemperatureUnits.GradFahrenheit:
                    meas = (_tempInGradCelsius * 9.0d / 5.0d) + 32;
                    break;
                case TemperatureUnits.GradRankine:
                    meas = (_tempInGradCelsius + 273.15) * 9.0d / 5.0d;
                    break;
                case TemperatureUnits.Kelvin:
                    meas = _tempInGradCelsius + 273.15;
                    break;
            }
            return meas;
        }

        /// <summary>
        /// Millibar in, converted to the unit in m_Settings and rounded. Millibar, or any unit not
        /// listed, stays unchanged; kPa divides by 10.
        /// </summary>
        internal double GetPressureNewUnit(double _pressInmbar, DecimalDigits _digits, DecimalDigits_UHF _digitsUhf = null, int _index = 0)
        {
            double meas = _pressInmbar;
            switch (m_Settings.PressureUnit)
            {
                case PressureUnits.atm:
                    meas = _pressInmbar * 0.000986923;
                    break;
                case PressureUnits.kPa:
                    meas = meas / 10.0d;
                    break;
                case PressureUnits.psi:
                    meas = _pressInmbar * 0.01450377;
                    break;
                case PressureUnits.mmHg:
                    meas = _pressInmbar * 0.750061575;
                    break;
            }

            // Configured decimal places are used as soon as either source has an entry for _index,
            // and the magnitude rule below is skipped.
            if (_digits != null)
            {
                if (_index < _digits.NumDecDigits.Count)
                {
                    return Math.Round(meas, _digits.NumDecDigits[_index]);
                }
            }

            if (_digitsUhf != null)
            {
                if (_index < _digitsUhf.NumDecDigits.Count)
                {
                    return Math.Round(meas, _digitsUhf.NumDecDigits[_index]);
                }
            }

            // Without settings, decimals shrink as the value grows. Example: 1013.25 mbar becomes
            // 1013, 14.693 psi becomes 14.69, and 0.99999 atm becomes 1. Negative values always
            // take 3 decimals.
            if (meas < 10.0)
            {
                meas = Math.Round(meas, 3);
            }
            else if(meas < 100.0)
            {
                meas = Math.Round(meas, 2);
            }
            else if(meas < 1000.0)
            {
                meas = Math.Round(meas, 1);
            }
            else
            {
                meas = Math.Round(meas);
            }

            return meas;
        }


        /// <summary>
        /// Builds one trace line of the form "Results;" followed by each measurement's string form
        /// and a ';'.
        /// </summary>
        void TracerLogResults(SensorMeasurement[] _results)
        {
            String res = "Results;";

            foreach (SensorMeasurement result in _results)
            {
                res += String.Format("{0};", result);
            }

            Tracer.WriteLine(res);
        }

        /// <summary>
        /// Wraps a single result so that both overloads share one format.
        /// </summary>
        void TracerLogResults(SensorMeasurement _result)
        {
            TracerLogResults(new SensorMeasurement[] {_result});
        }

        /*
         * Since we query 4 bytes, only 24 bits (3 bytes) of it are the actual ID, the last 5 bits are the reserved for transponder status bits 
         */
        UInt32 GetTELID_ID(Byte[] _uid)
        {
            // Reads the first three bytes big-endian and ignores the fourth. Example: 12 34 56 xx
            // gives 0x123456.
            return (UInt32)((_uid[0] * 0x010000) + (_uid[1] * 0x0100) + (_uid[2]));
        }

        #endregion

        #region HELP

        public void ShowHelp()
        {
            // Keeps a single help window. While one is open, further calls return without creating
            // another.
            if(m_helpWindow != null && !m_helpWindow.IsClosed)
            {
                return;
            }
            // A new window is created whenever the stored one is null or closed, because a closed
            // WPF window cannot be shown again.
            m_helpWindow = new WindowHelp();
            // Owning it to the host window keeps it above that window and minimizes it along with
            // it.
            m_helpWindow.Owner = this.WindowOwner;
            m_helpWindow.Show();
        }

        private void Button_Help_Click(object sender, RoutedEventArgs e)
        {
            // Traces the click and then delegates to ShowHelp, so the single-window rule applies
            // here too.
            Tracer.WriteLine("Help button pressed");

            ShowHelp();
        }

        #endregion
    }
}
