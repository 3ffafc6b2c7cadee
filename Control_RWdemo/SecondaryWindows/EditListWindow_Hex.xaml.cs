/*
 * Hosts an edit panel for hex controls next to a memory view. The constructor links the two,
 * callers fill the panel from control info, and after OK they read the edited controls back.
 * Return or the OK button accepts the dialog, and Escape closes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Control_RWdemo.SecondaryControls;
using Control_RWdemo.HelperClasses;


namespace Control_RWdemo.SecondaryWindows
{
    /// <summary>
    /// Interaction logic for EditListWindow_Hex.xaml
    /// </summary>
    public partial class EditListWindow_Hex : Window
    {
        public EditListWindow_Hex()
        {
            InitializeComponent();
            // Linking has to follow InitializeComponent, because both named controls exist only
            // after it runs.
            this.editListPanel.LinkToMemRepresentationControl(this.memRepresentation);
        }

        internal void SetCurrentControlsInfo(ControlInfo[] _currentControlInfo)
        {
            this.editListPanel.SetCurrentList(_currentControlInfo);
        }

        public EditListControl_Hex[] GetControls()
        {
            return this.editListPanel.GetControls();
        }

        private void temp_ParameterChanged(object sender)
        {
            // Redraws the memory view from the panel's current controls, so it stays in step with
            // each parameter change.
            this.memRepresentation.SetMemory(GetControls());
        }

        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            SetResultOK();
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    SetResultOK();
                    break;
                case Key.Escape:
                    this.Close();
                    break;
            }
        }

        private void SetResultOK()
        {
            // Invalid entries are removed before success is reported, so the list the caller reads
            // after OK no longer contains them.
            this.editListPanel.RemoveInvalidControls();
            this.DialogResult = true;
            this.Close();
        }
    }
}
