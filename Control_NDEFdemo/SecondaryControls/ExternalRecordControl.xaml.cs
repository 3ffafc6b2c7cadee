/*
 * Edits an NFC external-type record as a domain, a type and hex data. It rebuilds the fields from
 * an existing record, or produces a record through the library's external-type factory. The owner
 * can lock domain and type, fill the data from a dataset, and add its own handler to the close
 * button, which also detaches the control from its panel.
 */
using System.Windows.Controls;

namespace Control_NDEFdemo.SecondaryControls
{
    /// <summary>
    /// Interaction logic for ExternalRecordControl.xaml
    /// </summary>
    public partial class ExternalRecordControl : UserControl
    {
        public ExternalRecordControl()
        {
            InitializeComponent();
        }
        public ExternalRecordControl(microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record _rec)
            : this()
        {
            // The type bytes are read as ASCII and must split on ':' into exactly two parts. For
            // example, "vendor.example:external" gives domain "vendor.example" and type
            // "external"; any other count throws before any field is set.
            string[] inputs = microsensys.DevTools.Converter.ASCII.FromByteArray(_rec.TypeBytes).Split(':');
            if (inputs.Length == 2)
            {
                this.textBox_Domain.Text = inputs[0];
                this.textBox_Type.Text = inputs[1];
                // With an empty payload the data box stays blank.
                if (_rec.PayloadLength > 0)
                {
                    this.textBox_DataHex.Text = microsensys.DevTools.Converter.HEXString.FromByteArray(_rec.PayloadBytes);
                }
            }
            else
            {
                throw new System.ArgumentException("Type has wrong format!");
            }
        }

        internal microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record GetNdefRecord()
        {
            return microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record
                .GetExternalTypeRecord(this.textBox_Domain.Text, this.textBox_Type.Text,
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
            // The data box stays enabled so dataset contents can be written to it.
            this.textBox_Domain.IsEnabled = _enabled;
            this.textBox_Type.IsEnabled = _enabled;
        }
        internal void LoadDatasetContents(string _datasetContents)
        {
            this.textBox_DataHex.Text = _datasetContents;
        }
    }
}
