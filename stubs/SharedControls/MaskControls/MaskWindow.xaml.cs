// Stand-in for the shared window that selects the tag-system mask the reader searches with.
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SharedControls.MaskControls
{
    public partial class MaskWindow : Window
    {
        private readonly uint m_tagSystem;

        public MaskWindow(short interfaceType, uint tagSystem)
        {
            InitializeComponent();
            m_tagSystem = tagSystem;
            SelectedMask = tagSystem;
            textBlock_Info.Text = string.Format("Interface type {0}: tick the tag systems to search for.", interfaceType);
        }

        public uint SelectedMask { get; private set; }

        /// <summary>Shows one checkbox per supported bit, ticked where the current tag system has that bit.</summary>
        public void SetSupportedMask(uint supportedMask)
        {
            panel_Bits.Children.Clear();
            for (int bit = 0; bit < 32; bit++)
            {
                uint value = 1u << bit;
                if ((supportedMask & value) != 0)
                    panel_Bits.Children.Add(new CheckBox { Content = string.Format("0x{0:X8}", value), Tag = value, IsChecked = (m_tagSystem & value) != 0, Margin = new Thickness(2) });
            }
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            SelectedMask = panel_Bits.Children.OfType<CheckBox>().Where(c => c.IsChecked == true).Aggregate(0u, (mask, c) => mask | (uint)c.Tag);
            DialogResult = true;
        }
    }
}
