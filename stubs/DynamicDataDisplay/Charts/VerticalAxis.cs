// Stand-in for DynamicDataDisplay's VerticalAxis: labels plot values.
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public class VerticalAxis : FrameworkElement
    {
        internal string GetLabel(double value)
        {
            return value.ToString("G4");
        }
    }
}
