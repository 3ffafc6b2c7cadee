// Stand-in for the shared window that picks which dataset columns fill the program's controls.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SharedClasses;

namespace SharedControls.HelperWindows
{
    public partial class SelectDatasetContentsWindow : Window
    {
        private readonly int m_controlCount;

        /// <summary>Shows one checkbox per column of the first dataset; exactly controlCount of them must be ticked.</summary>
        public SelectDatasetContentsWindow(List<InitToolDataset> datasets, int controlCount)
        {
            InitializeComponent();
            m_controlCount = controlCount;
            textBlock_Info.Text = string.Format("The dataset has {0} columns, the program has {1} fields. Tick the {1} columns to load.",
                datasets[0].ContentList.Count, controlCount);
            for (int i = 0; i < datasets[0].ContentList.Count; i++)
            {
                CheckBox checkBox = new CheckBox { Content = string.Format("{0}: {1}", i + 1, datasets[0].ContentList[i]), Tag = i, Margin = new Thickness(2) };
                checkBox.Checked += CheckBox_Changed;
                checkBox.Unchecked += CheckBox_Changed;
                panel_Columns.Children.Add(checkBox);
            }
        }

        /// <summary>The ticked columns, as indexes into ContentList, in column order.</summary>
        public List<int> SelectedColumnIndexes { get; private set; } = new List<int>();

        private void CheckBox_Changed(object sender, RoutedEventArgs e)
        {
            SelectedColumnIndexes = panel_Columns.Children.OfType<CheckBox>().Where(c => c.IsChecked == true).Select(c => (int)c.Tag).ToList();
            button_OK.IsEnabled = SelectedColumnIndexes.Count == m_controlCount;
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
