/*
 * Edits a MIME-type NDEF record as a type string plus hex data. The type list is built from the
 * constants in NDEFConstants.MIME_Types. A record whose type is outside that list adds its own
 * entry, so GetNdefRecord gets the same type back. The owner can lock the type, fill the data from
 * datasets and hook the close button, which also removes the control from its panel.
 */
using static microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv;
using System.Reflection;
using System.Windows.Controls;

namespace Control_NDEFdemo.SecondaryControls
{
    /// <summary>
    /// Interaction logic for MimeRecordControl.xaml
    /// </summary>
    public partial class MimeRecordControl : UserControl
    {
        public MimeRecordControl()
        {
            InitializeComponent();
            // Reads every public field through reflection; GetRawConstantValue works only on
            // literal constants, so each field there must be a const.
            foreach (FieldInfo field in typeof(NDEFConstants.MIME_Types).GetFields())
            {
                this.comboBox_Type.Items.Add(new ComboBoxItem() { Content = field.GetRawConstantValue() });
            }
            this.comboBox_Type.SelectedIndex = 0;
        }
        public MimeRecordControl(microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record _rec)
            : this()
        {
            int foundIndex = -1;
            string typeString = microsensys.DevTools.Converter.ASCII.FromByteArray(_rec.TypeBytes);
            for (int i = 0; i < this.comboBox_Type.Items.Count; i++)
            {
                // CompareTo returning 0 means the strings are equal under the current culture's
                // comparison, which is case-sensitive.
                if (((ComboBoxItem)this.comboBox_Type.Items[i]).Content.ToString().CompareTo(typeString) == 0)
                {
                    foundIndex = i;
                    break;
                }
            }
            if (foundIndex >= 0)
            {
                this.comboBox_Type.SelectedIndex = foundIndex;
            }
            else
            {
                // Appending and selecting the unknown type keeps it, so rebuilding the record does
                // not swap in the first list entry.
                this.comboBox_Type.Items.Add(new ComboBoxItem() { Content = typeString });
                this.comboBox_Type.SelectedIndex = this.comboBox_Type.Items.Count - 1;
            }
            this.textBox_DataHex.Text = microsensys.DevTools.Converter.HEXString.FromByteArray(_rec.PayloadBytes);
        }

        internal microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record GetNdefRecord()
        {
            // The combo box is editable, so Text is whatever the user typed or picked, not only a
            // listed type.
            return NDEF_Record
                .GetMimeTypeRecord(this.comboBox_Type.Text,
                    microsensys.DevTools.Converter.HEXString.ToByteArray(this.textBox_DataHex.Text));
        }
        /// <summary>
        /// Removes this control from its parent container.
        /// </summary>
        private void ButtonClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((Panel)this.Parent).Children.Remove(this);
        }
        public void RemoveButton_AddClickHandler(System.Windows.RoutedEventHandler _handler)
        {
            this.buttonClose.Click += _handler;
        }
        internal void SetConfigControlsEnabled(bool _enabled)
        {
            this.comboBox_Type.IsEnabled = _enabled;
        }
        internal void LoadDatasetContents(string _datasetContents)
        {
            this.textBox_DataHex.Text = _datasetContents;
        }
    }
}
