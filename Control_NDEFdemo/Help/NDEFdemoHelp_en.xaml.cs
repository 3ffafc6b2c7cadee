using System.Windows.Controls;

namespace Control_NDEFdemo.Help
{
    /// <summary>
    /// Interaction logic for NDEFdemoHelp_en.xaml
    /// </summary>
    public partial class NDEFdemoHelp_en : UserControl
    {
        public NDEFdemoHelp_en()
        {
            InitializeComponent();
        }
    }
}
