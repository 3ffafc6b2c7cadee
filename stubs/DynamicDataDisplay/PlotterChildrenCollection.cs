// Stand-in for DynamicDataDisplay's plotter children collection.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class PlotterChildrenCollection : ObservableCollection<object>
    {
        public void RemoveAll(Type type)
        {
            foreach (object child in this.Where(c => type.IsInstanceOfType(c)).ToList())
                Remove(child);
        }
    }
}
