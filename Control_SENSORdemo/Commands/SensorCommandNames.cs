/*
 * Holds fixed text labels for reader commands and sensor requests as string constants on a struct
 * with no instance data, so callers use them without creating anything. The groups are reader
 * queries, script and search control, calibration reads, sensor reads per transponder type, RF and
 * auto-off switching, and ISO18000-6C open, block write and close. Because they are const, their
 * text is copied into every compiled caller, so changing a value means rebuilding those callers.
 */
namespace Control_SENSORdemo.Commands
{
    public struct SensorCommandNames
    {
        /// <summary>
        /// These two entries, for a stop by the user and for the reader identifier, sit apart from
        /// the command requests that follow.
        /// </summary>
        public const string USER_STOP = "Stopped by user";
        public const string READER_ID = "Reader-ID";

        /// <summary>
        /// Queries for the reader's hardware, modes, auto-off setting and antenna; none of these
        /// values ends in an underscore.
        /// </summary>
        public const string GET_HW_INFO = "get HW Information";
        public const string GET_READER_MODE = "get Reader Mode";
        public const string GET_BUTTON_MODE = "get Reader Button Mode";
        public const string GET_AUTO_OFF = "get Auto Off HF/UHF";
        public const string GET_ANTENNA_INFO = "get Antenna Info";

        public const string GET_UHF_PARAMETERS = "get UHF parameters";

        /// <summary>
        /// Every value in the file differs from every other, so comparing the text alone tells any
        /// two commands apart.
        /// </summary>
        public const string STOP_SCRIPT = "Stop SCRIPT";
        public const string READER_DETECT_COMPLETED = "reader Detected";
        /// <summary>
        /// The two antenna selectors differ only by the word bus, and both end in an underscore
        /// like the sensor and calib entries further down.
        /// </summary>
        public const string SELECT_ANTENNA = "select IND 0906 Antenna_";
        public const string SELECT_ANTENNA_BUS = "select IND 0906 Antenna bus_";
        public const string START_SEARCHING = "start searching";
        public const string TELID_SEARCH = "search for a TELID";
        public const string iIDL_GetSensor_StartGetCalib = "start get calibration";
        /// <summary>
        /// These two calibration reads differ only in the TELID number, 241 or 243.
        /// </summary>
        public const string TELID241_GETCalib = "get TELID 241 calibration";
        public const string TELID243_GETCalib = "get TELID 243 calibration";

        public const string IMMS_GETCalibValues = "get Calibration values D8101A (IMMMS)";
        public const string WeightModule_GETCalib = "get Weight Module calibration";

        public const string TELID_GET_SENSOR = "get TELID sensor values";
        public const string TELID201_SetLED = "set TELID 201 out LED";
        public const string TELID_GetSensorCompleted = "get TELID Sensor values completed";

        /// <summary>
        /// From here on, sensor and calibration labels name the TELID type first and end in an
        /// underscore, as in TELID411 sensor_.
        /// </summary>
        public const string TELID403_GetSensor = "TELID403 sensor_";
        public const string TELID411_GetSensor = "TELID411 sensor_";
        public const string TELID412_GetSensor = "TELID412 sensor_";
        public const string TELID412HT_GetSensor = "TELID412.HT sensor_";
        public const string TELID443_GetSensor = "TELID443 sensor_";
        public const string TELID473R1_GetSensor = "TELID473.R1 sensor_";
        public const string TELID412RFmicron_GetSensor = "TELID412.Rfmicron sensor_";
        public const string TELID412RFmicron_GetCalib = "TELID412.Rfmicron calib_";
        public const string TELID432stripe_GetSensor = "TELID432.strip sensor_";
        /// <summary>
        /// There are six numbered calibration labels, calib1_ to calib6_, then one temperature read
        /// and four pressure reads set apart by 02BA, 05BA, 14BA and 30BA.
        /// </summary>
        public const string TELID44x_GetCalib1 = "TELID44x calib1_";
        public const string TELID44x_GetCalib2 = "TELID44x calib2_";
        public const string TELID44x_GetCalib3 = "TELID44x calib3_";
        public const string TELID44x_GetCalib4 = "TELID44x calib4_";
        public const string TELID44x_GetCalib5 = "TELID44x calib5_";
        public const string TELID44x_GetCalib6 = "TELID44x calib6_";
        public const string TELID44x_GetSensorT = "TELID44x sensorT_";
        public const string TELID44x_GetSensorP_02BA = "TELID44x sensorP-02BA_";
        public const string TELID44x_GetSensorP_05BA = "TELID44x sensorP-05BA_";
        public const string TELID44x_GetSensorP_14BA = "TELID44x sensorP-14BA_";
        public const string TELID44x_GetSensorP_30BA = "TELID44x sensorP-30BA_";

