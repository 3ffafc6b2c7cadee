/*
 * Hosts the help page for the data mode passed at construction and closes on Escape or Return.
 */
using Control_RWdemo.HelperClasses;
using Microsoft.Win32;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Control_RWdemo.Help
{
    /// <summary>
    /// Interaction logic for WindowHelp.xaml
    /// </summary>
    public partial class WindowHelp : Window
    {
        /// <summary>
        /// Set as soon as the window starts closing, so holders of this window can tell a closed
        /// instance apart.
        /// </summary>
        internal bool IsClosed = false;
        internal RwDemoDataMode DataMode;

        public WindowHelp(RwDemoDataMode _currentDataMode)
        {
            InitializeComponent();

            // Read only when the window loads, so a change made before then still takes effect.
            DataMode = _currentDataMode;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string _langCode = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

            // The English page and title are added only when the UI language code is not "es"; for
            // "es" nothing is added here.
            if (_langCode != "es")
            {
                Title = "Help";

                RWdemoHelp_en _help = new RWdemoHelp_en(DataMode);

                root.Children.Add(_help);
            }

        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            IsClosed = true;
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // PreviewKeyUp tunnels, so the key is seen here before any child control can handle
            // it.
            if(e.Key == Key.Escape)
            {
                this.Close();
            }

            if(e.Key == Key.Return)
            {
                this.Close();
            }
        }
    }
}
