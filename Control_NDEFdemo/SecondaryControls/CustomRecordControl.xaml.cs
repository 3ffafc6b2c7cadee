/*
 * Edits a raw NDEF record as a TNF plus hexadecimal type, ID and payload. The second constructor
 * loads an existing record, and GetNdefRecord turns the fields back into a record.
 * SetConfigControlsEnabled and LoadDatasetContents let the owner lock the record's structure and
 * write dataset data into the payload. The close button removes the control from its panel and
 * also runs any handler the owner added.
 */
using System.Windows.Controls;

namespace Control_NDEFdemo.SecondaryControls
{
    /// <summary>
    /// Interaction logic for CustomRecordControl.xaml
    /// </summary>
    public partial class CustomRecordControl : UserControl
    {
        public CustomRecordControl()
        {
            InitializeComponent();
        }
        public CustomRecordControl(microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record _rec)
            : this()
        {
            // The TNF combo lists the values 0x00 to 0x07 in order, so the item index is the TNF
            // value itself; for example, TNF 4 selects "0x04 - External type".
            comboBox_Tnf.SelectedIndex = _rec.Tnf;
            // Fields whose length is zero or whose bytes are null stay empty.
            if (_rec.IdLength > 0 && _rec.IdBytes != null)
            {
                this.textBox_IdHex.Text = microsensys.DevTools.Converter.HEXString.FromByteArray(_rec.IdBytes);
            }
            if (_rec.TypeLength > 0 && _rec.TypeBytes != null)
            {
                this.textBox_TypeHex.Text = microsensys.DevTools.Converter.HEXString.FromByteArray(_rec.TypeBytes);
            }
            if (_rec.PayloadLength > 0 && _rec.PayloadBytes != null)
            {
                this.textBox_PayloadHex.Text = microsensys.DevTools.Converter.HEXString.FromByteArray(_rec.PayloadBytes);
            }
        }

        internal microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record GetNdefRecord()
        {
            // The same rule works in reverse: the selected index becomes the TNF, and each hex box
            // is converted to bytes as it stands.
            return new microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record((byte)this.comboBox_Tnf.SelectedIndex,
                microsensys.DevTools.Converter.HEXString.ToByteArray(this.textBox_TypeHex.Text),
                microsensys.DevTools.Converter.HEXString.ToByteArray(this.textBox_IdHex.Text),
                microsensys.DevTools.Converter.HEXString.ToByteArray(this.textBox_PayloadHex.Text));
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
            // Leaves the payload box, which LoadDatasetContents writes, enabled.
            this.comboBox_Tnf.IsEnabled = _enabled;
            this.textBox_TypeHex.IsEnabled = _enabled;
            this.textBox_IdHex.IsEnabled = _enabled;
        }
        internal void LoadDatasetContents(string _datasetContents)
        {
            this.textBox_PayloadHex.Text = _datasetContents;
        }
    }
}
