// Stand-in for the shared "detecting reader" window: shown while the reader is searched for.
using System;
using System.Windows;

namespace SharedControls.HelperWindows
{
    public partial class DetectingReaderWindow : Window
    {
        public DetectingReaderWindow()
        {
            InitializeComponent();
        }

        public bool IsClosed { get; private set; }

        private void Window_Closed(object sender, EventArgs e)
        {
            IsClosed = true;
        }
    }
}
