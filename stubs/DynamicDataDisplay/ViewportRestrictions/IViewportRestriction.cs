// Stand-in for DynamicDataDisplay's viewport restriction: turns the proposed visible rectangle into the one shown.
using System;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
    public interface IViewportRestriction
    {
        Rect Apply(Rect oldVisible, Rect newVisible, Viewport2D viewport);

        event EventHandler Changed;
    }
}
