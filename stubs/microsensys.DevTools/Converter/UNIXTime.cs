// Stand-in for the vendor library's UNIX time converter: 4 bytes, most significant first, seconds since 1970-01-01 UTC; DateTimes are local time.
using System;

namespace microsensys.DevTools.Converter
{
    public static class UNIXTime
    {
        private static readonly DateTime s_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime UnixTimeArrayToDateTime(byte[] data)
        {
            uint seconds = (uint)(data[0] << 24 | data[1] << 16 | data[2] << 8 | data[3]);
            return s_epoch.AddSeconds(seconds).ToLocalTime();
        }

        public static byte[] DateTimeToUnixTimeArray(DateTime date)
        {
            uint seconds = (uint)(date.ToUniversalTime() - s_epoch).TotalSeconds;
            return new byte[] { (byte)(seconds >> 24), (byte)(seconds >> 16), (byte)(seconds >> 8), (byte)seconds };
        }
    }
}
