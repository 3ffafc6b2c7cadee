// Sensor demo: the jobs its non-WPF classes carry, and the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using Control_SENSORdemo.HelperClasses;
using Control_SENSORdemo.Settings;
using Xunit;

public class SensorDemoTests
{
    /// <summary>
    /// Builds one Telid 200 item: the type identifier padded with spaces to four ASCII characters,
    /// then the four bytes of the float in the machine's byte order, as BitConverter gives them.
    /// </summary>
    static byte[] T200Item(string type, float value) =>
        System.Text.Encoding.ASCII.GetBytes(type.PadRight(4)).Concat(BitConverter.GetBytes(value)).ToArray();

    [Fact]
    public void Telid200RawDecodesEachItemAndKeepsTimestampsInOrder()
    {
        // The header is 0x51, the measurement count (2 here), 'Y', then the values per measurement
        // (1), followed by one item per value.
        byte[] raw = new byte[] { 0x51, 2, (byte)'Y', 1 }.Concat(T200Item("1Y", 20.5f)).Concat(T200Item("10Y", 45f)).ToArray();
        SensorMeasurement[] m = SensorMeasurement.ParseFromTelid200Raw(raw);

        Assert.Equal(2, m.Length);
        // 20.5 and 45 are exact as floats, so the widened doubles compare equal with no tolerance.
        Assert.Equal((PhysicalSizes.Temperature, 20.5, "°C"), (m[0].Values[0].ValueType, m[0].Values[0].Magnitude, m[0].Values[0].Unit));
        Assert.Equal((PhysicalSizes.RelativeHumidity, 45.0, "%"), (m[1].Values[0].ValueType, m[1].Values[0].Magnitude, m[1].Values[0].Unit));
        // The older items are shifted back, the first one furthest.
        Assert.True(m[0].Timestamp < m[1].Timestamp);

        // The first header byte must be 0x51; here it is 0x50, so an exception is expected.
        Assert.Throws<ArgumentException>(() => SensorMeasurement.ParseFromTelid200Raw(new byte[] { 0x50, 1, (byte)'Y', 1 }));
        // The third header byte must be 'Y'; 'X' is rejected the same way.
        Assert.Throws<ArgumentException>(() => SensorMeasurement.ParseFromTelid200Raw(new byte[] { 0x51, 1, (byte)'X', 1 }));
        // A header announcing no values per measurement gives the announced measurements, empty, and returns.
        var noValues = System.Threading.Tasks.Task.Run(() => SensorMeasurement.ParseFromTelid200Raw(new byte[] { 0x51, 1, (byte)'Y', 0 }.Concat(T200Item("1Y", 20.5f)).ToArray()));
        // The parse runs on a task with a five-second wait, so a loop that never ends fails the
        // test instead of hanging the run.
        Assert.True(noValues.Wait(5000));
        Assert.Empty(Assert.Single(noValues.Result).Values);
    }

    [Fact]
    public void CalibrationWordsDecode()
    {
        var rf = new T412RfMicronCalibrationValues(new byte[] { 0, 0, 0x5A, 0x39, 0x83, 0xE1, 0xFA, 0xAE });
        // The five fields are checked together as one tuple against the eight raw bytes.
        Assert.Equal((0x5A3, 0x4C1, 0xF0F, 0x6AB, (byte)2), (rf.CODE1, rf.TEMP1, rf.CODE2, rf.TEMP2, rf.Version));

        var ms = new MSxxxx_CalibrationValues(new byte[] { 0x04, 0x00, 0, 1, 0, 2, 0, 3, 0, 4, 0, 5, 0x12, 0x34 });
        // The test expects C1 from bytes 2 and 3 (0, 1 gives 1) and C6 from the last two, read
        // high byte first (0x12, 0x34 gives 0x1234).
        Assert.Equal((1, 0x1234, true), ((int)ms.C1, (int)ms.C6, ms.IsValid));
        var uhf = new MSxxxx_CalibrationValues();
        foreach (byte addr in new byte[] { 0xA2, 0xA4, 0xA6, 0xA8, 0xAA })
            uhf.InitUhf_Wordx(addr, new byte[] { 0x01, 0x02 });
        // After five of the six word addresses have been written, the values still report invalid.
        Assert.False(uhf.IsValid);
        uhf.InitUhf_Wordx(0xAC, new byte[] { 0x01, 0x02 });
        // Writing the sixth word, at 0xAC, makes them valid and sets C6 from that word, high byte
        // first.
        Assert.Equal((0x0102, true), ((int)uhf.C6, uhf.IsValid));

        var bme = new byte[42];
        bme[0] = 0x34; bme[1] = 0x12; bme[29] = 0x12; bme[30] = 0x34; bme[31] = 0x56;
        var b = new BME280CalibrationValues(bme.ToList());
        // dig_T1 is read low byte first (0x34, 0x12 gives 0x1234). dig_H4 and dig_H5 share byte
        // 30: H4 = 0x12 << 4 | 0x34 & 0x0F = 0x124, and H5 = 0x56 << 4 | 0x34 >> 4 = 0x563.
        Assert.Equal((0x1234, 0x124, 0x563), ((int)b.dig_T1, (int)b.dig_H4, (int)b.dig_H5));

        // 2015-03-01, mode PA; Pmin 0, Pmax 10, Tmin -10, Tmax 85 as big-endian floats.
        var t243 = new T243CalibrationValues(new List<byte> { 0x04, 0x01, 0x29, 0x85, 0, 0, 0, 0, 0x41, 0x20, 0, 0, 0xC1, 0x20, 0, 0, 0x42, 0xAA, 0, 0 });
        // The expected date has no time of day, so CalibrationTime must come out at midnight.
        Assert.Equal((new DateTime(2015, 3, 1), "PA", 0f, 10f, -10f, 85f), (t243.CalibrationTime, t243.CalibrationMode, t243.Pmin, t243.Pmax, t243.Tmin, t243.Tmax));

        var w = new WeightCalibrationValues(new List<byte> { 0x09, 0x01, 0x40, 0x20, 0, 0, 0xFF, 0xFF, 0xFF, 0x9C });
        Assert.Equal((2.5, -100.0), (w.Weight_Gain, w.Weight_Offset));
    }

