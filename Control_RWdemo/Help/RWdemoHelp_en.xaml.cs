/*
 * Builds a static help page that reveals only the example control and description for the given
 * data mode and moves the mode slider to match.
 */
using Control_RWdemo.HelperClasses;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace Control_RWdemo.Help
{
    /// <summary>
    /// Interaction logic for RWdemoHelp_en.xaml
    /// </summary>
    public partial class RWdemoHelp_en : UserControl
    {
        public RWdemoHelp_en(RwDemoDataMode _selectedDataType)
        {

            InitializeComponent();

            // The slider is set to 1 for ADVANCED and 2 for RAW; BASIC keeps its default 0, the
            // minimum. A mode not listed here leaves every example collapsed.
            switch (_selectedDataType)
            {
                case (Control_RWdemo.HelperClasses.RwDemoDataMode.ADVANCED):
                    control_Types.Visibility = Visibility.Visible;
                    helpDescription_Types.Visibility = Visibility.Visible;
                    slider_Mode.Value = 1;
                    break;

                case (Control_RWdemo.HelperClasses.RwDemoDataMode.BASIC):
                    control_Text.Visibility = Visibility.Visible;
                    helpDescription_Text.Visibility = Visibility.Visible;
                    break;

                case (Control_RWdemo.HelperClasses.RwDemoDataMode.RAW):
                    control_Hex.Visibility = Visibility.Visible;
                    helpDescription_HEX.Visibility = Visibility.Visible;
                    slider_Mode.Value = 2;
                    break;
            }

        }
    }
}
