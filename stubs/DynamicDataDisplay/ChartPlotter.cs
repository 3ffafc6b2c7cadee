// Stand-in for DynamicDataDisplay's ChartPlotter: draws its line graphs scaled to fit, with the axis ranges as labels.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class ChartPlotter : Control
    {
        private const double LabelWidth = 40;
        private const double LabelHeight = 14;

        public ChartPlotter()
        {
            Children = new PlotterChildrenCollection();
            // These four children take no mouse or keyboard input in this stub, while
            // DynamicDataDisplay's navigation lets the user pan and zoom the chart with mouse and
            // keyboard.
            MouseNavigation = new MouseNavigation();
            KeyboardNavigation = new KeyboardNavigation();
            HorizontalAxisNavigation = new HorizontalAxisNavigation();
            VerticalAxisNavigation = new VerticalAxisNavigation();
            Children.Add(MouseNavigation);
            Children.Add(KeyboardNavigation);
            Children.Add(HorizontalAxisNavigation);
            Children.Add(VerticalAxisNavigation);
            Children.CollectionChanged += (s, e) => InvalidateVisual();
            Viewport = new Viewport2D();
        }

        public PlotterChildrenCollection Children { get; }

        public HorizontalDateTimeAxis HorizontalAxis { get; set; }

        public VerticalAxis VerticalAxis { get; set; }

        public MouseNavigation MouseNavigation { get; }

        public KeyboardNavigation KeyboardNavigation { get; }

        public HorizontalAxisNavigation HorizontalAxisNavigation { get; }

        public VerticalAxisNavigation VerticalAxisNavigation { get; }

        /// <summary>Kept only: the graphs added here carry no descriptions, so no legend is drawn.</summary>
        public bool LegendVisible { get; set; }

        public Viewport2D Viewport { get; }

        public LineGraph AddLineGraph(IPointDataSource pointSource, Color color, double thickness)
        {
            LineGraph lineGraph = new LineGraph(pointSource) { LinePen = new Pen(new SolidColorBrush(color), thickness) };
            lineGraph.Changed += (s, e) => InvalidateVisual();
            Children.Add(lineGraph);
            return lineGraph;
        }

        /// <summary>
        /// This stub draws only a framed area, the line graphs and one label at each end of the
        /// visible range per axis, whereas DynamicDataDisplay's ChartPlotter shows axes with tick
        /// labels and grid lines.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            List<LineGraph> graphs = Children.OfType<LineGraph>().ToList();
            Rect bounds = Rect.Empty;
            foreach (LineGraph graph in graphs)
                foreach (Point point in graph.DataSource.GetPoints())
                    bounds.Union(point);
            Rect visible = Viewport.Update(bounds);

            Rect area = new Rect(LabelWidth, 0, System.Math.Max(0, ActualWidth - LabelWidth), System.Math.Max(0, ActualHeight - LabelHeight));
            drawingContext.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), area);
            drawingContext.PushClip(new RectangleGeometry(area));
            foreach (LineGraph graph in graphs)
                graph.Render(drawingContext, visible, area);
            drawingContext.Pop();

            if (bounds.IsEmpty)
                return;
            if (VerticalAxis != null)
            {
                DrawLabel(drawingContext, VerticalAxis.GetLabel(visible.Y + visible.Height), area.Left, area.Top, true);
                DrawLabel(drawingContext, VerticalAxis.GetLabel(visible.Y), area.Left, area.Bottom - LabelHeight, true);
            }
            if (HorizontalAxis != null)
            {
                DrawLabel(drawingContext, HorizontalAxis.GetLabel(visible.X), area.Left, area.Bottom, false);
                DrawLabel(drawingContext, HorizontalAxis.GetLabel(visible.X + visible.Width), area.Right, area.Bottom, true);
            }
        }

        /// <summary>Draws a small label starting at x, or ending at x when alignRight is set.</summary>
        private void DrawLabel(DrawingContext drawingContext, string text, double x, double y, bool alignRight)
        {
            FormattedText formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 9, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            drawingContext.DrawText(formatted, new Point(alignRight ? x - formatted.Width - 2 : x, y));
        }
    }
}
