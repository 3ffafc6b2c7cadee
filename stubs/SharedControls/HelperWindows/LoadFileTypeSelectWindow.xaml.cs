// Stand-in for the shared window that asks whether a config file or a dataset file is loaded.
using System.Windows;
using System.Windows.Controls;

namespace SharedControls.HelperWindows
{
    public partial class LoadFileTypeSelectWindow : Window
    {
        public LoadFileTypeSelectWindow()
        {
            InitializeComponent();
        }

        public bool IsConfigFile { get; private set; }

        /// <summary>Shows the two sample controls on the "Config file" and "Dataset file" buttons.</summary>
        public void SetConfigButtonControls(UserControl configSample, UserControl datasetSample)
        {
            contentConfig.Content = configSample;
            contentDataset.Content = datasetSample;
        }

        private void Button_ConfigFile_Click(object sender, RoutedEventArgs e)
        {
            IsConfigFile = true;
            DialogResult = true;
        }

        private void Button_DatasetFile_Click(object sender, RoutedEventArgs e)
        {
            IsConfigFile = false;
            DialogResult = true;
        }
    }
}