    [Fact]
    public void UnitsAndSymbols()
    {
        // For acceleration the index picks the axis symbol; temperature uses the default index.
        Assert.Equal(new[] { "x = ", "y = ", "z = " }, Enumerable.Range(0, 3).Select(i => SymbolsFunctions.GetSymbolFromPhysicalSize(PhysicalSizes.Acceleration, i)));
        Assert.Equal("T = ", SymbolsFunctions.GetSymbolFromPhysicalSize(PhysicalSizes.Temperature));
        // A code missing from the lookup ("15Y") or lacking its trailing Y ("25") maps to UNKNOWN.
        Assert.Equal(new[] { PhysicalSizes.WaterContent, PhysicalSizes.AirPressure, PhysicalSizes.Acceleration, PhysicalSizes.UNKNOWN, PhysicalSizes.UNKNOWN },
            new[] { "11Y", "25Y", "75Y", "15Y", "25" }.Select(PhysicalSizesFunctions.ParseFromTypeIdentifier));
        Assert.Equal(("hPa", "°C"), (UnitStrings.GetUnitString("25Y"), UnitStrings.GetUnitString(Units.Temp_GradCelsius)));
        var s = new SensorDemoSettings { TemperatureUnit = TemperatureUnits.Kelvin, PressureUnit = PressureUnits.psi };
        Assert.Equal(("K", "psi"), (s.GetTempUnitString(), s.GetPressureUnitString()));
    }

    [Fact]
    public void DecimalDigitsLookupPrefersTheMatchingProduct()
    {
        var s = new SensorDemoSettings();
        // NumDecDigits = { 3 } adds to the list the constructor creates; it does not replace it.
        var own = new DecimalDigits { PhSize = 1, SensorType = 2, Product = new Codebytes { ProductCode = 0x24, VersionCode = 0x31 }, NumDecDigits = { 3 } };
        var any = new DecimalDigits { PhSize = 1, SensorType = 2, NumDecDigits = { 1 } };
        s.DecDigitsList.AddRange(new[] { own, any });

        Assert.Same(own, s.GetDecimalDigits(1, 2, new Codebytes { ProductCode = 0x24, VersionCode = 0x31 }));
        // When no product matches, the entry without a product is used.
        Assert.Same(any, s.GetDecimalDigits(1, 2, new Codebytes { ProductCode = 0x20 }));
        // Without a product, the first entry in list order that matches size and type wins, here
        // own.
        Assert.Same(own, s.GetDecimalDigits(1, 2));
        Assert.Null(s.GetDecimalDigits(1, 3));

        var uhf = new DecimalDigits_UHF { PhSize = 5, SensorType = 2, Product = new Uhf_ProdStr { ProductGroup = "M", ProductCode = "C", ProductVersion = "0" } };
        s.DecDigitsList_UHF.Add(uhf);
        Assert.Same(uhf, s.GetDecimalDigits_UHF(5, 2, new DIN_ProductChars('M', 'C', '0')));
        // A differing version character gives null, because no UHF entry without a product exists
        // as a fallback.
        Assert.Null(s.GetDecimalDigits_UHF(5, 2, new DIN_ProductChars('M', 'C', '1')));
    }

    [Fact]
    public void RoundingUsesTheDigitsPerValueThenTheDefault()
    {
        var m = new SensorMeasurement(new SensorValue(PhysicalSizes.Temperature, 20.456, "°C"), new SensorValue(PhysicalSizes.RelativeHumidity, 45.56, "%"));
        // The first value takes 2 digits (20.456 becomes 20.46). The second has no entry, so it
        // falls back to the default 0 (45.56 becomes 46).
        m.RoundSensorValues(new DecimalDigits { NumDecDigits = { 2 } }, 0);
        Assert.Equal(new[] { 20.46, 46.0 }, m.Values.Select(v => v.Magnitude));
    }

    [Fact]
    public void SettingsOfVersion3MoveTheChargeTime()
    {
        string app = "SensorDemoTests";
        // Settings are saved under this application name and overwritten on each run.
        new SensorDemoSettings { SettingsVersion = 3, T412_02_ChargeTime_ms = 450, T4xx_ChargeTime_ms = 300, PressureUnit = PressureUnits.kPa }.Save(app);

        SensorDemoSettings s = SensorDemoSettings.Load(app);
        // Loading version 3 raises it to the current version, moves 450 into T4xx_ChargeTime_ms,
        // marks T412_02_ChargeTime_ms with int.MinValue, and keeps the pressure unit.
        Assert.Equal((SensorDemoSettings.CurrentSettingsVersion, 450, int.MinValue, 450, PressureUnits.kPa),
            (s.SettingsVersion, s.T4xx_ChargeTime_ms, s.T412_02_ChargeTime_ms, s.T4xxChargeTime_ms, s.PressureUnit));
    }
}
