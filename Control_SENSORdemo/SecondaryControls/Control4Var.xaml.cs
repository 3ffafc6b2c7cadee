/*
 * Drives one sensor-tag panel. A type-setting call runs once and uses either four HF code bytes or
 * three DIN characters to decide which value labels, plotters and grid columns stay visible, what
 * name and picture are shown, and which pen colours the line graphs get. Measurement batches then
 * come in through AddNewSensorMeasurements, which moves onto the UI thread, appends each value to
 * one of four time series behind plotter1 to plotter4, updates the text labels and stores the
 * batch for logging. RSSI readings are queued per antenna, and the oldest matching one is attached
 * to the next batch for that antenna. GetLogInfo later turns the stored batches and the tag
 * identity into a log object, or returns null for excluded tags. The type-setting methods touch
 * controls directly and expect the UI thread; the measurement, RSSI, antenna and quality setters
 * dispatch themselves.
 */
using Control_SENSORdemo.HelperClasses;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;
using SharedClasses;
using System;
using System.Collections.Generic;
using System.Media;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Control_SENSORdemo.SecondaryControls
{
    public partial class Control4Var : UserControl
    {
        #region Fields
        /// <summary>
        /// One time series per plotter. Value i of a measurement always goes to entry i here, and
        /// the string constructor wraps entry i in the data source of plotter i+1. Only that
        /// constructor creates the list, so it stays null when only the parameterless constructor
        /// runs.
        /// </summary>
        private readonly List<ValuePointCollection> valuesPlotList;
        #region Plot
        /// <summary>
        /// Lowest and highest magnitude seen across all four series together, not per series.
        /// Starting at the opposite extreme doubles makes the first real value replace both.
        /// AddNewSensorValues also widens both in place after every batch.
        /// </summary>
        private double valuesMinY = Double.MaxValue;
        private double valuesMaxY = Double.MinValue;
        #endregion
        #region Measurements Save
        /// <summary>
        /// Every measurement handed to AddNewSensorMeasurements, in arrival order, each with its
        /// RSSI entry attached. GetLogInfo numbers its log rows by position in this list. This
        /// class only adds to it, so it grows for the life of the control.
        /// </summary>
        private readonly List<SensorMeasurement> m_MeasurementList = new List<SensorMeasurement> { };
        #endregion
        #region Value Cache
        /// <summary>
        /// RSSI readings waiting for a measurement batch. SetRssiValue appends one per call. Each
        /// batch takes and removes the first entry whose AntNumber matches, so readings for one
        /// antenna are used oldest first. ClearRssiValues drops them all.
        /// </summary>
        private List<RssiValueInfo> m_LastRssiValues = new List<RssiValueInfo> { };
        #endregion
        #region RFmicron
        /// <summary>
        /// Quality byte currently drawn. The quality setter skips the dispatch when the new byte
        /// equals it. The starting value 0 matches the empty label the layout begins with.
        /// </summary>
        private byte m_LastRFmDataQuality = 0;
        #endregion
        /// <summary>
        /// Latch shared by both type-setting methods. Whichever runs first to completion sets it,
        /// and after that both return without changing layout, name or colours.
        /// </summary>
        private bool m_TypeSet;
        /// <summary>
        /// Newest RSSI reading from SetRssiValue, cleared after every measurement batch. The copy
        /// queued in m_LastRssiValues is a separate instance, so clearing this field does not
        /// affect the queue.
        /// </summary>
        private RssiValueInfo m_LastRssiValue = null;
        /// <summary>
        /// Backing store for Calibration. The property setter, not this field, triggers the
        /// calibration text.
        /// </summary>
        private object m_Calibration;
        /// <summary>
        /// When true, AddNewSensorValues gives all four plotters one shared viewport restriction.
        /// It is built from the common Y extremes and the time span of series 0.
        /// </summary>
        private readonly bool m_PlotSyncVerticalAxis = false;
        /// <summary>
        /// When true, AddNewSensorValues repeats the previous value of each series at the new
        /// timestamp before adding the new value.
        /// </summary>
        private readonly bool m_PlotForceVerticalTransitionLine = false;
        #endregion
        #region Properties
        /// <summary>
        /// Reads and writes the content of the serial label, so the value is whatever that label
        /// holds. GetLogInfo copies it into the log.
        /// </summary>
        public string SerialNumber
        {
            get { return labelTELID_ID.Content.ToString(); }
            set { labelTELID_ID.Content = value; }
        }
        /// <summary>
        /// Stored as the group box header. The type-setting methods build it. GetLogInfo refuses to
        /// log any name that contains "unknown", so the header text also carries that decision.
        /// </summary>
        public string ProductName
        {
            get { return groupBoxTELID_Type.Header.ToString(); }
            set { groupBoxTELID_Type.Header = value; }
        }
        /// <summary>
        /// Calibration Indicator - Handle Accordingly
        /// T243CalibrationValues: T243
        /// </summary>
        public object Calibration
        {
            get
            {
                return m_Calibration;
            }
            // Storing the calibration type checked below also writes its pressure range, mode and
            // date into labelValue3. Any other object, including null, is only stored and changes
            // nothing on screen.
            set
            {
                m_Calibration = value;

                if (m_Calibration is T243CalibrationValues)
                    AddGarvizaCalibrationInfo(m_Calibration as T243CalibrationValues);
            }
        }
        /// <summary>
        /// T201 Properties
        /// </summary>
        public byte T201_LED_State
        {
            // Reads the toggle through Dispatcher.Invoke, so any thread may ask; the caller blocks
            // until the UI thread has read it. The value is returned after the invoke completes,
            // so the captured result is already set.
            get
            {
                byte result = 0;

                this.Dispatcher.Invoke(() =>
                {
                    if (toggleButton_T201.IsChecked.Value)
                        result = 0; // Checked
                    else
                        result = 2; // Unchecked
                });

                return result;
            }
        }
        /// <summary>
        /// DIN Product Infos
        /// </summary>
        public DIN_ProductChars TELID_DIN_ProductInfo { get; private set; } = null;
        /// <summary>
        /// Filled by SetType_PcVcSVcAc. It starts as an empty Codebytes, and SetType_PgPcPv sets it
        /// to null. GetLogInfo checks it before the DIN product info, so before any type is set,
        /// the HF log branch is the one taken.
        /// </summary>
        public Codebytes TELID_HF_BytesCodes { get; private set; } = new Codebytes();
        public byte[] T44x_TempBytes { get; set; }
        #endregion
        #region Constructors
        /// <summary>
        /// Puts every optional part into its starting state: value labels show "--" and are
        /// collapsed, the small labels above the plotters are hidden, and the RSSI parts and all
        /// four plotters are off. The type-setting methods later turn on only what the detected
        /// type needs.
        /// </summary>
        public Control4Var()
        {
            // Creates the named controls from the XAML; every line below relies on them existing.
            InitializeComponent();
            labelValue1.Content = "--";
            labelValue1.Visibility = Visibility.Collapsed;
            labelValue2.Content = "--";
            labelValue2.Visibility = Visibility.Collapsed;
            labelValue3.Content = "--";
            labelValue3.Visibility = Visibility.Collapsed;
            label_MiniValue1.Text = "--";
            // Hidden, unlike Collapsed, keeps the element's space in the layout, so the header row
            // above each plotter keeps its height before a value arrives.
            label_MiniValue1.Visibility = Visibility.Hidden;
            label_MiniValue2.Text = "--";
            label_MiniValue2.Visibility = Visibility.Hidden;
            label_MiniValue3.Text = "--";
            label_MiniValue3.Visibility = Visibility.Hidden;
            label_MiniValue4.Text = "--";
            label_MiniValue4.Visibility = Visibility.Hidden;
            // The antenna text, LED toggle and RSSI parts stay hidden until SetAntenna, the HF
            // branch for I/O version 0x05, and SetRssiValue reveal them.
            labelAnt.Visibility = Visibility.Hidden;
            toggleButton_T201.Visibility = Visibility.Hidden;
            label_Rssi.Visibility = Visibility.Hidden;
            textBlock_RssiValue.Visibility = Visibility.Hidden;
            rssiBorder.Visibility = Visibility.Hidden;
            label_RssiBorder.Visibility = Visibility.Hidden;
            // The five signal rectangles sit on top of each other, left-aligned, with widths
            // growing from 10 to 50. SetRssiValue shows only one of them to draw the bar length.
            rect_Rssi_1.Visibility = Visibility.Collapsed;
            rect_Rssi_2.Visibility = Visibility.Collapsed;
            rect_Rssi_3.Visibility = Visibility.Collapsed;
            rect_Rssi_4.Visibility = Visibility.Collapsed;
            rect_Rssi_5.Visibility = Visibility.Collapsed;
            // The serial label starts with fixed text; the string constructor replaces it with the
            // identifier it is given.
            labelTELID_ID.Content = "1750";
            // All plotters start collapsed. Each type branch makes visible exactly the plotters
            // whose series it expects to be filled.
            plotter1.Visibility = Visibility.Collapsed;
            plotter2.Visibility = Visibility.Collapsed;
            plotter3.Visibility = Visibility.Collapsed;
            plotter4.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so the controls exist and are reset
        /// before the identifier and data series are set up.
        /// </summary>
        public Control4Var(string _telidID) : this()
        {
            labelTELID_ID.Content = _telidID;
            valuesPlotList = new List<ValuePointCollection>();

            // Exactly four series are always created, one per plotter. The platform flags only
            // choose which ValuePointCollection constructor builds them.
            if (microsensys.DevTools.Platform.IsMSSComputer || microsensys.DevTools.Platform.IsMSSAdvanced)
                while (valuesPlotList.Count < 4)
                    valuesPlotList.Add(new ValuePointCollection(10000));
            else
                while (valuesPlotList.Count < 4)
                    valuesPlotList.Add(new ValuePointCollection());

            // Each plotter gets its own data source over the matching series. X is the timestamp
            // converted by that plotter's own date axis, and Y is the stored value. AddLineGraph
            // adds the LineGraph child that the type-setting methods later search for and
            // recolour, so these starting colours remain only where no recolouring happens.
            EnumerableDataSource<ValuePoint> dataSource1 = new EnumerableDataSource<ValuePoint>(valuesPlotList[0]);
            dataSource1.SetXMapping(x => dateAxis.ConvertToDouble(x.Timestamp));
            dataSource1.SetYMapping(y => y.Value);
            plotter1.AddLineGraph(dataSource1, Colors.Blue, 1);
            EnumerableDataSource<ValuePoint> dataSource2 = new EnumerableDataSource<ValuePoint>(valuesPlotList[1]);
            dataSource2.SetXMapping(x => dateAxis2.ConvertToDouble(x.Timestamp));
            dataSource2.SetYMapping(y => y.Value);
            plotter2.AddLineGraph(dataSource2, Colors.Green, 1);
            EnumerableDataSource<ValuePoint> dataSource3 = new EnumerableDataSource<ValuePoint>(valuesPlotList[2]);
            dataSource3.SetXMapping(x => dateAxis3.ConvertToDouble(x.Timestamp));
            dataSource3.SetYMapping(y => y.Value);
            plotter3.AddLineGraph(dataSource3, Colors.Black, 1);
            EnumerableDataSource<ValuePoint> dataSource4 = new EnumerableDataSource<ValuePoint>(valuesPlotList[3]);
            dataSource4.SetXMapping(x => dateAxis4.ConvertToDouble(x.Timestamp));
            dataSource4.SetYMapping(y => y.Value);
            plotter4.AddLineGraph(dataSource4, Colors.Red, 1);
        }
        #endregion
        #region User Methods
        /// <summary>
        /// Runs on Loaded. It removes the mouse, keyboard and axis navigation children from each
        /// plotter so the graphs cannot be panned or zoomed by hand, then hides the legends.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            plotter1.Children.RemoveAll(plotter1.MouseNavigation.GetType());
            plotter1.Children.RemoveAll(plotter1.KeyboardNavigation.GetType());
            plotter1.Children.RemoveAll(plotter1.HorizontalAxisNavigation.GetType());
            plotter1.Children.RemoveAll(plotter1.VerticalAxisNavigation.GetType());
            plotter1.LegendVisible = false;

            plotter2.Children.RemoveAll(plotter2.MouseNavigation.GetType());
            plotter2.Children.RemoveAll(plotter2.KeyboardNavigation.GetType());
            plotter2.Children.RemoveAll(plotter2.HorizontalAxisNavigation.GetType());
            plotter2.Children.RemoveAll(plotter2.VerticalAxisNavigation.GetType());
            plotter2.LegendVisible = false;

            plotter3.Children.RemoveAll(plotter3.MouseNavigation.GetType());
            plotter3.Children.RemoveAll(plotter3.KeyboardNavigation.GetType());
            plotter3.Children.RemoveAll(plotter3.HorizontalAxisNavigation.GetType());
            plotter3.Children.RemoveAll(plotter3.VerticalAxisNavigation.GetType());
            plotter3.LegendVisible = false;

            plotter4.Children.RemoveAll(plotter3.MouseNavigation.GetType());
            plotter4.Children.RemoveAll(plotter3.KeyboardNavigation.GetType());
            plotter4.Children.RemoveAll(plotter3.HorizontalAxisNavigation.GetType());
            plotter4.Children.RemoveAll(plotter3.VerticalAxisNavigation.GetType());
            plotter4.LegendVisible = false;

            // With auto-fit on, each viewport follows its own data as points are added.
            plotter1.Viewport.AutoFitToView = true;
            plotter2.Viewport.AutoFitToView = true;
            plotter3.Viewport.AutoFitToView = true;
            plotter4.Viewport.AutoFitToView = true;
        }
        /// <summary>
        /// Removes this panel from its parent's Children. The parent must be a Panel. Any failure
        /// here, such as a parent of another type or no parent, is rethrown as a plain Exception
        /// with a fixed message, and the original exception is not kept.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ((Panel)this.Parent).Children.Remove(this);
            }
            catch
            {
                throw new Exception("fail to delete this position");
            }
        }
        #endregion
        #region Animation Methods
        /// <summary>
        /// Starts the sb_Found storyboard on AnimationLED, once for each incoming value set. The
        /// storyboard is looked up by key through the resource tree.
        /// </summary>
        private void StartAnimationSensorValue()
        {
            try
            {
                // Dispatcher.Invoke runs the lambda synchronously. When called from
                // AddNewSensorValues, the caller is already on the UI thread, so the lambda runs
                // inline.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // FindResource throws when no resource has the key; this control's XAML
                    // merges Resources/TELIDResources.xaml, which holds it. An exception comes
                    // back through Invoke and the empty catch drops it, so the blink is skipped.
                    Storyboard sb = this.FindResource("sb_Found") as Storyboard;
                    sb.Begin(this.AnimationLED);
                }));
            }
            catch { }
        }
        /// <summary>
        /// Same pattern with the sb_FoundTag storyboard, started from SetFound.
        /// </summary>
        private void StartAnimationFound()
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Storyboard sb = this.FindResource("sb_FoundTag") as Storyboard;
                    sb.Begin(this.AnimationLED);
                }));
            }
            catch { }
        }
        #endregion
        #region Special Methods
        /// <summary>
        /// Builds two lines of text for labelValue3. The first has the pressure range with the unit
        /// bar and the calibration mode; the second has the calibration date as yyyy-MM-dd. For
        /// Pmin 0 and Pmax 10, the first line starts "   0 ... 10 bar", followed by the mode.
        /// </summary>
        private void AddGarvizaCalibrationInfo(T243CalibrationValues _calibration)
        {
            String calibInfo = "";
            calibInfo += String.Format("   {0} ... {1} bar {2}", _calibration.Pmin, _calibration.Pmax, _calibration.CalibrationMode);
            calibInfo += "\n";
            calibInfo += "Calibrated: " + _calibration.CalibrationTime.ToString("yyyy-MM-dd");

            // labelValue3 is also written by three-value readings in AddNewSensorValues and by the
            // free-text setter, so whichever writes last is shown. The smaller font and centring
            // set here stay for those later texts as well.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.labelValue3.FontSize = 11;
                this.labelValue3.Visibility = Visibility.Visible;
                this.labelValue3.HorizontalContentAlignment = HorizontalAlignment.Center;
                this.labelValue3.Content = calibInfo;
                Console.WriteLine(this.labelValue3.Content.ToString());
            }));
        }
        #endregion
        #region Internal Methods
        /// <summary>
        /// Wraps a single measurement in a one-element array so both entry points share one path.
        /// </summary>
        internal void AddNewSensorMeasurement(SensorMeasurement _measurement, int _antNumber, bool _beep)
        {
            this.AddNewSensorMeasurements(new[] { _measurement }, _antNumber, _beep);
        }
        /// <summary>
        /// Main entry for readings and callable from any thread. The block runs synchronously on
        /// the UI thread. Each measurement is plotted and labelled in order, then the whole batch
        /// is saved with the oldest queued RSSI reading for _antNumber, and that reading is removed
        /// from the queue. The beep plays afterwards on the calling thread, whether or not the
        /// block succeeded.
        /// </summary>
        internal void AddNewSensorMeasurements(SensorMeasurement[] _measurements, int _antNumber, bool _beep)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    // A null array does nothing here, but the beep below still plays when _beep is
                    // set.
                    if (_measurements != null)
                    {
                        // If any measurement throws, the empty catch ends the block at that point.
                        // Later measurements are not plotted, and none of the batch is saved or
                        // given the RSSI reading, which stays queued.
                        foreach (SensorMeasurement measurement in _measurements)
                            this.AddNewSensorValues(measurement.Timestamp, measurement.Values);

                        // List.Find returns the first match, which is the oldest queued reading
                        // for this antenna, or null when none is queued. With null, every
                        // measurement of the batch is saved without an RSSI reading.
                        RssiValueInfo rssiValueInfo = this.m_LastRssiValues.Find(x => x.AntNumber == _antNumber);
                        this.SaveTempMeasurements(_measurements, rssiValueInfo);

                        // This field is cleared for every batch, whatever antenna its reading came
                        // from.
                        this.m_LastRssiValue = null;

                        // Removing by reference takes out only this entry, so readings for other
                        // antennas and newer readings for this antenna stay queued.
                        if (rssiValueInfo != null)
                            this.m_LastRssiValues.Remove(rssiValueInfo);
                    }
                }
                catch { }
            }));

            // Playback failures are ignored, so a missing sound never stops the caller.
            if (_beep)
            {
                try { SystemSounds.Beep.Play(); }
                catch { }
            }
        }

        /// <summary>
        /// Drops all queued RSSI readings. Following batches are saved without one until
        /// SetRssiValue runs again. This runs on the calling thread without dispatching.
        /// </summary>
        internal void ClearRssiValues()
        {
            this.m_LastRssiValues.Clear();
        }

        /// <summary>
        /// Attaches the same RssiValueInfo, possibly null, to every measurement in the batch by
        /// setting it on the caller's objects. Those same objects are then kept in
        /// m_MeasurementList for GetLogInfo.
        /// </summary>
        private void SaveTempMeasurements(SensorMeasurement[] _measurements, RssiValueInfo _lastRssiValue)
        {
            foreach (SensorMeasurement measurement in _measurements)
            {
                measurement.RssiValue = _lastRssiValue;

                m_MeasurementList.Add(measurement);
            }
        }
        /// <summary>
        /// Appends one point per non-NaN value to the series with the same index and updates the
        /// shared Y extremes. It then optionally rebuilds the shared viewport restriction and
        /// writes readable text into the labels chosen by how many values arrived. It must run on
        /// the UI thread; AddNewSensorMeasurements arranges that.
        /// </summary>
        private void AddNewSensorValues(DateTime _timestamp, List<SensorValue> _values)
        {
            // The LED blink starts before plotting, once per measurement, even when every value is
            // NaN.
            StartAnimationSensorValue();

            //########
            int _valuesCount = _values.Count;
            // At most four values are supported, because index i goes to valuesPlotList[i]; a
            // fifth value would index past the list and throw. A NaN value adds no point, so that
            // series gets nothing at this timestamp instead of a zero.
            for (int i = 0; i < _values.Count; i++)
            {
                if (!Double.IsNaN(_values[i].Magnitude))
                {
                    if (m_PlotForceVerticalTransitionLine) // Add extra point to force vertical line during plot
                    {
                        // Reads the last point of series i, so this path needs the series to hold
                        // at least one point already.
                        double lastValue = this.valuesPlotList[i][this.valuesPlotList[i].Count - 1].Value;
                        this.valuesPlotList[i].Add(new ValuePoint(_timestamp, lastValue));
                    }

                    this.valuesPlotList[i].Add(new ValuePoint(_timestamp, _values[i].Magnitude));

                    // The extremes are shared by all series. A temperature of 25 and a pressure of
                    // 1013 in one batch leave the minimum at most 25 and the maximum at least
                    // 1013.
                    if (_values[i].Magnitude > valuesMaxY)
                        valuesMaxY = _values[i].Magnitude;
                    if (_values[i].Magnitude < valuesMinY)
                        valuesMinY = _values[i].Magnitude;
                }
            }

            // Both extremes are widened outward by 5 percent of their own magnitude, and the
            // widened values are kept, so each later batch widens again from them. Min 20 and max
            // 25 become 19 and 26.25. A negative max of -40 moves up to -38, and a min of -50
            // moves down to -52.5.
            this.valuesMinY -= (Math.Abs(valuesMinY) * 0.05);
            this.valuesMaxY += (Math.Abs(valuesMaxY) * 0.05);

            // One restriction object is shared by all four viewports, so they show the same time
            // window and the same Y range. Old restrictions are cleared first, so each call leaves
            // exactly one.
            if (m_PlotSyncVerticalAxis)
            {
                // The time span comes from series 0 only, from its first point to its last. Series 0
                // must already hold a point: if its first value was NaN and it is still empty, this
                // indexing throws, and the caller's catch ends the batch.
                double x1 = dateAxis.ConvertToDouble(this.valuesPlotList[0][0].Timestamp);
                double x2 = dateAxis.ConvertToDouble(this.valuesPlotList[0][this.valuesPlotList[0].Count - 1].Timestamp);

                // Fixed plot issue (can not change restrictions other than 0 for first time)
                x1 -= 0.0005;
                x2 += 0.0005;

                ViewportAxesRangeRestriction viewportAxesRangeRestriction = new ViewportAxesRangeRestriction();
                viewportAxesRangeRestriction.MaxX = x2;
                viewportAxesRangeRestriction.MaxY = this.valuesMaxY;
                viewportAxesRangeRestriction.MinX = x1;
                viewportAxesRangeRestriction.MinY = this.valuesMinY;

                this.plotter1.Viewport.Restrictions.Clear();
                this.plotter2.Viewport.Restrictions.Clear();
                this.plotter3.Viewport.Restrictions.Clear();
                this.plotter4.Viewport.Restrictions.Clear();

                this.plotter1.Viewport.Restrictions.Add(viewportAxesRangeRestriction);
                this.plotter2.Viewport.Restrictions.Add(viewportAxesRangeRestriction);
                this.plotter3.Viewport.Restrictions.Add(viewportAxesRangeRestriction);
                this.plotter4.Viewport.Restrictions.Add(viewportAxesRangeRestriction);
            }
            //########

            switch (_valuesCount)
            {
                // The number of values picks the labels. One value goes to labelValue2, matching
                // the single-label layouts; two or three fill labelValue1 upward; four go to the
                // small labels above the four plotters. Any other count updates no label. Each
                // text is the symbol, then the magnitude in the current culture's default format,
                // then the unit.
                case 1: // Temperature
                    if (!Double.IsNaN(_values[0].Magnitude))
                        this.labelValue2.Content = SymbolsFunctions.GetSymbolFromPhysicalSize(_values[0].ValueType) + _values[0].Magnitude.ToString() + _values[0].Unit;
                    break;
                case 2: // Humidity + Temperature
                    if (!Double.IsNaN(_values[0].Magnitude))
                        this.labelValue1.Content = SymbolsFunctions.GetSymbolFromPhysicalSize(_values[0].ValueType) + _values[0].Magnitude.ToString() + _values[0].Unit;
                    if (!Double.IsNaN(_values[1].Magnitude))
                        this.labelValue2.Content = SymbolsFunctions.GetSymbolFromPhysicalSize(_values[1].ValueType, 1) + _values[1].Magnitude.ToString() + _values[1].Unit;
                    break;
                case 3: // Humidity + Temperature + Pressure
                    if (!Double.IsNaN(_values[0].Magnitude))
                        this.labelValue1.Content = SymbolsFunctions.GetSymbolFromPhysicalSize(_values[0].ValueType) + _values[0].Magnitude.ToString() + _values[0].Unit;
                    if (!Double.IsNaN(_values[1].Magnitude))
                        this.labelValue2.Content = SymbolsFunctions.GetSymbolFromPhysicalSize(_values[1].ValueType, 1) + _values[1].Magnitude.ToString() + _values[1].Unit;
                    // Replaces any calibration text the Calibration setter placed in labelValue3.
                    if (!Double.IsNaN(_values[2].Magnitude))
                        this.labelValue3.Content = SymbolsFunctions.GetSymbolFromPhysicalSize(_values[2].ValueType, 2) + _values[2].Magnitude.ToString() + _values[2].Unit;
                    break;
                case 4: // TEST FW (Rocky100-2000glc-a + TMP121 + ADS1118 + BME280 + ADXL362)
                    // Only this four-value case feeds the small labels that the four-plotter
                    // layouts make visible.
                    if (!Double.IsNaN(_values[0].Magnitude))
                        this.label_MiniValue1.Text = SymbolsFunctions.GetSymbolFromPhysicalSize(_values[0].ValueType) + _values[0].Magnitude.ToString() + _values[0].Unit;
                    if (!Double.IsNaN(_values[1].Magnitude))
                        this.label_MiniValue2.Text = SymbolsFunctions.GetSymbolFromPhysicalSize(_values[1].ValueType, 1) + _values[1].Magnitude.ToString() + _values[1].Unit;
                    if (!Double.IsNaN(_values[2].Magnitude))
                        this.label_MiniValue3.Text = SymbolsFunctions.GetSymbolFromPhysicalSize(_values[2].ValueType, 2) + _values[2].Magnitude.ToString() + _values[2].Unit;
                    if (!Double.IsNaN(_values[3].Magnitude))
                        this.label_MiniValue4.Text = SymbolsFunctions.GetSymbolFromPhysicalSize(_values[3].ValueType, 3) + _values[3].Magnitude.ToString() + _values[3].Unit;
                    break;
            }
        }
        /// <summary>
        /// Writes free text into labelValue3 only when the IsMSSComputer flag is set; on other
        /// platforms the call does nothing. Callable from any thread.
        /// </summary>
        public void SetNewTextRocky(string _text)
        {
            if (microsensys.DevTools.Platform.IsMSSComputer)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.labelValue3.Content = _text;
                }));
            }
        }
        /// <summary>
        /// Sets the tag type once from its HF code bytes, read in the order product, version,
        /// sub-version, application. Null or fewer than four bytes return without setting the
        /// latch, so a later call can still succeed. The first switch picks the visible labels and
        /// plotters and trims grid columns; the second names the tag, picks its picture and colours
        /// the line graphs. It touches controls directly, so it must be called on the UI thread.
        /// </summary>
        public void SetType_PcVcSVcAc(List<byte> _bytes)
        {
            if (!m_TypeSet)
            {
                if (_bytes == null)
                    return;
                if (_bytes.Count < 4)
                    return;

                // Only the first four bytes are used; any further bytes are ignored.
                this.TELID_HF_BytesCodes.ProductCode = _bytes[0];
                this.TELID_HF_BytesCodes.VersionCode = _bytes[1];
                this.TELID_HF_BytesCodes.SubVerCode = _bytes[2];
                this.TELID_HF_BytesCodes.AppCode = _bytes[3];

                // The two identity properties are kept exclusive. An HF-coded tag has no DIN
                // product info, which also steers GetLogInfo into its HF branch.
                this.TELID_DIN_ProductInfo = null;

                // gridComboBox starts with five columns: column 0 holds name, picture and labels,
                // and columns 1 to 4 hold plotter1 to plotter4. Trimming to a count of N leaves
                // N-1 plotter columns, so 2 keeps one plotter, 3 keeps two and 4 keeps three.
                // Cases that show all four plotters trim nothing.
                switch (this.TELID_HF_BytesCodes.ProductCode)
                {
                    // Four-plotter layout. Its values appear in the small labels above each
                    // plotter, which AddNewSensorValues fills only when exactly four values
                    // arrive.
                    case 0x26:
                        this.plotter1.Visibility = Visibility.Visible;
                        this.plotter2.Visibility = Visibility.Visible;
                        this.plotter3.Visibility = Visibility.Visible;
                        this.plotter4.Visibility = Visibility.Visible;

                        this.label_MiniValue1.Visibility = Visibility.Visible;
                        this.label_MiniValue2.Visibility = Visibility.Visible;
                        this.label_MiniValue3.Visibility = Visibility.Visible;
                        this.label_MiniValue4.Visibility = Visibility.Visible;
                        break;
                    case 0x25:
                        // Only this exact combination of version, sub-version and application code
                        // gets the four-plotter layout. Every other 0x25 tag shows one plotter
                        // with labelValue2.
                        if (this.TELID_HF_BytesCodes.VersionCode == 0x23 && this.TELID_HF_BytesCodes.SubVerCode == 0x03 && this.TELID_HF_BytesCodes.AppCode == 0x00)
                        {
                            this.plotter1.Visibility = Visibility.Visible;
                            this.plotter2.Visibility = Visibility.Visible;
                            this.plotter3.Visibility = Visibility.Visible;
                            this.plotter4.Visibility = Visibility.Visible;

                            this.labelValue2.Visibility = Visibility.Visible;
                            this.label_MiniValue1.Visibility = Visibility.Visible;
                            this.label_MiniValue2.Visibility = Visibility.Visible;
                            this.label_MiniValue3.Visibility = Visibility.Visible;
                            this.label_MiniValue4.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.plotter1.Visibility = Visibility.Visible;
                            this.labelValue2.Visibility = Visibility.Visible;

                            // Column definitions are removed from the end. The info column and
                            // plotter1's column stay, and plotter2 to plotter4 remain collapsed,
                            // so the remaining star column takes the freed width.
                            while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                        }
                        break;
                    // Three-value layout: the loop stops at four columns, removing only the last
                    // one.
                    case 0x00:
                    case 0x27:
                    case 0x28:
                        this.plotter1.Visibility = Visibility.Visible;
                        this.plotter2.Visibility = Visibility.Visible;
                        this.plotter3.Visibility = Visibility.Visible;

                        this.labelValue1.Visibility = Visibility.Visible;
                        this.labelValue2.Visibility = Visibility.Visible;
                        this.labelValue3.Visibility = Visibility.Visible;

                        while (this.gridComboBox.ColumnDefinitions.Count > 4)
                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                        break;
                    // Two-value layout: two plotters and labelValue1 and labelValue2, trimmed to
                    // three columns.
                    case 0x23:
                    case 0x24:
                    case 0x50:
                    case 0x51:
                        this.plotter1.Visibility = Visibility.Visible;
                        this.plotter2.Visibility = Visibility.Visible;
                        this.labelValue1.Visibility = Visibility.Visible;
                        this.labelValue2.Visibility = Visibility.Visible;

                        while (this.gridComboBox.ColumnDefinitions.Count > 3)
                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                        break;
                    // For product code 0x20, the version code picks the layout: 0x05 gets two
                    // plotters and two labels, while 0x03 and any other version get one.
                    case 0x20:
                        switch (this.TELID_HF_BytesCodes.VersionCode)
                        {
                            case 0x03:
                                this.plotter1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                            case 0x05:
                                this.plotter1.Visibility = Visibility.Visible;
                                this.plotter2.Visibility = Visibility.Visible;
                                this.labelValue1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                            default:
                                this.plotter1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                        }
                        break;
                    // Version codes other than 0x00 and 0x10 match no case here. No plotter or
                    // label is made visible, and all columns stay.
                    case 0x59:
                        switch (this.TELID_HF_BytesCodes.VersionCode)
                        {
                            case 0x00:
                                this.plotter1.Visibility = Visibility.Visible;
                                this.plotter2.Visibility = Visibility.Visible;
                                this.plotter3.Visibility = Visibility.Visible;
                                this.labelValue1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;
                                this.labelValue3.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 4)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                            case 0x10:
                                this.plotter1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                        }
                        break;
                    // Any unlisted product code falls back to one plotter with labelValue2.
                    default:
                        this.plotter1.Visibility = Visibility.Visible;
                        this.labelValue2.Visibility = Visibility.Visible;

                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                        break;
                }


                // Finds the LineGraph the constructor added to plotter1; the loop keeps the last
                // one found. If plotter1 has none, no name, picture or colour is set at all,
                // though the latch below is still set.
                LineGraph plot1MainLine = null;
                for (int i = 0; i < this.plotter1.Children.Count; i++)
                {
                    LineGraph lineGraph = this.plotter1.Children[i] as LineGraph;

                    if (lineGraph != null)
                        plot1MainLine = lineGraph;

                }
                if (plot1MainLine != null)
                {
                    Brush brush;

                    // The brush variable is reused in this switch. Values assigned midway colour
                    // plotter2 to plotter4 immediately, and the value it holds when a case ends
                    // colours plotter1 after the switch. Every path assigns it before that point,
                    // as C# definite assignment requires.
                    switch (this.TELID_HF_BytesCodes.ProductCode)
                    {
                        // Temperature 0x20
                        case 0x20:
                            // Product 0x20 starts green; the I/O versions 0x03 and 0x05 below
                            // switch to black.
                            brush = Brushes.Green;

                            // Version codes from 0x10 up all get the same picture. Only 0x10 and
                            // 0x20 change the name, so other versions in that range keep the
                            // previous header text.
                            if (this.TELID_HF_BytesCodes.VersionCode >= 0x10)
                            {
                                switch (this.TELID_HF_BytesCodes.VersionCode)
                                {
                                    case 0x10:
                                        this.ProductName = "TELID® 211.01 - Temperature transponder";
                                        break;
                                    case 0x20:
                                        this.ProductName = "TELID® 211.02 - Temperature transponder";
                                        break;
                                }
                                this.imageTELID.Source = this.FindResource("T211.01") as ImageSource;
                            }
                            else
                            {
                                // Below 0x10, versions 0x03 and 0x05 are drawn in black, and only
                                // 0x05 shows the LED toggle that T201_LED_State reads. Other
                                // versions keep green and get the default name and picture.
                                switch (this.TELID_HF_BytesCodes.VersionCode)
                                {
                                    case 0x03:
                                        brush = Brushes.Black;
                                        this.ProductName = "TELID® 203 - I/O transponder";
                                        this.imageTELID.Source = this.FindResource("T203") as ImageSource;
                                        break;
                                    case 0x05:
                                        brush = Brushes.Black;
                                        this.ProductName = "TELID® 201 - I/O transponder";
                                        // The toggle is revealed only for this version, so
                                        // T201_LED_State on other tags reads a hidden toggle that
                                        // stays unchecked.
                                        this.toggleButton_T201.Visibility = Visibility.Visible;
                                        this.imageTELID.Source = this.FindResource("T201") as ImageSource;
                                        break;
                                    default:
                                        this.ProductName = "TELID® 211 - Temperature transponder";
                                        this.imageTELID.Source = this.FindResource("T211") as ImageSource;
                                        break;
                                }
                            }
                            break;
                        // Humidity / Humidity + Temp 0x23
                        case 0x23:
                            // Humidity code: one name, picture and blue pen regardless of version.
                            brush = Brushes.Blue;
                            this.ProductName = "TELID® 231 - Humidity transponder";
                            this.imageTELID.Source = this.FindResource("T231") as ImageSource;
                            break;
                        // Pressure 0x24
                        case 0x24:
                            // Version codes outside the listed ones leave the name and picture
                            // unchanged. The purple pen after the switch applies to all of them.
                            switch (this.TELID_HF_BytesCodes.VersionCode)
                            {
                                case 0x11:
                                    this.ProductName = "TELID® 241 - Pressure transponder";
                                    this.imageTELID.Source = this.FindResource("T241") as ImageSource;
                                    break;
                                case 0x21:
                                case 0x22:
                                case 0x23:
                                    this.ProductName = "TELID® 241.01 - Pressure transponder";
                                    this.imageTELID.Source = this.FindResource("T241") as ImageSource;
                                    break;
                                case 0x31:
                                case 0x32:
                                    this.ProductName = "TELID® 243 - Pressure transponder";
                                    this.imageTELID.Source = this.FindResource("T243") as ImageSource;
                                    break;
                            }
                            brush = Brushes.Purple;
                            break;
                        // Voltage, Resistance and Temperature Probe... 0x25
                        case 0x25:
                            // With application code 0x00, the sub-version decides between the
                            // voltage variant and the two variants below, all starting with blue.
                            // Any other application code is named as temperature and drawn green.
                            if (this.TELID_HF_BytesCodes.AppCode == 0x00)
                            {
                                brush = Brushes.Blue;
                                switch (this.TELID_HF_BytesCodes.SubVerCode)
                                {
                                    case 0x01:
                                    case 0x04:
                                    case 0x05:
                                        this.ProductName = "TELID® 251 - Voltage transponder";
                                        this.imageTELID.Source = this.FindResource("T251") as ImageSource;
                                        break;
                                    case 0x02:
                                    case 0x03:
                                        // For sub-versions 0x02 and 0x03, only version codes 0x13
                                        // and 0x23 set a name; others keep the previous header and
                                        // a blue pen. Version 0x23 with sub-version 0x03 is the
                                        // combination that got the four-plotter layout above.
                                        switch (this.TELID_HF_BytesCodes.VersionCode)
                                        {
                                            case 0x13:
                                                this.ProductName = "TELID® 251 - Resistance transponder";
                                                this.imageTELID.Source = this.FindResource("T251") as ImageSource;
                                                break;
                                            case 0x23:
                                                // Same search as for plotter1. The last LineGraph
                                                // child of plotter2, plotter3 and plotter4 is
                                                // recoloured blue, green and yellow in turn, and red
                                                // is left for plotter1.
                                                Microsoft.Research.DynamicDataDisplay.LineGraph plot2MainLine = null;
                                                for (int i = 0; i < this.plotter2.Children.Count; i++)
                                                {
                                                    Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                                    if (lineGraph != null)
                                                        plot2MainLine = lineGraph;
                                                }
                                                brush = Brushes.Blue;
                                                if (plot2MainLine != null)
                                                    plot2MainLine.LinePen = new Pen(brush, 1);

                                                Microsoft.Research.DynamicDataDisplay.LineGraph plot3MainLine = null;
                                                for (int i = 0; i < this.plotter3.Children.Count; i++)
                                                {
                                                    Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter3.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                                    if (lineGraph != null)
                                                        plot3MainLine = lineGraph;
                                                }
                                                brush = Brushes.Green;
                                                if (plot3MainLine != null)
                                                    plot3MainLine.LinePen = new Pen(brush, 1);

                                                Microsoft.Research.DynamicDataDisplay.LineGraph plot4MainLine = null;
                                                for (int i = 0; i < this.plotter4.Children.Count; i++)
                                                {
                                                    Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter4.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                                    if (lineGraph != null)
                                                        plot4MainLine = lineGraph;
                                                }
                                                brush = Brushes.Yellow;
                                                if (plot4MainLine != null)
                                                    plot4MainLine.LinePen = new Pen(brush, 1);

                                                brush = Brushes.Red;
                                                this.ProductName = "TELID® 251 - Temperature transponder";
                                                this.imageTELID.Source = this.FindResource("T251") as ImageSource;
                                                break;
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                // Any nonzero application code lands here, so every such 0x25 tag
                                // gets the same name, picture and green pen.
                                brush = Brushes.Green;
                                this.ProductName = "TELID® 251 - Temperature transponder";
                                this.imageTELID.Source = this.FindResource("T251") as ImageSource;
                            }
                            break;
                        // Resistance (InUse) 0x26
                        case 0x26:
                            // Colours the three extra plotters blue, green and yellow and leaves
                            // red for plotter1, matching the four-plotter layout set for this
                            // code.
                            Microsoft.Research.DynamicDataDisplay.LineGraph plot21MainLine = null;
                            for (int i = 0; i < this.plotter2.Children.Count; i++)
                            {
                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                if (lineGraph != null)
                                    plot21MainLine = lineGraph;
                            }
                            brush = Brushes.Blue;
                            if (plot21MainLine != null)
                                plot21MainLine.LinePen = new Pen(brush, 1);

                            Microsoft.Research.DynamicDataDisplay.LineGraph plot31MainLine = null;
                            for (int i = 0; i < this.plotter3.Children.Count; i++)
                            {
                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter3.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                if (lineGraph != null)
                                    plot31MainLine = lineGraph;
                            }
                            brush = Brushes.Green;
                            if (plot31MainLine != null)
                                plot31MainLine.LinePen = new Pen(brush, 1);

                            Microsoft.Research.DynamicDataDisplay.LineGraph plot41MainLine = null;
                            for (int i = 0; i < this.plotter4.Children.Count; i++)
                            {
                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter4.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                if (lineGraph != null)
                                    plot41MainLine = lineGraph;
                            }
                            brush = Brushes.Yellow;
                            if (plot41MainLine != null)
                                plot41MainLine.LinePen = new Pen(brush, 1);

                            brush = Brushes.Red;
                            this.ProductName = "TELID® InUse 3 - Resistance transponder";
                            this.imageTELID.Source = this.FindResource("TInUse") as ImageSource;
                            break;
                        // Magnetic Field 0x27
                        case 0x27:
                            // Only plotter2 and plotter3 are recoloured, since this code uses the
                            // three-plotter layout and plotter4 stays collapsed.
                            Microsoft.Research.DynamicDataDisplay.LineGraph plot22MainLine = null;
                            for (int i = 0; i < this.plotter2.Children.Count; i++)
                            {
                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                if (lineGraph != null)
                                    plot22MainLine = lineGraph;
                            }
                            brush = Brushes.Blue;
                            if (plot22MainLine != null)
                                plot22MainLine.LinePen = new Pen(brush, 1);

                            Microsoft.Research.DynamicDataDisplay.LineGraph plot32MainLine = null;
                            for (int i = 0; i < this.plotter3.Children.Count; i++)
                            {
                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter3.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                if (lineGraph != null)
                                    plot32MainLine = lineGraph;
                            }
                            brush = Brushes.Green;
                            if (plot32MainLine != null)
                                plot32MainLine.LinePen = new Pen(brush, 1);


                            // Red is what plotter1 receives once the switch ends.
                            brush = Brushes.Red;
                            this.ProductName = "TELID® 271 - Magnetic field transponder";
                            this.imageTELID.Source = this.FindResource("T271") as ImageSource;
                            break;
                        // Dual Source (Acc and Tilt) 0x28
                        case 0x28:
                            // Colours plotter2 blue and plotter3 green; the version switch below
                            // only sets the name and picture.
                            Microsoft.Research.DynamicDataDisplay.LineGraph plot23MainLine = null;
                            for (int i = 0; i < this.plotter2.Children.Count; i++)
                            {
                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                if (lineGraph != null)
                                    plot23MainLine = lineGraph;
                            }
                            brush = Brushes.Blue;
                            if (plot23MainLine != null)
                                plot23MainLine.LinePen = new Pen(brush, 1);

                            Microsoft.Research.DynamicDataDisplay.LineGraph plot33MainLine = null;
                            for (int i = 0; i < this.plotter3.Children.Count; i++)
                            {
                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter3.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                if (lineGraph != null)
                                    plot33MainLine = lineGraph;
                            }
                            brush = Brushes.Green;
                            if (plot33MainLine != null)
                                plot33MainLine.LinePen = new Pen(brush, 1);

                            brush = Brushes.Red;
                            // Version 0x10 is named as not supported and gets no picture, and
                            // GetLogInfo refuses to log exactly that code pair. Unlisted versions
                            // keep the previous header but still get the pens.
                            switch (this.TELID_HF_BytesCodes.VersionCode)
                            {
                                case 0x10:
                                    this.ProductName = "TELID® 281.3Da - Not supported";
                                    break;
                                case 0x11:
                                case 0x13:
                                    this.ProductName = "TELID® 282.i - Inclination transponder";
                                    this.imageTELID.Source = this.FindResource("T282q43") as ImageSource;
                                    break;
                                case 0x12:
                                    this.ProductName = "TELID® 281.i - Inclination transponder";
                                    this.imageTELID.Source = this.FindResource("T281.i") as ImageSource;
                                    break;
                                case 0x15:
                                    this.ProductName = "TELID® 282.3D - Vibration transponder";
                                    this.imageTELID.Source = this.FindResource("T282_3d") as ImageSource;
                                    break;
                            }

                            break;
                        case 0x50:
                            // Product 0x50 is named only with version 0x33. Other versions get the
                            // unknown-name pattern, which also stops GetLogInfo from logging them.
                            if (this.TELID_HF_BytesCodes.VersionCode == 0x33)
                            {
                                this.ProductName = "TELID® 343.02 - Pressure transponder";
                                this.imageTELID.Source = this.FindResource("T343") as ImageSource;
                                brush = Brushes.Purple;
                            }
                            else
                            {
                                brush = Brushes.Black;
                                // {0:X} prints hex without padding, so product 0x50 with version
                                // 0x05 gives "PC 0x50, VC 0x5".
                                this.ProductName = string.Format("TELID® unknown - PC 0x{0:X}, VC 0x{1:X}", _bytes[0], _bytes[1]);
                            }
                            break;
                        case 0x51:
                            this.ProductName = "TELID® 343.02 - Pressure transponder";
                            this.imageTELID.Source = this.FindResource("T343") as ImageSource;
                            brush = Brushes.Purple;
                            break;
                        // Code 0x00 gets no picture: plotter2 is blue, plotter3 purple and
                        // plotter1 green, for its three-plotter layout.
                        case 0x00:
                            Microsoft.Research.DynamicDataDisplay.LineGraph plot2OBREVIOMainLine = null;
                            for (int i = 0; i < this.plotter2.Children.Count; i++)
                            {
                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                if (lineGraph != null)
                                    plot2OBREVIOMainLine = lineGraph;
                            }
                            brush = Brushes.Blue;
                            if (plot2OBREVIOMainLine != null)
                                plot2OBREVIOMainLine.LinePen = new Pen(brush, 1);

                            Microsoft.Research.DynamicDataDisplay.LineGraph plot3OBREVIOMainLine = null;
                            for (int i = 0; i < this.plotter3.Children.Count; i++)
                            {
                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter3.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                if (lineGraph != null)
                                    plot3OBREVIOMainLine = lineGraph;
                            }
                            brush = Brushes.Purple;
                            if (plot3OBREVIOMainLine != null)
                                plot3OBREVIOMainLine.LinePen = new Pen(brush, 1);

                            brush = Brushes.Green;
                            this.ProductName = "TELID® D8101A (OBREVIO) - TRHP transponder";
                            break;
                        // Version 0x00 colours plotter2 and plotter3 for its three-plotter layout.
                        // Every other version, not only 0x10, just sets the name and a black pen.
                        case 0x59:
                            switch (this.TELID_HF_BytesCodes.VersionCode)
                            {
                                case 0x00:
                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot2WMMainLine = null;
                                    for (int i = 0; i < this.plotter2.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot2WMMainLine = lineGraph;
                                    }
                                    brush = Brushes.Purple;
                                    if (plot2WMMainLine != null)
                                        plot2WMMainLine.LinePen = new Pen(brush, 1);

                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot3WMMainLine = null;
                                    for (int i = 0; i < this.plotter3.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter3.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot3WMMainLine = lineGraph;
                                    }
                                    brush = Brushes.Green;
                                    if (plot3WMMainLine != null)
                                        plot3WMMainLine.LinePen = new Pen(brush, 1);

                                    brush = Brushes.Black;
                                    this.ProductName = "Weight Module";
                                    break;
                                case 0x10:
                                default:
                                    brush = Brushes.Black;
                                    this.ProductName = "Weight Module";
                                    break;
                            }
                            break;
                        // Unlisted product codes get a name built from the first two bytes in hex
                        // containing "unknown", which GetLogInfo uses to skip logging.
                        default:
                            brush = Brushes.Black;
                            this.ProductName = string.Format("TELID® unknown - PC 0x{0:X}, VC 0x{1:X}", _bytes[0], _bytes[1]);
                            break;
                    }
                    // A width-1 pen with the brush left by the switch, the same width the
                    // constructor uses.
                    plot1MainLine.LinePen = new Pen(brush, 1);
                }

                // Set only after a full pass, so the early returns for short input leave the type
                // open for another call.
                m_TypeSet = true;
            }
        }
        /// <summary>
        /// Sets the tag type once from DIN-style product group, code and version characters. Its
        /// structure mirrors SetType_PcVcSVcAc: a layout switch, then a naming and colouring
        /// switch. Unlike the HF method it has no input check, so any three characters complete it
        /// and set the latch. It must be called on the UI thread.
        /// </summary>
        public void SetType_PgPcPv(char _pgroup, char _pcode, char _pversion)
        {
            if (!m_TypeSet)
            {
                // Clearing the HF codes sends GetLogInfo into its DIN branch, which also logs
                // antenna and RSSI per row.
                this.TELID_HF_BytesCodes = null;
                this.TELID_DIN_ProductInfo = new DIN_ProductChars(_pgroup, _pcode, _pversion);

                switch (_pgroup)
                {
                    case 'K':
                        // For group 'K' with the IsMSSComputer flag, labelValue3 is shown in every
                        // layout, giving the free-text setter a visible place. The branches below
                        // may show it anyway.
                        if (microsensys.DevTools.Platform.IsMSSComputer)
                            this.labelValue3.Visibility = Visibility.Visible;
                        switch (_pcode)
                        {
                            // Codes 'C' and 'D' are two-value layouts.
                            case 'C':
                            case 'D':
                                this.plotter1.Visibility = Visibility.Visible;
                                this.plotter2.Visibility = Visibility.Visible;
                                this.labelValue1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                            // For code 'E', only version '9' gets two values; other versions get
                            // one.
                            case 'E':
                                switch (_pversion)
                                {
                                    case '9':
                                        this.plotter1.Visibility = Visibility.Visible;
                                        this.plotter2.Visibility = Visibility.Visible;
                                        this.labelValue1.Visibility = Visibility.Visible;
                                        this.labelValue2.Visibility = Visibility.Visible;

                                        while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        break;
                                    default:
                                        this.plotter1.Visibility = Visibility.Visible;
                                        this.labelValue2.Visibility = Visibility.Visible;

                                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        break;
                                }
                                break;
                            // Codes 'K' and 'L' are three-value layouts, trimmed to four columns.
                            case 'K':
                            case 'L':
                                this.plotter1.Visibility = Visibility.Visible;
                                this.plotter2.Visibility = Visibility.Visible;
                                this.plotter3.Visibility = Visibility.Visible;
                                this.labelValue1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;
                                this.labelValue3.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 4)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                            // For code 'M', only version '2' gets two values; other versions get
                            // one.
                            case 'M':
                                switch (_pversion)
                                {
                                    case '2':
                                        this.plotter1.Visibility = Visibility.Visible;
                                        this.plotter2.Visibility = Visibility.Visible;
                                        this.labelValue1.Visibility = Visibility.Visible;
                                        this.labelValue2.Visibility = Visibility.Visible;

                                        while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        break;
                                    default:
                                        this.plotter1.Visibility = Visibility.Visible;
                                        this.labelValue2.Visibility = Visibility.Visible;

                                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        break;
                                }
                                break;
                            // Other codes in group 'K', including 'A' and 'B', fall back to one
                            // plotter.
                            default:
                                this.plotter1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                        }
                        break;
                    case 'M':
                        switch (_pcode)
                        {
                            // In group 'M', code 'H' gets two values only with version '3',
                            // matching the extra plotter2 colour set for that version below.
                            case 'H':
                                switch (_pversion)
                                {
                                    case '3':
                                        this.plotter1.Visibility = Visibility.Visible;
                                        this.plotter2.Visibility = Visibility.Visible;
                                        this.labelValue1.Visibility = Visibility.Visible;
                                        this.labelValue2.Visibility = Visibility.Visible;

                                        while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        break;
                                    default:
                                        this.plotter1.Visibility = Visibility.Visible;
                                        this.labelValue2.Visibility = Visibility.Visible;

                                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        break;
                                }
                                break;
                            // Code 'J' always gets two values, whatever the version.
                            case 'J':
                                this.plotter1.Visibility = Visibility.Visible;
                                this.plotter2.Visibility = Visibility.Visible;
                                this.labelValue1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                            // Code 'Z' gets three values only with version '3', matching the
                            // three-value name and colours set for that version below.
                            case 'Z':
                                switch (_pversion)
                                {
                                    case '3':
                                        this.plotter1.Visibility = Visibility.Visible;
                                        this.plotter2.Visibility = Visibility.Visible;
                                        this.plotter3.Visibility = Visibility.Visible;
                                        this.labelValue1.Visibility = Visibility.Visible;
                                        this.labelValue2.Visibility = Visibility.Visible;
                                        this.labelValue3.Visibility = Visibility.Visible;

                                        while (this.gridComboBox.ColumnDefinitions.Count > 4)
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        break;
                                    default:
                                        this.plotter1.Visibility = Visibility.Visible;
                                        this.labelValue2.Visibility = Visibility.Visible;

                                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        break;
                                }
                                break;
                            default:
                                this.plotter1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                        }
                        break;
                    // In group 'L', codes 'C', 'D' and 'F' get two values; code 'A' and the rest
                    // get one.
                    case 'L':
                        switch (_pcode)
                        {
                            case 'C':
                            case 'D':
                            case 'F':
                                this.plotter1.Visibility = Visibility.Visible;
                                this.plotter2.Visibility = Visibility.Visible;
                                this.labelValue1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                            default:
                                this.plotter1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                        }
                        break;
                    // In group 'O', codes 'D', 'E' and 'H' get two values, 'J' gets three, and 'F'
                    // gets three only with version '0'.
                    case 'O':
                        switch (_pcode)
                        {
                            case 'D':
                            case 'E':
                            case 'H':
                                this.plotter1.Visibility = Visibility.Visible;
                                this.plotter2.Visibility = Visibility.Visible;
                                this.labelValue1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                            case 'F':
                                switch (_pversion)
                                {
                                    case '0':
                                        this.plotter1.Visibility = Visibility.Visible;
                                        this.plotter2.Visibility = Visibility.Visible;
                                        this.plotter3.Visibility = Visibility.Visible;
                                        this.labelValue1.Visibility = Visibility.Visible;
                                        this.labelValue2.Visibility = Visibility.Visible;
                                        this.labelValue3.Visibility = Visibility.Visible;

                                        while (this.gridComboBox.ColumnDefinitions.Count > 4)
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        break;
                                    default:
                                        this.plotter1.Visibility = Visibility.Visible;
                                        this.labelValue2.Visibility = Visibility.Visible;

                                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        break;
                                }
                                break;
                            case 'J':
                                this.plotter1.Visibility = Visibility.Visible;
                                this.plotter2.Visibility = Visibility.Visible;
                                this.plotter3.Visibility = Visibility.Visible;
                                this.labelValue1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;
                                this.labelValue3.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 4)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                            default:
                                this.plotter1.Visibility = Visibility.Visible;
                                this.labelValue2.Visibility = Visibility.Visible;

                                while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                break;
                        }
                        break;
                    // Unlisted groups fall back to one plotter with labelValue2.
                    default:
                        this.plotter1.Visibility = Visibility.Visible;
                        this.labelValue2.Visibility = Visibility.Visible;

                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                        break;
                }



                // Same lookup as in the HF method. Without a LineGraph in plotter1, nothing is
                // named or coloured, but the latch is still set.
                Microsoft.Research.DynamicDataDisplay.LineGraph plot1MainLine = null;
                for (int i = 0; i < this.plotter1.Children.Count; i++)
                {
                    Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter1.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                    if (lineGraph != null)
                        plot1MainLine = lineGraph;
                }
                if (plot1MainLine != null)
                {
                    Brush brush;

                    // Same brush pattern as in the HF method: intermediate values colour the extra
                    // plotters, and the final value colours plotter1.
                    switch (_pgroup)
                    {
                        case 'K':
                            switch (_pcode)
                            {
                                // T4xRA4Bxxxx00
                                case 'A':
                                    this.ProductName = "TELID® 402.R - Temperature transponder";
                                    brush = Brushes.Black;
                                    this.imageTELID.Source = this.FindResource("Tx0x") as ImageSource;
                                    break;
                                // T4xQB4Bxxxx00
                                case 'B':
                                    brush = Brushes.Green;
                                    this.ProductName = "TELID® 412.R - Temperature transponder";
                                    this.imageTELID.Source = this.FindResource("Tx1x") as ImageSource;
                                    break;
                                // T4xTB4Bxxxx00
                                case 'C':
                                    // Plotter2 gets blue and plotter1 keeps green for this
                                    // two-value layout.
                                    this.ProductName = "TELID® 432.R - T+RH transponder";
                                    this.imageTELID.Source = this.FindResource("Tx3x") as ImageSource;

                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot2TH432MainLine = null;
                                    for (int i = 0; i < this.plotter2.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot2TH432MainLine = lineGraph;
                                    }
                                    brush = Brushes.Blue;
                                    if (plot2TH432MainLine != null)
                                        plot2TH432MainLine.LinePen = new Pen(brush, 1);

                                    brush = Brushes.Green;
                                    break;
                                // T4xXC4Bxxxx00
                                case 'D':
                                    // Plotter2 gets green and plotter1 purple.
                                    this.ProductName = "TELID® 442.R - P+T transponder";
                                    this.imageTELID.Source = this.FindResource("Tx4x") as ImageSource;

                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot2XX442MainLine = null;
                                    for (int i = 0; i < this.plotter2.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot2XX442MainLine = lineGraph;
                                    }
                                    brush = Brushes.Green;
                                    if (plot2XX442MainLine != null)
                                        plot2XX442MainLine.LinePen = new Pen(brush, 1);

                                    brush = Brushes.Purple;
                                    break;
                                // T4xVD4Bxxxx00
                                case 'E':
                                    // Versions other than '0' and '9' keep the previous header and
                                    // get no picture. All versions get a blue pen.
                                    switch (_pversion)
                                    {
                                        // T4xVD4B0052xxx0
                                        case '0':
                                            this.ProductName = "TELID® 452 - Voltage transponder";
                                            this.imageTELID.Source = this.FindResource("Tx5x") as ImageSource;
                                            break;
                                        // T4xVD4B0092xxx0
                                        case '9':
                                            this.ProductName = "TELID® 452 - Voltage+Temp transponder";
                                            this.imageTELID.Source = this.FindResource("Tx5x") as ImageSource;
                                            break;
                                    }
                                    brush = Brushes.Blue;
                                    break;
                                // T4xRK4Bxxxx00
                                case 'K':
                                    // Three-value layout: plotter2 blue, plotter3 green, plotter1
                                    // red.
                                    this.ProductName = "TELID® 482.R - Vibration transponder";
                                    this.imageTELID.Source = this.FindResource("Tx8x") as ImageSource;

                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot2RK482MainLine = null;
                                    for (int i = 0; i < this.plotter2.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot2RK482MainLine = lineGraph;
                                    }
                                    brush = Brushes.Blue;
                                    if (plot2RK482MainLine != null)
                                        plot2RK482MainLine.LinePen = new Pen(brush, 1);

                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot3RK482MainLine = null;
                                    for (int i = 0; i < this.plotter3.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter3.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot3RK482MainLine = lineGraph;
                                    }
                                    brush = Brushes.Green;
                                    if (plot3RK482MainLine != null)
                                        plot3RK482MainLine.LinePen = new Pen(brush, 1);

                                    brush = Brushes.Red;
                                    break;
                                // T4xLD4Bxxxx00
                                case 'L':
                                    // Three-value layout: plotter2 blue, plotter3 purple, plotter1
                                    // green.
                                    this.ProductName = "TELID® 492.R - T+RH+P transponder";
                                    this.imageTELID.Source = this.FindResource("Tx4x") as ImageSource;

                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot2LD492MainLine = null;
                                    for (int i = 0; i < this.plotter2.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot2LD492MainLine = lineGraph;
                                    }
                                    brush = Brushes.Blue;
                                    if (plot2LD492MainLine != null)
                                        plot2LD492MainLine.LinePen = new Pen(brush, 1);

                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot3LD492MainLine = null;
                                    for (int i = 0; i < this.plotter3.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter3.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot3LD492MainLine = lineGraph;
                                    }
                                    brush = Brushes.Purple;
                                    if (plot3LD492MainLine != null)
                                        plot3LD492MainLine.LinePen = new Pen(brush, 1);

                                    brush = Brushes.Green;
                                    break;
                                // T42MD4Bxxxx00 --> Old Commands

                                // Ambient Light Sensor
                                //     T42MD4BA00/D4
                                case 'M':
                                    // Versions '0' and '1' are single-value, and '2' also
                                    // recolours plotter2 black. No version sets a picture, and
                                    // unlisted versions keep the previous header.
                                    switch (_pversion)
                                    {
                                        case '0':
                                            this.ProductName = "TELID® 422.l - Light (LUX) transponder";
                                            break;
                                        case '1':
                                            this.ProductName = "TELID® 422.uv - Light (UV index) transponder";
                                            break;
                                        case '2':
                                            this.ProductName = "TELID® 422.l.uv - Light (LUX + UV index) transponder";

                                            Microsoft.Research.DynamicDataDisplay.LineGraph plot2NewLine = null;
                                            for (int i = 0; i < this.plotter2.Children.Count; i++)
                                            {
                                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                                if (lineGraph != null)
                                                    plot2NewLine = lineGraph;
                                            }
                                            brush = Brushes.Black;
                                            if (plot2NewLine != null)
                                                plot2NewLine.LinePen = new Pen(brush, 1);

                                            break;
                                    }
                                    brush = Brushes.Black;
                                    break;
                                default:
                                    brush = Brushes.Black;
                                    this.ProductName = string.Format("TELID® unknown - PG {0}, PC {1}, PV {2}", _pgroup, _pcode, _pversion);
                                    break;
                            }
                            break;
                        case 'M':
                            switch (_pcode)
                            {
                                // T4x0HA3Bxxxx00
                                case 'A':
                                    // I/O codes 'A' and 'B' in group 'M' are drawn in black.
                                    brush = Brushes.Black;
                                    this.ProductName = "TELID® 402 - I/O transponder";
                                    this.imageTELID.Source = this.FindResource("T402") as ImageSource;
                                    break;
                                case 'B':
                                    brush = Brushes.Black;
                                    this.ProductName = "TELID® 403 - I/O transponder";
                                    this.imageTELID.Source = this.FindResource("T403_2") as ImageSource;
                                    break;
                                // Temperature Sensor
                                //         T41ZC4Bxxxx00/C4
                                case 'C':
                                    brush = Brushes.Green;
                                    this.ProductName = "TELID® 412 - Temperature transponder";
                                    this.imageTELID.Source = this.FindResource("T412") as ImageSource;
                                    break;
                                case 'D':
                                    brush = Brushes.Green;
                                    this.ProductName = "TELID® 412.HT - Temperature transponder";
                                    // The name is the same for all versions; only '0' and '1' get
                                    // a picture.
                                    switch (_pversion)
                                    {
                                        case '0':
                                        case '1':
                                            this.imageTELID.Source = this.FindResource("T412") as ImageSource;
                                            break;
                                    }
                                    break;
                                // RH INDEX SENSOR
                                //        T43ZI4Bxxxx
                                case 'I':
                                    // This case sets plotter2 blue, and its last brush value,
                                    // blue, also colours plotter1.
                                    this.ProductName = "TELID® 432.stripe - RH Index transponder";
                                    this.imageTELID.Source = this.FindResource("Tx3x") as ImageSource;

                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot2HI432MainLine = null;
                                    for (int i = 0; i < this.plotter2.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot2HI432MainLine = lineGraph;
                                    }
                                    brush = Brushes.Blue;
                                    if (plot2HI432MainLine != null)
                                        plot2HI432MainLine.LinePen = new Pen(brush, 1);
                                    break;
                                // RH+T SENSOR Transponder
                                //         T49ZP4Bxxxx00/L4
                                case 'L':
                                    // This case sets no picture. Plotter2 is blue and plotter1
                                    // green.
                                    this.ProductName = "TELID® 492.R - T+RH transponder";
                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot2LD492MainLine = null;
                                    for (int i = 0; i < this.plotter2.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot2LD492MainLine = lineGraph;
                                    }
                                    brush = Brushes.Blue;
                                    if (plot2LD492MainLine != null)
                                        plot2LD492MainLine.LinePen = new Pen(brush, 1);

                                    brush = Brushes.Green;
                                    break;
                                // PROXIMITY SENSOR 472 Transponder
                                case 'E':
                                    brush = Brushes.Black;
                                    this.ProductName = "TELID® 472.R1 - Proximity transponder";
                                    this.imageTELID.Source = this.FindResource("T472r1") as ImageSource;
                                    break;
                                // PROXIMITY SENSOR 473 Transponder
                                case 'F':
                                    brush = Brushes.Black;
                                    this.ProductName = "TELID® 473.R1 - Proximity transponder";
                                    this.imageTELID.Source = this.FindResource("T473r1") as ImageSource;
                                    break;
                                // Temp Probe sensor 412.02r
                                case 'G':
                                    brush = Brushes.Green;
                                    this.ProductName = "TELID® 412.02r - Temperature transponder";
                                    this.imageTELID.Source = this.FindResource("Tx1x") as ImageSource;
                                    break;
                                // General...
                                case 'H':
                                    this.ProductName = "TELID® 451 - Voltage transponder";
                                    this.imageTELID.Source = this.FindResource("Tx5x") as ImageSource;
                                    // Version '3' matches the two-plotter layout chosen above for
                                    // code 'H' and colours plotter2 green. Every version ends with
                                    // a blue pen for plotter1.
                                    switch (_pversion)
                                    {
                                        case '3':
                                            Microsoft.Research.DynamicDataDisplay.LineGraph plot2T451MainLine = null;
                                            for (int i = 0; i < this.plotter2.Children.Count; i++)
                                            {
                                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                                if (lineGraph != null)
                                                    plot2T451MainLine = lineGraph;
                                            }
                                            brush = Brushes.Green;
                                            if (plot2T451MainLine != null)
                                                plot2T451MainLine.LinePen = new Pen(brush, 1);
                                            break;
                                    }
                                    brush = Brushes.Blue;
                                    break;
                                // T+P transponder 0x4A
                                case 'J':
                                    // Version '4' gets one name; every other version gets the
                                    // other. The picture and colours are shared.
                                    switch (_pversion)
                                    {
                                        case '4':
                                            this.ProductName = "TELID® 443 - T+P transponder";
                                            break;
                                        default:
                                            this.ProductName = "TELID® 441 - T+P transponder";
                                            break;
                                    }
                                    this.imageTELID.Source = this.FindResource("Tx4x") as ImageSource;

                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot2DASMainLine = null;
                                    for (int i = 0; i < this.plotter2.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot2DASMainLine = lineGraph;
                                    }
                                    brush = Brushes.Green;
                                    if (plot2DASMainLine != null)
                                        plot2DASMainLine.LinePen = new Pen(brush, 1);

                                    brush = Brushes.Purple;
                                    break;
                                // Codes 'P', 'S', 'T' and 'U' set a name but no picture.
                                // GetLogInfo filters only on "unknown", so these names still
                                // produce a log.
                                case 'P':
                                    brush = Brushes.Green;
                                    this.ProductName = "TELID® 412 (Brilanix) - Temperature transponder";
                                    break;
                                // T52 or T51 Loggers
                                case 'S':
                                    brush = Brushes.Black;
                                    this.ProductName = "TELID® 512 - Temperature Logger (Not supported)";
                                    break;
                                case 'T':
                                    brush = Brushes.Black;
                                    this.ProductName = "TELID® 511 - Temperature logger (Not supported)";
                                    break;
                                case 'U':
                                    brush = Brushes.Black;
                                    this.ProductName = "TELID® 521 - Schock logger (Not supported)";
                                    break;
                                // TESTS
                                case 'Z':
                                    // The name starts generic and is replaced for versions '0' to
                                    // '3'. Only '3', the three-value layout, recolours plotter2
                                    // and plotter3 and leaves red for plotter1; the others keep
                                    // green.
                                    brush = Brushes.Green;
                                    this.ProductName = "TELID® 4xx Tests";
                                    switch (_pversion)
                                    {
                                        case '0': // Rocky100+TMP121
                                            this.ProductName = "TELID® 4xx Tests - Rocky100+TMP121";
                                            break;
                                        case '1': // Rocky100+ADS1118
                                            this.ProductName = "TELID® 4xx Tests - Rocky100+ADS1118";
                                            break;
                                        case '2': // Rocky100+BME280
                                            this.ProductName = "TELID® 4xx Tests - Rocky100+BME280";
                                            break;
                                        case '3': // Rocky100+ADXL362
                                            Microsoft.Research.DynamicDataDisplay.LineGraph plot2TestsMainLine = null;
                                            for (int i = 0; i < this.plotter2.Children.Count; i++)
                                            {
                                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                                if (lineGraph != null)
                                                    plot2TestsMainLine = lineGraph;
                                            }
                                            brush = Brushes.Blue;
                                            if (plot2TestsMainLine != null)
                                                plot2TestsMainLine.LinePen = new Pen(brush, 1);

                                            Microsoft.Research.DynamicDataDisplay.LineGraph plot3TestsMainLine = null;
                                            for (int i = 0; i < this.plotter3.Children.Count; i++)
                                            {
                                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter3.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                                if (lineGraph != null)
                                                    plot3TestsMainLine = lineGraph;
                                            }
                                            brush = Brushes.Green;
                                            if (plot3TestsMainLine != null)
                                                plot3TestsMainLine.LinePen = new Pen(brush, 1);

                                            brush = Brushes.Red;
                                            this.ProductName = "TELID® 4xx Tests - Rocky100+ADXL362";
                                            break;
                                    }
                                    break;
                                default:
                                    brush = Brushes.Black;
                                    this.ProductName = string.Format("TELID® unknown - PG {0}, PC {1}, PV {2}", _pgroup, _pcode, _pversion);
                                    break;
                            }
                            break;
                        case 'L':
                            // Group 'L' defaults to green, and each code can override it before
                            // the switch ends.
                            brush = Brushes.Green;
                            switch (_pcode)
                            {
                                case 'A':
                                    this.ProductName = "TELID® 211.03 - Temperature transponder";
                                    this.imageTELID.Source = this.FindResource("T211.01") as ImageSource;
                                    break;
                                case 'F':
                                    brush = Brushes.Blue;
                                    this.ProductName = "TELID® 231 - Humidity transponder";
                                    this.imageTELID.Source = this.FindResource("T231") as ImageSource;
                                    break;
                                case 'C':
                                    brush = Brushes.Blue;
                                    this.ProductName = "TELID® 235 - Humidity transponder";
                                    this.imageTELID.Source = this.FindResource("T235") as ImageSource;
                                    break;
                                case 'D':
                                    brush = Brushes.Purple;
                                    this.ProductName = "TELID® 241.02 - Pressure transponder";
                                    this.imageTELID.Source = this.FindResource("T241") as ImageSource;
                                    break;
                                default:
                                    brush = Brushes.Black;
                                    this.ProductName = string.Format("TELID® unknown - PG {0}, PC {1}, PV {2}", _pgroup, _pcode, _pversion);
                                    break;
                            }
                            break;
                        case 'O':
                            switch (_pcode)
                            {
                                // Temperature Sensor
                                //         T2x0ZB4Bxxxx00/B4
                                case 'B':
                                    this.imageTELID.Source = this.FindResource("Tx1x") as ImageSource;
                                    this.ProductName = "TELID® 210.m";
                                    // Versions '0' to '3' append a suffix, while '4' replaces the
                                    // base name instead, and any other version keeps only the
                                    // base. The type text is appended afterwards, so version '2'
                                    // ends with "-D24" followed by " - Temperature transponder".
                                    switch (_pversion)
                                    {
                                        case '0':
                                            this.ProductName += "-D14";
                                            break;
                                        case '1':
                                            this.ProductName += "-D14sp";
                                            break;
                                        case '2':
                                            this.ProductName += "-D24";
                                            break;
                                        case '3':
                                            this.ProductName += "-Q43";
                                            break;
                                        case '4':
                                            this.ProductName = "TELID® 211.m-D14";
                                            break;
                                    }
                                    this.ProductName += " - Temperature transponder";
                                    brush = Brushes.Green;
                                    break;
                                case 'D':
                                    this.imageTELID.Source = this.FindResource("Tx3x") as ImageSource;
                                    // Version '9' swaps the base name before the type text is
                                    // added. Plotter2 is green and plotter1 blue.
                                    this.ProductName = "TELID® 230.m";
                                    switch (_pversion)
                                    {
                                        case '9':
                                            this.ProductName = "TELID® 234.m";
                                            break;
                                    }

                                    this.ProductName += " - Humidity transponder";

                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot2HS60008003MainLine = null;
                                    for (int i = 0; i < this.plotter2.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot2HS60008003MainLine = lineGraph;
                                    }
                                    brush = Brushes.Green;
                                    if (plot2HS60008003MainLine != null)
                                        plot2HS60008003MainLine.LinePen = new Pen(brush, 1);

                                    brush = Brushes.Blue;
                                    break;
                                case 'E':
                                    this.imageTELID.Source = this.FindResource("Tx4x") as ImageSource;
                                    // Version '9' swaps the base name. Plotter2 is green and
                                    // plotter1 purple.
                                    this.ProductName = "TELID® 240.m";
                                    switch (_pversion)
                                    {
                                        case '9':
                                            this.ProductName = "TELID® 243.m";
                                            break;
                                    }
                                    this.ProductName += " - Pressure transponder";

                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot2P60018A18MainLine = null;
                                    for (int i = 0; i < this.plotter2.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot2P60018A18MainLine = lineGraph;
                                    }
                                    brush = Brushes.Green;
                                    if (plot2P60018A18MainLine != null)
                                        plot2P60018A18MainLine.LinePen = new Pen(brush, 1);

                                    brush = Brushes.Purple;
                                    break;
                                case 'F':
                                    brush = Brushes.Black;

                                    // Only version '0' gets a name, picture and extra colours.
                                    // Other versions keep the previous header, get no picture, and
                                    // plotter1 gets black.
                                    switch (_pversion)
                                    {
                                        case '0':
                                            this.ProductName = "TELID® 261.Mxx - Force sensor transponder";
                                            this.imageTELID.Source = this.FindResource("Tx6x") as ImageSource;

                                            Microsoft.Research.DynamicDataDisplay.LineGraph plot2T6143D3DMainLine = null;
                                            for (int i = 0; i < this.plotter2.Children.Count; i++)
                                            {
                                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                                if (lineGraph != null)
                                                    plot2T6143D3DMainLine = lineGraph;
                                            }
                                            brush = Brushes.Green;
                                            if (plot2T6143D3DMainLine != null)
                                                plot2T6143D3DMainLine.LinePen = new Pen(brush, 1);

                                            Microsoft.Research.DynamicDataDisplay.LineGraph plot3T6143D3DMainLine = null;
                                            for (int i = 0; i < this.plotter3.Children.Count; i++)
                                            {
                                                Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter3.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                                if (lineGraph != null)
                                                    plot3T6143D3DMainLine = lineGraph;
                                            }
                                            brush = Brushes.Blue;
                                            if (plot3T6143D3DMainLine != null)
                                                plot3T6143D3DMainLine.LinePen = new Pen(brush, 1);

                                            brush = Brushes.Red;
                                            break;
                                    }
                                    break;
                                case 'H':
                                    this.imageTELID.Source = this.FindResource("Tx5x") as ImageSource;
                                    // Version '1' swaps the base name. Plotter2 is green and
                                    // plotter1 black.
                                    this.ProductName = "TELID® 250.m";
                                    switch (_pversion)
                                    {
                                        case '1':
                                            this.ProductName = "TELID® 254.m";
                                            break;
                                    }
                                    this.ProductName += " - Sensor transponder";

                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot2P6010Line = null;
                                    for (int i = 0; i < this.plotter2.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot2P6010Line = lineGraph;
                                    }
                                    brush = Brushes.Green;
                                    if (plot2P6010Line != null)
                                        plot2P6010Line.LinePen = new Pen(brush, 1);

                                    brush = Brushes.Black;
                                    break;
                                //          T2x0JB4Bxxxx14/18/1C
                                case 'J':
                                    this.imageTELID.Source = this.FindResource("Tx4x") as ImageSource;
                                    // A suffix is added for versions '0' to '3' and none
                                    // otherwise. Plotter2 is purple, plotter3 green and plotter1
                                    // blue.
                                    this.ProductName = "TELID® 290.m";
                                    switch (_pversion)
                                    {
                                        case '0':
                                            this.ProductName += "-D14";
                                            break;
                                        case '1':
                                            this.ProductName += "-D14sp";
                                            break;
                                        case '2':
                                            this.ProductName += "-D24";
                                            break;
                                        case '3':
                                            this.ProductName += "-Q43";
                                            break;
                                    }
                                    this.ProductName += " - RH+P+T transponder";

                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot2PRH2LB2MainLine = null;
                                    for (int i = 0; i < this.plotter2.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter2.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot2PRH2LB2MainLine = lineGraph;
                                    }
                                    brush = Brushes.Purple;
                                    if (plot2PRH2LB2MainLine != null)
                                        plot2PRH2LB2MainLine.LinePen = new Pen(brush, 1);

                                    Microsoft.Research.DynamicDataDisplay.LineGraph plot3PRH2LB2MainLine = null;
                                    for (int i = 0; i < this.plotter3.Children.Count; i++)
                                    {
                                        Microsoft.Research.DynamicDataDisplay.LineGraph lineGraph = this.plotter3.Children[i] as Microsoft.Research.DynamicDataDisplay.LineGraph;

                                        if (lineGraph != null)
                                            plot3PRH2LB2MainLine = lineGraph;
                                    }
                                    brush = Brushes.Green;
                                    if (plot3PRH2LB2MainLine != null)
                                        plot3PRH2LB2MainLine.LinePen = new Pen(brush, 1);

                                    brush = Brushes.Blue;
                                    break;
                                default:
                                    brush = Brushes.Black;
                                    this.ProductName = string.Format("TELID® unknown - PG {0}, PC {1}, PV {2}", _pgroup, _pcode, _pversion);
                                    break;
                            }
                            break;
                        // An unlisted group gets the unknown-name pattern with all three
                        // characters, so GetLogInfo skips it.
                        default:
                            brush = Brushes.Black;
                            this.ProductName = string.Format("TELID® unknown - PG {0}, PC {1}, PV {2}", _pgroup, _pcode, _pversion);
                            break;
                    }

                    // A width-1 pen with whatever brush the switch left.
                    plot1MainLine.LinePen = new Pen(brush, 1);
                }

                // Set after the switches even when no LineGraph was found, so later calls to
                // either type-setting method do nothing.
                m_TypeSet = true;
            }
        }
        /// <summary>
        /// Shows which antenna saw the tag. The mask is turned into a 1-based antenna number, so
        /// 0x01 gives 1, 0x04 gives 3 and 0x80 gives 8. A mask with no bit set or with several bits
        /// set matches no case and shows "Ant 0". Callable from any thread.
        /// </summary>
        public void SetAntenna(byte _antMask)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (this.labelAnt.Visibility != Visibility.Visible)
                    this.labelAnt.Visibility = Visibility.Visible;

                int number = 0;
                switch (_antMask)
                {
                    case 0x01:
                    case 0x02:
                        number = _antMask;
                        break;
                    case 0x04:
                        number = 0x03;
                        break;
                    case 0x08:
                        number = 0x04;
                        break;
                    case 0x10:
                        number = 0x05;
                        break;
                    case 0x20:
                        number = 0x06;
                        break;
                    case 0x40:
                        number = 0x07;
                        break;
                    case 0x80:
                        number = 0x08;
                        break;
                }
                this.labelAnt.Text = string.Format("Ant {0}", number);
            }));
        }
        /// <summary>
        /// Plays the found-tag blink. The inner method dispatches again, which runs inline because
        /// this lambda is already on the UI thread.
        /// </summary>
        public void SetFound()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.StartAnimationFound();
            }));
        }
        /// <summary>
        /// Packs the identity and every stored measurement into a log object. The HF branch is used
        /// whenever the HF codes are set, which is true until SetType_PgPcPv clears them; otherwise
        /// the DIN branch is used. Null comes back for names containing "unknown", for product 0x28
        /// with version 0x10, and when neither identity exists.
        /// </summary>
        public TELIDLogInfo GetLogInfo()
        {
            if (TELID_HF_BytesCodes != null)
            {
                if (TELID_HF_BytesCodes.ProductCode == 0x28 && TELID_HF_BytesCodes.VersionCode == 0x10)
                    return null;
                if (ProductName.IndexOf("unknown") >= 0)
                    return null;

                TELIDLogInfo telidLogInfo = new TELIDLogInfo();

                // Only product 0x24 with version 0x31 logs the calibration date, and only when the
                // stored Calibration is of the checked calibration type.
                if (this.TELID_HF_BytesCodes.ProductCode == 0x24 && this.TELID_HF_BytesCodes.VersionCode == 0x31 && this.Calibration != null && this.Calibration is T243CalibrationValues)
                    telidLogInfo.CalibrationTime = (this.Calibration as T243CalibrationValues).CalibrationTime.ToString("yyyy-MM-dd");

                // Two-digit hex per byte, separated by spaces: codes 0x24, 0x31, 0x02, 0x00 give
                // "24 31 02 00".
                telidLogInfo.ProductInfo = string.Format("{0:X2} {1:X2} {2:X2} {3:X2}", TELID_HF_BytesCodes.ProductCode, TELID_HF_BytesCodes.VersionCode, TELID_HF_BytesCodes.SubVerCode, TELID_HF_BytesCodes.AppCode);
                telidLogInfo.SerialNumber = this.SerialNumber;
                telidLogInfo.Type = this.ProductName;

                // Rows are numbered by list position. The time text is date and time to the
                // second, then the current culture's decimal separator, then milliseconds, so
                // 13:05:09.042 under a comma culture ends in "13:05:09,042". This branch does not
                // pass on the RSSI data attached to each measurement.
                for (int i = 0; i < this.m_MeasurementList.Count; i++)
                {
                    Measurement measurement = new Measurement(i, string.Format("{0}{1}{2}", this.m_MeasurementList[i].Timestamp.ToString("yyyy-MM-dd HH:mm:ss"), System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, this.m_MeasurementList[i].Timestamp.ToString("fff")));

                    // Value names come from the same symbol lookup the labels use, with spaces,
                    // equals signs and colons removed, so only the remaining characters name the
                    // value.
                    foreach (SensorValue sensorValue in this.m_MeasurementList[i].Values)
                        measurement.AddValue(SymbolsFunctions.GetSymbolFromPhysicalSize(sensorValue.ValueType, this.m_MeasurementList[i].Values.IndexOf(sensorValue)).Replace(" ", "").Replace("=", "").Replace(":", ""), sensorValue.Magnitude, sensorValue.Unit);

                    telidLogInfo.ValueList.Add(measurement);
                }

                return telidLogInfo;
            }
            else if (this.TELID_DIN_ProductInfo != null)
            {
                if (ProductName.IndexOf("unknown") >= 0)
                    return null;

                TELIDLogInfo telidLogInfo = new TELIDLogInfo();

                // The DIN identity is the three characters separated by spaces, so 'M', 'C', '0'
                // give "M C 0". No calibration date is logged on this path.
                telidLogInfo.ProductInfo = string.Format("{0} {1} {2}", TELID_DIN_ProductInfo.ProductGroup, TELID_DIN_ProductInfo.ProductCode, TELID_DIN_ProductInfo.ProductVersion);
                telidLogInfo.SerialNumber = this.SerialNumber;
                telidLogInfo.Type = this.ProductName;

                for (int i = 0; i < this.m_MeasurementList.Count; i++)
                {
                    Measurement measurement;
                    // Rows whose batch had a queued RSSI reading also carry its antenna number and
                    // value. That value is NaN when the reading was marked as failed or when the
                    // platform flag kept no number.
                    if (this.m_MeasurementList[i].RssiValue != null)
                    {
                        measurement = new Measurement(i, string.Format("{0}{1}{2}", this.m_MeasurementList[i].Timestamp.ToString("yyyy-MM-dd HH:mm:ss"), System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, this.m_MeasurementList[i].Timestamp.ToString("fff")), this.m_MeasurementList[i].RssiValue.AntNumber, this.m_MeasurementList[i].RssiValue.Value);
                    }
                    else
                    {
                        measurement = new Measurement(i, string.Format("{0}{1}{2}", this.m_MeasurementList[i].Timestamp.ToString("yyyy-MM-dd HH:mm:ss"), System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, this.m_MeasurementList[i].Timestamp.ToString("fff")));
                    }

                    foreach (SensorValue sensorValue in this.m_MeasurementList[i].Values)
                        measurement.AddValue(SymbolsFunctions.GetSymbolFromPhysicalSize(sensorValue.ValueType, this.m_MeasurementList[i].Values.IndexOf(sensorValue)).Replace(" ", "").Replace("=", "").Replace(":", ""), sensorValue.Magnitude, sensorValue.Unit);

                    telidLogInfo.ValueList.Add(measurement);
                }

                return telidLogInfo;
            }
            else
                return null;
        }
        /// <summary>
        /// Forces a layout pass on visible plotters only; collapsed ones are left alone. It touches
        /// controls directly, so it must be called on the UI thread.
        /// </summary>
        public void UpdateGraphs()
        {
            if (this.plotter1.Visibility == Visibility.Visible)
                this.plotter1.UpdateLayout();
            if (this.plotter2.Visibility == Visibility.Visible)
                this.plotter2.UpdateLayout();
            if (this.plotter3.Visibility == Visibility.Visible)
                this.plotter3.UpdateLayout();
            if (this.plotter4.Visibility == Visibility.Visible)
                this.plotter4.UpdateLayout();
        }
        #endregion
        #region RSSI
        /// <summary>
        /// Records an RSSI reading for _antNumber and draws it. double.MinValue in any argument
        /// marks a failed reading. In that case a NaN entry is still queued, so the next batch for
        /// that antenna consumes one reading, and the display is left as it was.
        /// </summary>
        public void SetRssiValue(double _value, double _min, double _max, int _antNumber)
        {
            bool bError = false;
            if (_value == double.MinValue)
                bError = true;
            if (_min == double.MinValue)
                bError = true;
            if (_max == double.MinValue)
                bError = true;

            if (bError)
            {
                this.m_LastRssiValue = new RssiValueInfo(_antNumber, double.NaN);
                this.m_LastRssiValues.Add(new RssiValueInfo(_antNumber, double.NaN));
                return;
            }


            double rssiValue = Double.NaN;
            // The number is kept only with the IsMSSComputer flag, rounded to one decimal, so
            // -57.46 becomes -57.5. Elsewhere NaN is queued, while the bar below still uses the
            // raw value.
            if (microsensys.DevTools.Platform.IsMSSComputer)
                rssiValue = Math.Round(_value, 1);

            this.m_LastRssiValue = new RssiValueInfo(_antNumber, rssiValue);
            // The queue is filled on the calling thread, before the dispatch, while
            // AddNewSensorMeasurements consumes it on the UI thread.
            this.m_LastRssiValues.Add(new RssiValueInfo(_antNumber, rssiValue));

            this.Dispatcher.Invoke(new Action(() =>
            {
                // The bar and its caption are revealed on first use and stay visible.
                if (this.label_RssiBorder.Visibility != Visibility.Visible)
                    this.label_RssiBorder.Visibility = Visibility.Visible;
                if (this.rssiBorder.Visibility != Visibility.Visible)
                    this.rssiBorder.Visibility = Visibility.Visible;

                // The dBm text is shown only when a rounded number exists, so on other platforms
                // only the bar appears.
                if (microsensys.DevTools.Platform.IsMSSComputer && !Double.IsNaN(rssiValue))
                {
                    if (this.label_Rssi.Visibility != Visibility.Visible)
                        this.label_Rssi.Visibility = Visibility.Visible;

                    if (this.textBlock_RssiValue.Visibility != Visibility.Visible)
                        this.textBlock_RssiValue.Visibility = Visibility.Visible;

                    // The 0.0 format prints one decimal, so -57.5 shows as "-57.5 dBm".
                    this.textBlock_RssiValue.Text = $"{rssiValue:0.0} dBm";
                }

                // The raw value is mapped onto 0 to 100 between _min and _max. Only the highest
                // matching of the five rectangles is shown, so the bar grows in 10-unit steps.
                // With min -80, max -40 and value -50, the percentage is 75, which shows
                // rect_Rssi_4. Each early return comes after every other rectangle has been
                // collapsed.
                double percentage = GetPercentage(_value, _min, _max);
                if (percentage >= 90)
                {
                    this.rect_Rssi_5.Visibility = Visibility.Visible;
                    this.rect_Rssi_1.Visibility = Visibility.Collapsed;
                    this.rect_Rssi_2.Visibility = Visibility.Collapsed;
                    this.rect_Rssi_3.Visibility = Visibility.Collapsed;
                    this.rect_Rssi_4.Visibility = Visibility.Collapsed;
                    return;
                }
                // Every threshold not reached collapses its rectangle before the next, lower test.
                this.rect_Rssi_5.Visibility = Visibility.Collapsed;
                if (percentage >= 70)
                {
                    this.rect_Rssi_4.Visibility = Visibility.Visible;
                    this.rect_Rssi_1.Visibility = Visibility.Collapsed;
                    this.rect_Rssi_2.Visibility = Visibility.Collapsed;
                    this.rect_Rssi_3.Visibility = Visibility.Collapsed;
                    return;
                }
                this.rect_Rssi_4.Visibility = Visibility.Collapsed;
                if (percentage >= 50)
                {
                    this.rect_Rssi_3.Visibility = Visibility.Visible;
                    this.rect_Rssi_1.Visibility = Visibility.Collapsed;
                    this.rect_Rssi_2.Visibility = Visibility.Collapsed;
                    return;
                }
                this.rect_Rssi_3.Visibility = Visibility.Collapsed;
                if (percentage >= 30)
                {
                    this.rect_Rssi_2.Visibility = Visibility.Visible;
                    this.rect_Rssi_1.Visibility = Visibility.Collapsed;
                    return;
                }
                this.rect_Rssi_2.Visibility = Visibility.Collapsed;
                if (percentage >= 10)
                {
                    this.rect_Rssi_1.Visibility = Visibility.Visible;
                }
                else
                {
                    this.rect_Rssi_1.Visibility = Visibility.Collapsed;
                }
            }));
        }
        /// <summary>
        /// Shows a one-letter marker on a coloured background for bytes 1 and 2, a black block for
        /// 3, and clears the label for 0. An unchanged byte skips the dispatch entirely. A byte
        /// above 3 matches no case and leaves the label as it was, but it is still remembered, so
        /// repeating it does nothing.
        /// </summary>
        public void Set_RFmicron_DataQuality(byte _dataQualityByte)
        {
            if (_dataQualityByte != this.m_LastRFmDataQuality)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    switch (_dataQualityByte)
                    {
                        case 0:
                            this.label_RFmDataQuality.Content = "";
                            this.label_RFmDataQuality.Background = Brushes.Transparent;
                            break;
                        case 1:
                            this.label_RFmDataQuality.Content = "H";
                            this.label_RFmDataQuality.Background = Brushes.LightCoral;
                            break;
                        case 2:
                            this.label_RFmDataQuality.Content = "L";
                            this.label_RFmDataQuality.Background = Brushes.LightCyan;
                            break;
                        case 3:
                            this.label_RFmDataQuality.Content = "";
                            this.label_RFmDataQuality.Background = Brushes.Black;
                            break;
                    }

                    // Updated inside the dispatched block, which has finished by the time Invoke
                    // returns, so the next call compares against it.
                    this.m_LastRFmDataQuality = _dataQualityByte;
                }));
            }
        }
        /// <summary>
        /// Linear map with _min at 0 and _max at 100: slope m = 100/(max-min) and offset b =
        /// -min*m. For min -80 and max -40, m = 2.5 and b = 200, so -50 maps to 75 and -40 to 100.
        /// Values outside the range give results below 0 or above 100, and the bar logic treats
        /// them as the lowest or highest step.
        /// </summary>
        private double GetPercentage(double _value, double _min, double _max)
        {
            double m = 100.0 / (_max - _min);
            double b = -_min * m;
            double y = (_value * m) + b;

            return y;
        }
        #endregion
        #region T201 Events
        /// <summary>
        /// Switches the text and colour to the on state. It then briefly makes labelValue1
        /// focusable and focuses it, so keyboard focus leaves the toggle, and makes it unfocusable
        /// again. T201_LED_State reads IsChecked, not this text.
        /// </summary>
        private void ToggleButton_T201_Checked(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.Primitives.ToggleButton).Content = "LED ON";
            (sender as System.Windows.Controls.Primitives.ToggleButton).Foreground = Brushes.Red;

            this.labelValue1.Focusable = true;
            this.labelValue1.Focus();
            this.labelValue1.Focusable = false;
        }
        /// <summary>
        /// Mirror of the checked handler for the off state, with the same focus move.
        /// </summary>
        private void ToggleButton_T201_Unchecked(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.Primitives.ToggleButton).Content = "LED OFF";
            (sender as System.Windows.Controls.Primitives.ToggleButton).Foreground = Brushes.DarkRed;

            this.labelValue1.Focusable = true;
            this.labelValue1.Focus();
            this.labelValue1.Focusable = false;
        }
        #endregion
    }
}
