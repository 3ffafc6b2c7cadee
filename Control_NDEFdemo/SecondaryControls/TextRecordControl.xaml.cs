/*
 * Edits an NFC well-known text record as a language code, an encoding and text. The record
 * constructor decodes the payload by the text record layout: a status byte, then the language
 * code, then the text. GetNdefRecord has the library encode it again. Encoding and language can be
 * locked while LoadDatasetContents fills the text, and the close button removes the control and
 * runs any handler the owner added.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;

namespace Control_NDEFdemo.SecondaryControls
{
    /// <summary>
    /// Interaction logic for TextRecordControl.xaml
    /// </summary>
    public partial class TextRecordControl : UserControl
    {
        public TextRecordControl()
        {
            InitializeComponent();
            this.comboBox_Languages.SelectedIndex = 0;
        }
        public TextRecordControl(microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record _rec)
            : this()
        {
            // Requires a non-empty payload; bit 7 of this status byte selects UTF-16 and its low
            // six bits hold the language code length.
            byte statusByte = _rec.PayloadBytes[0];
            // Example: status 0x02 gives langLength 2 and UTF-8, so the payload 02 'e' 'n' 'H' 'i'
            // yields language "en" and text "Hi"; status 0x82 would decode the rest as UTF-16.
            int langLength = statusByte & 0x3F;
            List<byte> payload = new List<byte>();
            payload.AddRange(_rec.PayloadBytes);
            // With the status byte removed, index 0 is the first language byte.
            payload.RemoveAt(0);
            int foundIndex = -1;
            // GetRange throws if fewer than langLength bytes follow the status byte.
            string langString = microsensys.DevTools.Converter.ASCII.FromByteArray(payload.GetRange(0, langLength).ToArray());
            for (int i = 0; i < this.comboBox_Languages.Items.Count; i++)
            {
                if (((ComboBoxItem)this.comboBox_Languages.Items[i]).Content.ToString().CompareTo(langString) == 0)
                {
                    foundIndex = i;
                    break;
                }
            }
            // Only the text bytes remain after this.
            payload.RemoveRange(0, langLength);
            if (foundIndex >= 0)
            {
                this.comboBox_Languages.SelectedIndex = foundIndex;
            }
            else
            {
                // An unlisted code is appended and selected so that it is kept when the record is
                // rebuilt.
                this.comboBox_Languages.Items.Add(new ComboBoxItem() { Content = langString });
                this.comboBox_Languages.SelectedIndex = this.comboBox_Languages.Items.Count - 1;
            }
            if ((statusByte & 0x80) == 0)
            {
                //UTF-8
                this.comboBox_Encoding.SelectedIndex = 0;
                this.textBox_DataText.Text = System.Text.Encoding.UTF8.GetString(payload.ToArray(), 0, payload.Count);
            }
            else
            {
                //UTF-16
                this.comboBox_Encoding.SelectedIndex = 1;
                this.textBox_DataText.Text = System.Text.Encoding.Unicode.GetString(payload.ToArray(), 0, payload.Count);
            }
        }

        internal microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record GetNdefRecord()
        {
            string langCode = this.comboBox_Languages.Text;
            if (langCode != null)
            {
                // Encoding index 1 is UTF-16, so true asks the library for UTF-16 text.
                return microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record
                    .GetWktTextRecord(langCode, this.textBox_DataText.Text,
                        (this.comboBox_Encoding.SelectedIndex == 1) ? true : false);
            }
            return null;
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
            this.comboBox_Encoding.IsEnabled = _enabled;
            this.comboBox_Languages.IsEnabled = _enabled;
        }
        internal void LoadDatasetContents(string _datasetContents)
        {
            this.textBox_DataText.Text = _datasetContents;
        }
    }
}