        public const string AUTO_OFF_UHF = "Set AutoOff";

        /// <summary>
        /// ON and OFF share one prefix, so the two values differ only in their last word.
        /// </summary>
        public const string SET_RFSTATE_ON = "Set RF State ON";
        public const string SET_RFSTATE_OFF = "Set RF State OFF";

        public const string CUSTOM_OPEN = "Custom Ext Open";
        public const string TELID412HT02_GetSensor = "TELID412.HT 02 sensor_";
        public const string TELID451_GetSensor = "TELID451 sensor_";
        public const string CUSTOM_CLOSE = "Custom Ext Close";
        /// <summary>
        /// This value differs from AUTO_OFF_UHF only by the leading Re, in mixed case as written:
        /// ReSet AutoOff versus Set AutoOff.
        /// </summary>
        public const string RESET_AUTO_OFF = "ReSet AutoOff";

        /// <summary>
        /// Open, BlockWrite and Close share the ISO18000-6C_ prefix.
        /// </summary>
        public const string ISO18000_Open = "ISO18000-6C_Open";
        public const string ISO18000_BlockWrite = "ISO18000-6C_BlockWrite";
        public const string TELID412_Fuji_GetSensor = "TELID412+Fuji sensor_";
        public const string ISO18000_Close = "ISO18000-6C_Close";

        /// <summary>
        /// These are four reads for one TELID412+Rocky100 combination, told apart by the chip name
        /// before sensor_.
        /// </summary>
        public const string TELID412_Rocky100_GetSensor_TMP121 = "TELID412+Rocky100+TMP121 sensor_";
        public const string TELID412_Rocky100_GetSensor_ADS1118 = "TELID412+Rocky100+ADS1118 sensor_";
        public const string TELID412_Rocky100_GetSensor_BME280 = "TELID412+Rocky100+BME280 sensor_";
        public const string TELID412_Rocky100_GetSensor_ADXL362 = "TELID412+Rocky100+ADXL362 sensor_";
        public const string TELID412_R_GetSensor = "TELID412.R sensor_";
        public const string TELID432_R_GetCalib1 = "TELID432.R calib1_";
        public const string TELID432_R_GetCalib2 = "TELID432.R calib2_";
        public const string TELID432_R_GetSensor = "TELID432.R sensor_";

        public const string TELID442_R_GetCalib1 = "TELID442.R calib1_";
        public const string TELID442_R_GetCalib2 = "TELID442.R calib2_";
        public const string TELID442_R_GetSensor = "TELID442.R sensor_";

        /// <summary>
        /// The extra spacing only aligns the lines; it lies outside the strings and changes no
        /// text.
        /// </summary>
        public const string TELID452_R_GetSensor            = "TELID452.R sensor_";
        public const string TELID452_R_T_ADC_GetSensor      = "TELID452.R.T-ADC sensor_";
        public const string TELID452_R_T_Temp_GetSensor     = "TELID452.R.T-Temp sensor_";

        public const string TELID482_R_GetSensor            = "TELID482.R sensor_";

        public const string TELID492_R_GetCalib1            = "TELID492.R calib1_";
        public const string TELID492_R_GetCalib2            = "TELID492.R calib2_";
        public const string TELID492_R_GetSensor            = "TELID492.R sensor_";

        public const string TELID422_R_L_GetSensor          = "TELID422.R.l sensor_";
        public const string TELID422_R_UV_GetSensor         = "TELID422.R.uv sensor_";
        public const string TELID422_R_LUV_GetSensor_LUX    = "TELID422.R.l.uv LUX sensor_";
        public const string TELID422_R_LUV_GetSensor_UVI    = "TELID422.R.l.uv UVI sensor_";

        /// <summary>
        /// The stored text is what counts, not the member name: TELID443_AS321X_AdcTemp holds
        /// TELID442.AL sensor_.
        /// </summary>
        public const string TELID451_AS321X_AdcTemp         = "TELID451.CiS sensor_";
        public const string TELID443_AS321X_AdcTemp         = "TELID442.AL sensor_";
    }
}
