// Stand-in for DynamicDataDisplay's HorizontalDateTimeAxis: turns times into plot coordinates (days) and labels them as times.
using System;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public class HorizontalDateTimeAxis : FrameworkElement
    {
        public double ConvertToDouble(DateTime dateTime)
        {
            return dateTime.Ticks / (double)TimeSpan.TicksPerDay;
        }

        internal string GetLabel(double value)
        {
            return new DateTime((long)(value * TimeSpan.TicksPerDay)).ToLongTimeString();
        }
    }
}
