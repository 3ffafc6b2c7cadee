/*
 * A modal picker for the kind of NDEF record to add. The caller shows it, checks that it returned
 * true from OK, then reads SelectedRecordType, while each change of the combo box fills in an
 * example of that type's fields.
 */
namespace Control_NDEFdemo.SecondaryWindows
{
    /// <summary>
    /// Interaction logic for NewNdefRecordWindow.xaml
    /// </summary>
    public partial class NewNdefRecordWindow : System.Windows.Window
    {
        public NewNdefRecordWindow()
        {
            InitializeComponent();
            // Selecting the first item here raises SelectionChanged, so the Text example is
            // already shown when the window opens.
            comboBox_NewRecordType.SelectedIndex = 0;
        }
        /// <summary>
        /// Which type of record was selected.
        /// 0 - Text, 1 - URI, 2 - MIME, 3 - external, 4 - custom, 5 - URL (ISO 61406)
        /// </summary>
        public int SelectedRecordType
        {
            // Follows the order of the combo box items in the XAML, so reordering them changes
            // what callers receive.
            get { return this.comboBox_NewRecordType.SelectedIndex; }
        }
        private void Button_OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult to true is what makes ShowDialog return true for the caller;
            // closing the window any other way makes it return false.
            this.DialogResult = true;
            Close();
        }

        private void ComboBox_NewRecordType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                System.Windows.Controls.ComboBox cBox = (System.Windows.Controls.ComboBox)sender;
                // The cases use the same indexes as SelectedRecordType, so the example shown
                // always belongs to the type that will be returned.
                switch (cBox.SelectedIndex)
                {
                    case 0:
                        this.textBlock_RecordExample.Text = "Lang: en\nEncoding: UTF-8\n" +
                            "Text: This is a text example";
                        return;
                    case 1:
                        this.textBlock_RecordExample.Text = "http://www.example.com";
                        return;
                    case 2:
                        this.textBlock_RecordExample.Text = "MIME type: text/plain\n" +
                            "Data: This is a MIME text example";
                        return;
                    case 3:
                        this.textBlock_RecordExample.Text = "Type: vendor.example:external\n" +
                            "Data: External NDEF data";
                        return;
                    case 4:
                        this.textBlock_RecordExample.Text = "TNF: 0x03\n" +
                            "Type:http://www.vendor.example\n" +
                            "ID:\n" +
                            "Payload:";
                        return;
                    case 5:
                        this.textBlock_RecordExample.Text = "http://www.domain-abc.com/sd09fqw4hrdfj0as89u7";
                        return;
                    // Any other index, such as -1 when nothing is selected, clears the example.
                    default:
                        this.textBlock_RecordExample.Text = "";
                        return;
                }
            }
            catch { }
        }
    }
}
