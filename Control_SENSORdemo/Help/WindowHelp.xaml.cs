/*
 * Hosts the help page and closes on Escape or Return.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Control_SENSORdemo.Help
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

        public WindowHelp()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The part has only the English page.
            Title = "Help";

            root.Children.Add(new SENSORdemoHelp_en());
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            IsClosed = true;
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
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
