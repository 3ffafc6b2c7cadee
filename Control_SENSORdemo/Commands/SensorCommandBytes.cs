/*
 * Holds the fixed command codes and parameter byte arrays that other code sends to sensor
 * transponders, as public static fields grouped by transponder family, plus one helper that builds
 * a calibration parameter array at call time.
 */
namespace Control_SENSORdemo.Commands
{
    using microsensys.DevTools.Communication.Protocols.iIDv4;

    public struct SensorCommandBytes
    {
        public static byte get_iIDL_Sensor_CMD = 189;
        /// <summary>
        /// Parameter to get the TELID and product code
        /// </summary>
        public static byte[] get_iIDL_TELIDData_Param = new byte[] { 252, 0 };
        public static byte[] get_iIDL_SensorData_Param = new byte[] { 255, 0 };
        /// <summary>
        /// These arrays are shared static instances, so writing into one changes it for every later
        /// command that uses it.
        /// </summary>
        public static byte[] get_iIDL_ReadBlock3_Param = { 3 };
        public static byte[] get_iIDL_ReadBlock4_Param = { 4 };
        public static byte[] get_iIDL_ReadBlock5_Param = { 5 };

        /// <summary>
        /// Returns a new three-byte array on each call, so a caller may change it without affecting
        /// others; for _physType 2 and _sensorByte 5 it gives {2, 5, 1}.
        /// </summary>
        public static byte[] get_iIDL_GetSensor_GetCalibrationParams(byte _physType, byte _sensorByte)
        {
            return new byte[] { _physType, _sensorByte, 1 };
        }

        #region UHF
        public static byte set_T201_Out_CMD = 214;

        public static byte[] setAutoOffUhfParams = new byte[] { 0x10, 0x50 };

        //======================    T41D    ===========================
        public static byte[] getTemperature412EM_Params = new byte[] { 1, 1 };
        public static byte[] getTemperature412IDSInt_Params = new byte[] { 1, 2, 0 };
        public static byte[] getTemperature412TEGO_Params = new byte[] { 1, 3, 0 };

        //======================    402    ===========================
        public static byte[] getT403_IO_CMDs = UHF_CMDs.ReadWords;

        /// <summary>
        /// C# has no octal literals, so 032 here is decimal 32.
        /// </summary>
        public static byte[] getT403_IO_Params = new byte[] { 1, 1, 0, 0, 032, 1 };

        //======================    412 rf micron    ============================
        /// <summary>
        /// 'MG0' (0x4d 0x47 0x30)
        /// </summary>
        public static byte[] getSensor412rfmicronCalib_Params = new byte[] { 1, 0x4d, 71, 48, 1, 0 };

        /// <summary>
        /// 'MG0' (0x4d 0x47 0x30)
        /// </summary>
        public static byte[] getSensor412rfmicronValue_Params = new byte[] { 1, 0x4d, 71, 48, 0, 1 };
        #endregion
    }
}
