// Stand-in for DynamicDataDisplay's point data source: what a LineGraph reads and listens to.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public interface IPointDataSource
    {
        IEnumerable<Point> GetPoints();

        event EventHandler DataChanged;
    }
}
