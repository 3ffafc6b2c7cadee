/*
 * Shows a help demo of one Control4Var sensor display that fills itself with sample readings.
 * Loading the control adds the display to gridScroll in its own row and starts a worker thread.
 * That thread waits a second, then marshals a type setup and five Celsius readings onto the UI
 * thread through the display's dispatcher, half a second apart. The dispose and addValues flags
 * are shared between the UI thread and the worker, and dispose stops the loop after the single
 * run.
 */
namespace Control_SENSORdemo.Help
{
    using Control_SENSORdemo.HelperClasses;
    using Control_SENSORdemo.SecondaryControls;
    using microsensys.LogFiles;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;

    public partial class SENSORdemoHelp_en : UserControl
    {
        /// <summary>
        /// Delegate types used to wrap the display methods for Dispatcher.Invoke.
        /// </summary>
        private delegate void AddValueCallback(SensorMeasurement _measurement, int _antNumber, bool _beep);
        private delegate void SetTypeCallback(List<byte> _bytes);
        private bool dispose = false;
        private bool addValues = false;
        private Control4Var userControl;

        public SENSORdemoHelp_en()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            userControl = new Control4Var(string.Format("{0}", 12345));
            gridScroll.Children.Add(userControl);
            RowDefinition row = new RowDefinition();
            // The new row takes the display's own height, and the display goes into the last row
            // index, which relies on each child of gridScroll sitting in its own row.
            row.Height = new GridLength(userControl.Height);
            gridScroll.RowDefinitions.Add(row);
            Grid.SetRow(userControl, gridScroll.Children.Count - 1);
            Thread thread = new Thread(Thread_Update);
            thread.Start();
            // The worker sleeps a full second before it first reads this flag, so setting it after
            // Start still lets the first pass run.
            addValues = true;
        }

        private void Thread_Update()
        {
            while (!dispose)
            {
                Thread.Sleep(1000);
                if (addValues)
                {
                    List<byte> bytes = new List<byte>(new byte[] { 0x20, 0x10, 0x01, 0x14 });
                    // Calls go through Dispatcher.Invoke because the display belongs to the UI
                    // thread; Invoke blocks the worker until each call finishes.
                    userControl.Dispatcher.Invoke(new SetTypeCallback(userControl.SetType_PcVcSVcAc), bytes);
                    userControl.Dispatcher.Invoke(new AddValueCallback(userControl.AddNewSensorMeasurement), new SensorMeasurement(new SensorValue(PhysicalSizes.Temperature, 20.5, UnitStrings.GetUnitString(Units.Temp_GradCelsius))), MeasurementResult.ResultState.OK, false);
                    Thread.Sleep(500);
                    userControl.Dispatcher.Invoke(new AddValueCallback(userControl.AddNewSensorMeasurement), new SensorMeasurement(new SensorValue(PhysicalSizes.Temperature, 18, UnitStrings.GetUnitString(Units.Temp_GradCelsius))), MeasurementResult.ResultState.OK, false);
                    Thread.Sleep(500);
                    userControl.Dispatcher.Invoke(new AddValueCallback(userControl.AddNewSensorMeasurement), new SensorMeasurement(new SensorValue(PhysicalSizes.Temperature, 20, UnitStrings.GetUnitString(Units.Temp_GradCelsius))), MeasurementResult.ResultState.OK, false);
                    Thread.Sleep(500);
                    userControl.Dispatcher.Invoke(new AddValueCallback(userControl.AddNewSensorMeasurement), new SensorMeasurement(new SensorValue(PhysicalSizes.Temperature, 20.5, UnitStrings.GetUnitString(Units.Temp_GradCelsius))), MeasurementResult.ResultState.OK, false);
                    Thread.Sleep(500);
                    userControl.Dispatcher.Invoke(new AddValueCallback(userControl.AddNewSensorMeasurement), new SensorMeasurement(new SensorValue(PhysicalSizes.Temperature, 21.5, UnitStrings.GetUnitString(Units.Temp_GradCelsius))), MeasurementResult.ResultState.OK, false);
                    // Ends the loop so the sample sequence is added only once.
                    dispose = true;
                }
            }
        }
    }
}
