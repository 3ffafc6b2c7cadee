/*
 * Dialog that lets the user pick a temperature unit and a pressure unit. The constructor takes the
 * current choices, and Window_Loaded fills both list boxes from the enum values and preselects
 * those choices. OK writes the chosen list indexes back into the public fields and sets
 * DialogResult to true; Escape closes without touching them.
 */
namespace Control_SENSORdemo.SecondaryControls
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public Settings.TemperatureUnits SelectedUnitTemp;
        public Settings.PressureUnits SelectedUnitPress;
        public SettingsWindow(Settings.TemperatureUnits _selectedTemp, Settings.PressureUnits _selectedPressure)
        {
            this.InitializeComponent();
            this.SelectedUnitTemp = _selectedTemp;
            this.SelectedUnitPress = _selectedPressure;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (Settings.TemperatureUnits tu in Enum.GetValues(typeof(Settings.TemperatureUnits)))
            {
                listBox_TempUnit.Items.Add(SettingsWindow.GetTempUnitString(tu));
                // The list holds strings, so the selection is matched by the unit string rather
                // than by the enum value.
                if (this.SelectedUnitTemp == tu) listBox_TempUnit.SelectedItem = SettingsWindow.GetTempUnitString(tu);
            }
            foreach (Settings.PressureUnits pu in Enum.GetValues(typeof(Settings.PressureUnits)))
            {
                listBox_PressUnit.Items.Add(pu.ToString());
                if (this.SelectedUnitPress == pu) listBox_PressUnit.SelectedItem = pu.ToString();
            }
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            // An index maps back to the right member only while the enum is numbered from 0
            // without gaps, since Enum.GetValues lists values in ascending order; with nothing
            // selected the index is -1 and is cast as is.
            this.SelectedUnitTemp = (Settings.TemperatureUnits)listBox_TempUnit.SelectedIndex;
            this.SelectedUnitPress = (Settings.PressureUnits)listBox_PressUnit.SelectedIndex;
            DialogResult = true;
            Close();
        }

        public static string GetTempUnitString(Settings.TemperatureUnits _unit)
        {
            switch (_unit)
            {
                case Settings.TemperatureUnits.GradCelsius: return "°C";
                case Settings.TemperatureUnits.GradFahrenheit: return "°F";
                case Settings.TemperatureUnits.GradRankine: return "°R";
                case Settings.TemperatureUnits.Kelvin: return "K";
                // Unknown values show "---", while SensorDemoSettings.GetTempUnitString falls back
                // to "°C".
                default: return "---";
            }
        }
    }
}
