// Stand-in for DynamicDataDisplay's LineGraph: draws its data source's points as one polyline.
using System;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class LineGraph
    {
        private Pen linePen;

        public LineGraph(IPointDataSource dataSource)
        {
            DataSource = dataSource;
            DataSource.DataChanged += (s, e) => Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raised when the points or the pen change, so the plotter redraws.</summary>
        internal event EventHandler Changed;

        public IPointDataSource DataSource { get; }

        public Pen LinePen
        {
            get { return linePen; }
            set
            {
                linePen = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Draws the points, scaled from the visible data rectangle into the screen area (y grows upward).</summary>
        internal void Render(DrawingContext drawingContext, Rect visible, Rect area)
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                bool first = true;
                foreach (Point point in DataSource.GetPoints())
                {
                    Point screen = new Point(area.X + (point.X - visible.X) / visible.Width * area.Width,
                        area.Bottom - (point.Y - visible.Y) / visible.Height * area.Height);
                    if (first)
                        context.BeginFigure(screen, false, false);
                    else
                        context.LineTo(screen, true, false);
                    first = false;
                }
            }
            drawingContext.DrawGeometry(null, LinePen, geometry);
        }
    }
}
