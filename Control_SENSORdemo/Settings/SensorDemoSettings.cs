/*
 * Holds the demo's user settings, which the library's XML serializer loads and saves under an
 * application name, and looks up per-sensor decimal-digit entries. Load reads the stored settings
 * or falls back to defaults, upgrades other versions to CurrentSettingsVersion and writes the
 * result straight back. GetDecimalDigits and GetDecimalDigits_UHF scan their lists in order and
 * return the first entry whose PhSize and SensorType match. They use the product info only to tell
 * a general entry from one tied to a product.
 */
namespace Control_SENSORdemo.Settings
{
    using Control_SENSORdemo.HelperClasses;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    public class SensorDemoSettings
    {
        /// <summary>
        /// Changing this makes Load restamp and resave every stored file whose version differs.
        /// </summary>
        public const int CurrentSettingsVersion = 4;
        public int SettingsVersion;

        /// <summary>
        /// ChargeTime for 412_02 20.12.2016
        /// </summary>
        [DefaultValue(int.MinValue)]
        public int T412_02_ChargeTime_ms;
        /// <summary>
        /// With [DefaultValue(int.MinValue)] above, XmlSerializer leaves T412_02_ChargeTime_ms out
        /// of the file once it holds int.MinValue; the constructor never sets it, so a fresh
        /// instance holds 0.
        /// </summary>
        public int T4xx_ChargeTime_ms;

        /// <summary>
        /// From Version 2 (since 9.8.2016)
        /// </summary>
        public int PauseBetweenScans_ms;

        /// <summary>
        /// From Version 2 (since 9.8.2016)
        /// </summary>
        public bool TurnOfFieldDuringPauseEnabled;
        public TemperatureUnits TemperatureUnit;
        public PressureUnits PressureUnit;
        public List<DecimalDigits> DecDigitsList;
        public List<DecimalDigits_UHF> DecDigitsList_UHF;

        /// <summary>
        /// ChargeTime for 412_02 and 413_02 later
        /// </summary>
        [XmlIgnore]
        public int T4xxChargeTime_ms
        {
            // Returns the larger charge time, so the int.MinValue marker never wins over a real
            // value: a migrated 250 gives Max(int.MinValue, 250) = 250, and defaults give Max(0,
            // 300) = 300.
            get { return Math.Max(this.T412_02_ChargeTime_ms, this.T4xx_ChargeTime_ms); }
        }

        public SensorDemoSettings()
        {
            // Version 0 marks a fresh instance, so Load migrates it and saves it on first use.
            this.SettingsVersion = 0;

            this.T4xx_ChargeTime_ms = 300;
            this.PauseBetweenScans_ms = 0;
            this.TurnOfFieldDuringPauseEnabled = true;
            this.TemperatureUnit = TemperatureUnits.GradCelsius;
            this.PressureUnit = PressureUnits.mbar;
            this.DecDigitsList = new List<DecimalDigits>();
            this.DecDigitsList_UHF = new List<DecimalDigits_UHF>();
        }

        #region Decimal Digits
        public DecimalDigits GetDecimalDigits(byte _phSize, byte _sensorType, Codebytes _TELID = null)
        {
            foreach (DecimalDigits dd in this.DecDigitsList)
            {
                // First match wins, so a general entry listed earlier hides later product-specific
                // entries for the same PhSize and SensorType.
                if (dd.PhSize != _phSize || dd.SensorType != _sensorType) continue;
                else if (dd.Product != null && _TELID != null)
                {
                    // An entry whose ProductCode and VersionCode are both 0 counts as general and
                    // matches any sensor.
                    if (!IsProductInfoInitialized(dd.Product))
                    {
                        return dd;
                    }
                    // Otherwise all four codes must equal the sensor's, and a mismatch moves on to
                    // the next entry; with a null Product or a null _TELID the entry matches on
                    // PhSize and SensorType alone.
                    if (CompareProducts(dd.Product, _TELID))
                    {
                        return dd;
                    }
                    else
                    {
                        continue;
                    }
                }
                else return dd;
            }
            // Null when no entry matches, including when the list is empty.
            return null;
        }

        private static bool IsProductInfoInitialized(Codebytes _prod)
        {
            // SubVerCode and AppCode are not looked at here.
            if (_prod.ProductCode == 0 && _prod.VersionCode == 0) return false;
            else return true;
        }

        /// <returns>TRUE if all char codes were equal</returns>
        private static bool CompareProducts(Codebytes _settings, Codebytes _sensor)
        {
            // A null on either side counts as not equal.
            if (_settings != null && _sensor != null)
            {
                if (_settings.ProductCode != _sensor.ProductCode) return false;
                if (_settings.VersionCode != _sensor.VersionCode) return false;
                if (_settings.SubVerCode != _sensor.SubVerCode) return false;
                if (_settings.AppCode != _sensor.AppCode) return false;
                return true;
            }
            else return false;
        }

        public DecimalDigits_UHF GetDecimalDigits_UHF(byte _phSize, byte _sensorType, DIN_ProductChars _TELID)
        {
            foreach (DecimalDigits_UHF dd in this.DecDigitsList_UHF)
            {
                if (dd.PhSize != _phSize || dd.SensorType != _sensorType) continue;
                else if (dd.Product != null && _TELID != null)
                {
                    // Here a product counts as set only when all three strings are exactly one
                    // character long, so the constructor's empty strings make an entry general.
                    if (!IsProductInfoInitialized(dd.Product))
                    {
                        return dd;
                    }
                    else if (CompareProducts(dd.Product, _TELID))
                    {
                        return dd;
                    }
                    else
                    {
                        continue; // IsProductInfoInitialized() to determine if settings are in use or NOT
                    }
                }
                else return dd;
            }
            return null;
        }
        #endregion Decimal Digits

        #region Pressure Unit
        public string GetPressureUnitString()
        {
            switch (this.PressureUnit)
            {
                case PressureUnits.atm: return "atm";
                case PressureUnits.kPa: return "kPa";
                case PressureUnits.psi: return "psi";
                case PressureUnits.mmHg: return "mmHg";
                // The default branch covers mbar and any value not listed above.
                default: return "mbar";
            }
        }
        #endregion Pressure Unit

        #region Temperature
        public string GetTempUnitString()
        {
            switch (this.TemperatureUnit)
            {
                case TemperatureUnits.GradFahrenheit:
                    return "°F";
                case TemperatureUnits.GradRankine:
                    return "°R";
                case TemperatureUnits.Kelvin:
                    return "K";
                default:
                    // Default covers GradCelsius and any unlisted value.
                    return "°C";
            }
        }
        #endregion Temperature

        internal bool Save(string _appName)
        {
            // Returns the library's success flag unchanged.
            return microsensys.DevTools.Serializer.XML.SaveSettings.Save<SensorDemoSettings>(_appName, this);
        }

        private static bool IsProductInfoInitialized(Uhf_ProdStr _prodInfo)
        {
            if (_prodInfo.ProductGroup.Length == 1 && _prodInfo.ProductCode.Length == 1
                && _prodInfo.ProductVersion.Length == 1) return true;
            else return false;
        }

        /// <returns>TRUE if all char codes were equal</returns>
        private static bool CompareProducts(Uhf_ProdStr _settingsInfo, DIN_ProductChars _sensorInfo)
        {
            if (_settingsInfo != null && _sensorInfo != null)
            {
                if (!IsProductInfoInitialized(_settingsInfo)) return false;
                // Each check compares the sensor's value with the single character of the stored
                // string; settings ("A", "B", "C") match a sensor reporting A, B and C.
                if (_sensorInfo.ProductGroup != _settingsInfo.ProductGroup[0]) return false;
                if (_sensorInfo.ProductCode != _settingsInfo.ProductCode[0]) return false;
                if (_sensorInfo.ProductVersion != _settingsInfo.ProductVersion[0]) return false;
                return true;
            }
            else return false;
        }

        public static SensorDemoSettings Load(string _appName)
        {
            SensorDemoSettings sett;
            // When the library reports failure, defaults replace whatever came back.
            if (!microsensys.DevTools.Serializer.XML.SaveSettings.Load<SensorDemoSettings>(_appName, out sett))
            {
                sett = new SensorDemoSettings();
            }
            // 20.12.2016
            if (sett.SettingsVersion != CurrentSettingsVersion)
            {
                // From version 3 the value in T412_02_ChargeTime_ms moves to T4xx_ChargeTime_ms,
                // and the old field gets int.MinValue so the serializer drops it and
                // T4xxChargeTime_ms picks the moved value.
                if (sett.SettingsVersion == 3)
                {
                    sett.T4xx_ChargeTime_ms = sett.T412_02_ChargeTime_ms;
                    sett.T412_02_ChargeTime_ms = int.MinValue;
                }
                // Any other differing version, higher ones included, is only restamped, then saved
                // at once so the migration runs a single time.
                sett.SettingsVersion = CurrentSettingsVersion;
                microsensys.DevTools.Serializer.XML.SaveSettings.Save<SensorDemoSettings>(_appName, sett);
            }
            return sett;
        }
    }

    public class DecimalDigits
    {
        public byte PhSize;
        public byte SensorType;
        /// <summary>
        /// Optional
        /// </summary>
        public Codebytes Product;
        public List<int> NumDecDigits;
        public DecimalDigits()
        {
            this.SensorType = 0;
            this.Product = new Codebytes();
            this.NumDecDigits = new List<int>();
        }
    }

    public class DecimalDigits_UHF
    {
        public byte PhSize;
        public byte SensorType;
        /// <summary>
        /// Optional
        /// </summary>
        public Uhf_ProdStr Product;
        public List<int> NumDecDigits;
        public DecimalDigits_UHF()
        {
            this.SensorType = 0;
            // Empty strings leave the product unset, so a new UHF entry matches any sensor with
            // the same PhSize and SensorType.
            this.Product = new Uhf_ProdStr();
            this.NumDecDigits = new List<int>();
        }
    }

    public class Uhf_ProdStr
    {
        public string ProductGroup;
        public string ProductCode;
        public string ProductVersion;
        public Uhf_ProdStr()
        {
            this.ProductGroup = "";
            this.ProductCode = "";
            this.ProductVersion = "";
        }
    }
}
