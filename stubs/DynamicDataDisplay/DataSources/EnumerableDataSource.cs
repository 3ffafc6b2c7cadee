// Stand-in for DynamicDataDisplay's EnumerableDataSource<T>: maps items to points and reports when the items change.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public class EnumerableDataSource<T> : IPointDataSource
    {
        private readonly IEnumerable<T> data;
        private Func<T, double> xMapping;
        private Func<T, double> yMapping;

        public EnumerableDataSource(IEnumerable<T> data)
        {
            this.data = data;
            if (data is INotifyCollectionChanged observable)
                observable.CollectionChanged += (s, e) => RaiseDataChanged();
        }

        public event EventHandler DataChanged;

        public void SetXMapping(Func<T, double> mapping)
        {
            xMapping = mapping;
            RaiseDataChanged();
        }

        public void SetYMapping(Func<T, double> mapping)
        {
            yMapping = mapping;
            RaiseDataChanged();
        }

        public IEnumerable<Point> GetPoints()
        {
            if (xMapping == null || yMapping == null)
                yield break;
            foreach (T item in data)
                yield return new Point(xMapping(item), yMapping(item));
        }

        private void RaiseDataChanged()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
