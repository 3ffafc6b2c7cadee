/*
 * Pins a plot's visible area to fixed X and Y ranges by replacing every requested viewport
 * rectangle with the one spanned by the Min and Max fields.
 */
using System;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace Control_SENSORdemo.SecondaryControls
{
    public class ViewportAxesRangeRestriction : IViewportRestriction
    {
        public double MaxX;
        public double MinX;
        public double MinY;
        public double MaxY;                
        public Rect Apply(Rect oldVisible, Rect newVisible, Microsoft.Research.DynamicDataDisplay.Viewport2D viewport)
        {
            newVisible.X = MinX;
            // Rect's Width and Height setters throw when MaxX is below MinX or MaxY is below MinY.
            newVisible.Width = MaxX - MinX;
            newVisible.Y = MinY;
            newVisible.Height = MaxY - MinY;

            return newVisible;
        }

        public event EventHandler Changed;
    }
}
