// Stand-in for the vendor library's BCD date converter: {YY,MM,DD,[WW],HH,MM,SS}, one BCD byte each, years 2000-2099, WW = day of week 0 (Sunday) to 6.
using System;

namespace microsensys.DevTools.Converter
{
    public static class BCD
    {
        private static int FromBcd(byte b)
        {
            return (b >> 4) * 10 + (b & 0x0F);
        }

        private static byte ToBcd(int value)
        {
            return (byte)(((value / 10) << 4) | (value % 10));
        }

        public static DateTime ArrayToDate(byte[] data)
        {
            return new DateTime(2000 + FromBcd(data[0]), FromBcd(data[1]), FromBcd(data[2]));
        }

        public static DateTime ArrayToDateTime(byte[] data, bool withWeekday)
        {
            int t = withWeekday ? 4 : 3;
            return new DateTime(2000 + FromBcd(data[0]), FromBcd(data[1]), FromBcd(data[2]), FromBcd(data[t]), FromBcd(data[t + 1]), FromBcd(data[t + 2]));
        }

        public static byte[] DateToArray(DateTime date)
        {
            return new byte[] { ToBcd(date.Year % 100), ToBcd(date.Month), ToBcd(date.Day) };
        }

        public static byte[] DateTimeToArray(DateTime date, bool withWeekday)
        {
            if (withWeekday)
                return new byte[] { ToBcd(date.Year % 100), ToBcd(date.Month), ToBcd(date.Day), ToBcd((int)date.DayOfWeek), ToBcd(date.Hour), ToBcd(date.Minute), ToBcd(date.Second) };
            return new byte[] { ToBcd(date.Year % 100), ToBcd(date.Month), ToBcd(date.Day), ToBcd(date.Hour), ToBcd(date.Minute), ToBcd(date.Second) };
        }
    }
}
