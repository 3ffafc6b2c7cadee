/*
 * Edits a URI record in one text box. It can load a well-known URI record, whose first payload
 * byte selects a prefix, or an absolute-URI record, whose URI sits in the type field.
 * GetNdefRecord first tries the well-known form and falls back to the absolute form.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Control_NDEFdemo.SecondaryControls
{
    /// <summary>
    /// Interaction logic for UriRecordControl.xaml
    /// </summary>
    public partial class UriRecordControl : UserControl
    {
        public UriRecordControl()
        {
            InitializeComponent();
        }
        public UriRecordControl(microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record _rec,
            bool _isWktUri = true)
            : this()
        {
            // Callers pass false for records whose URI is stored in the type bytes rather than in
            // the payload.
            if (_isWktUri)
            {
                List<byte> payload = new List<byte>();
                payload.AddRange(_rec.PayloadBytes);
                // The first payload byte is an identifier code that the library turns into its
                // prefix string; the remaining bytes are appended as ASCII.
                textBox_DataUri.Text = microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEFConstants
                    .GetWktUriPrepending(payload[0]);
                payload.RemoveAt(0);
                textBox_DataUri.Text += microsensys.DevTools.Converter.ASCII.FromByteArray(payload.ToArray());
            }
            else
            {
                textBox_DataUri.Text = microsensys.DevTools.Converter.ASCII.FromByteArray(_rec.TypeBytes);
            }
        }

        internal microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record GetNdefRecord()
        {
            try
            {
                return microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record
                    .GetWktUriRecord(this.textBox_DataUri.Text);
            }
            catch
            {
                // Any exception from the well-known builder lands here, so text it cannot encode
                // becomes an absolute-URI record instead.
                return microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record
                    .GetAbsoluteUriRecord(this.textBox_DataUri.Text);
            }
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
        /// <summary>
        /// Nothing to lock: the URI box is the only field, and LoadDatasetContents writes it.
        /// </summary>
        internal void SetConfigControlsEnabled(bool _enabled)
        {
        }
        internal void LoadDatasetContents(string _datasetContents)
        {
            this.textBox_DataUri.Text = _datasetContents;
        }
    }
}
