namespace Control_NDEFdemo.Commands
{
	/// <summary>
	/// some names for commands sent to the reader for storing additional information on the config file line.
	///  </summary>
	public struct NdefCommandNames 
	{
        #region Commands for setting additional information in script entries

        /// <summary>
        /// "based on PLAY SYSTEM_LOG ReaderID HEX &lt;value&gt;"
        /// </summary>
        public const string ReadReaderID = "reading Reader-ID";

        /// <summary>
        /// "based on CHECK ReaderMode HARDWARE"
        /// </summary>
        public const string GetHwInfo = "get HW Information";

        /// <summary>
        /// "based on PLAY SYSTEM_LOG ReaderMode * 0 &lt;NoError&gt;"
        /// </summary>
        public const string GetReaderMode = "get Reader Mode";

        /// <summary>
        /// "based on PLAY Antenna Info * 0 &lt;NoError&gt;"
        /// </summary>
        public const string GetAntennaInfo = "get Antenna Info";

        public const string StopScript = "Stop Script";

        public const string ReaderDetectProcedureCompleted = "reader Detected";

        #endregion //commands
    }//struct
}//namespace
