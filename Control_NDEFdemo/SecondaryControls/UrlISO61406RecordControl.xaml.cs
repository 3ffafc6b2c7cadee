using System;
using System.Windows;
using System.Windows.Controls;

using microsensys.DevTools.Converter;
using static microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv;

namespace Control_NDEFdemo.SecondaryControls
{
    public partial class UrlISO61406RecordControl : UserControl
    {
        public UrlISO61406RecordControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// constructor (includes loading of the data)
        /// </summary>
        /// <exception cref="ArgumentException">if the language code of the record is not "61406"</exception>
        public UrlISO61406RecordControl(NDEF_Record _rec) : this()
        {
            // - extract payload string from record
            int iLangLength = (_rec.PayloadBytes[0] & 0x3F); //length of the ISO/IEC language code   
            System.Collections.Generic.List<byte> payload = new System.Collections.Generic.List<byte>();
            payload.AddRange(_rec.PayloadBytes);
            payload.RemoveAt(0); //remove byte holding the langURI length indicator

            // check language and remove that part of the array
            if (ASCII.FromByteArray(payload.GetRange(0, iLangLength).ToArray()).CompareTo("61406") != 0)
            {
                throw (new ArgumentException("wrong language. Expected \"61406\""));
            }
            payload.RemoveRange(0, iLangLength);

            // put string in text box
            textBox_DataUri.Text = System.Text.Encoding.UTF8.GetString(payload.ToArray(), 0, payload.Count);
        }

        internal NDEF_Record GetNdefRecord()
        {
            return NDEF_Record.GetWktTextRecord("61406", textBox_DataUri.Text, false);
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            ((Panel)(this.Parent)).Children.Remove(this);
        }

        public void RemoveButton_AddClickHandler(RoutedEventHandler _handler)
        {
            this.buttonClose.Click += _handler;
        }

        internal void SetConfigControlsEnabled(bool _enabled)
        {
            //do nothing
        }

        internal void LoadDatasetContents(string _datasetContents)
        {
            this.textBox_DataUri.Text = _datasetContents;
        }

    }//class
}
