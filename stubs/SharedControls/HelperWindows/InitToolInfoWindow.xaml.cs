// Stand-in for the shared info window that describes the init tool.
using System.Windows;

namespace SharedControls.HelperWindows
{
    public partial class InitToolInfoWindow : Window
    {
        public InitToolInfoWindow()
        {
            InitializeComponent();
        }

        public string Description
        {
            get { return textBlock_Description.Text; }
            set { textBlock_Description.Text = value; }
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
