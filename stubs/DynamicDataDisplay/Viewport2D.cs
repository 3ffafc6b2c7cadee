// Stand-in for DynamicDataDisplay's Viewport2D: the data rectangle a plotter shows.
using System.Collections.Generic;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class Viewport2D
    {
        private Rect visible = new Rect(0, 0, 1, 1);

        public bool AutoFitToView { get; set; }

        public List<IViewportRestriction> Restrictions { get; } = new List<IViewportRestriction>();

        /// <summary>Fits to the data when AutoFitToView is set, then lets each restriction adjust the result.</summary>
        internal Rect Update(Rect dataBounds)
        {
            Rect newVisible = visible;
            if (AutoFitToView && !dataBounds.IsEmpty)
                newVisible = dataBounds;
            foreach (IViewportRestriction restriction in Restrictions)
                newVisible = restriction.Apply(visible, newVisible, this);

            // A single point or a flat line still needs a range to be scaled into.
            if (newVisible.Width <= 0)
                newVisible = new Rect(newVisible.X - 0.5, newVisible.Y, 1, newVisible.Height);
            if (newVisible.Height <= 0)
                newVisible = new Rect(newVisible.X, newVisible.Y - 0.5, newVisible.Width, 1);
            visible = newVisible;
            return visible;
        }
    }
}
