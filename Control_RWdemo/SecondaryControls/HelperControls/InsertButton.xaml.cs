/*
 * Wraps a single "+" button and reports clicks through InsertButtonPressed. It passes itself, not
 * the inner Button, as sender, so listeners can find it among their own children.
 */
using System.Windows;
using System.Windows.Controls;

namespace Control_RWdemo.SecondaryControls.HelperControls
{
    public partial class InsertButton : UserControl
    {
        /* -------------------------------------------------- Constructor ------------------------------------------------------ */
        public InsertButton()
        {
            InitializeComponent();
        }

        public delegate void InsertButtonPressedEventHandler(object sender);
        public event InsertButtonPressedEventHandler InsertButtonPressed;

        private void ControlButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception thrown by a listener is swallowed here.
                InsertButtonPressed?.Invoke(this);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Handlers added here receive the inner Button as sender and run alongside
        /// InsertButtonPressed.
        /// </summary>
        public void AddClickEventHandler(RoutedEventHandler _handler)
        {
            controlButton.Click += _handler;
        }

        public void RemoveClickEventHandler(RoutedEventHandler _handler)
        {
            controlButton.Click -= _handler;
        }
    }
}
