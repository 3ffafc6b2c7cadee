/*
 * Enums shared across the tool: the kind of tag operation, the reader's current activity, which
 * controls join an operation, how a field's bytes are interpreted, and the data view mode.
 */
using Control_RWdemo.SecondaryControls;

namespace Control_RWdemo.HelperClasses
{
    public enum RWOperations
    {
        READ,
        WRITE,
        WRITE_AND_LOCK,
        LOCK,
        /// <summary>
        /// Idle value that OperationParameters_Individual.Reset and PicoTagParameters.Reset
        /// restore.
        /// </summary>
        NULL

    }

    public enum ReaderOperations
    {
        SEARCHING_TAG,
        READING_TAG,
        WRITING_TAG,
        READING_TO_COMPARE,
        LOCKING,
        NONE,
        DETECTING_READER
    }
    public enum ControlFilterOption
    {
        NONE,
        /// <summary>
        /// RUNNING keeps only controls whose IsRunning is set when the field list is built, while
        /// offsets still count every control.
        /// </summary>
        RUNNING
    }


    public enum DataTypeEnum
    {
        num_byte,           //  1 byte
        num_sbyte,          //  1 byte
        num_ushort,         //  2 bytes
        num_short,          //  2 bytes
        num_uint,           //  4 bytes
        num_int,            //  4 bytes
        num_ulong,          //  8 bytes
        num_long,           //  8 bytes
        num_float,          //  4 bytes (32bit floating point)

        data_fill,          //  any length
        /// <summary>
        /// For WRITE and WRITE_AND_LOCK a skip field gets length 0 but still occupies its bytes in
        /// the layout.
        /// </summary>
        data_skip,          //  any length

        data_string_ASCII,  //  any length
        data_string_UTF8,   //  any length
        data_string_UTF16,  //  any length
        data_string_UTF32,  //  any length

        date_BCD_YYMMDD,    //  3 bytes
        date_BCD_DDMMYY,    //  3 bytes
        date_BCD_MMDDYY,    //  3 bytes

        date_BCD_YYYYMMDD,  //  4 bytes
        date_BCD_DDMMYYYY,  //  4 bytes
        date_BCD_MMDDYYYY,  //  4 bytes

        dateTime_BCD_YYMMDDHHMMSS, //  6 bytes
        dateTime_BCD_SSMMHHDDMMYY, //  6 bytes

        dateTime_BCD_YYMMDDWWHHMMSS, //  7 bytes
        dateTime_BCD_SSMMHHWWDDMMYY, //  7 bytes


        dateTime_UNIX, //  4 bytes

        NONE

    }


    public enum RwDemoDataMode
    {
        BASIC,
        ADVANCED,
        RAW
    }
}
