/*
 * Shows one typed field of a tag memory layout as a WPF control and converts it between the text a
 * user sees and the raw bytes that are read or written. The DataType setter sets the labels, the
 * byte count, the text box limit and which buttons are usable. TextBox_Data_TextChanged and
 * UpdateUiError check the text and record the result in IsError. ContentBytes turns incoming bytes
 * into text on set and turns the text into bytes on get, and it returns an empty array whenever
 * IsError is set. The host page brackets each read or write with SetRunning and SetIdle, which
 * marshal onto the UI thread and start or stop the "sb" storyboard through IsRunning.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Control_RWdemo.SecondaryControls
{
    /// <summary>
    /// Interaction logic for DataControl_Types.xaml
    /// </summary>
    public partial class DataControl_Types : UserControl, IDataControl
    {
        #region Events / Event Handlers

        /// <summary>
        /// Raised by Button_Read_Click with this control as argument, after SetRunning(true) has
        /// cleared the text box so the read result can be put back through ContentBytes.
        /// </summary>
        public event HelperClasses.EventHandlers.DataControl_StartButtonPressedEventHandler StartReadButtonPressed = null;
        /// <summary>
        /// Raised by Button_Write_Click after SetRunning(false); for date and time types the text
        /// box then holds the current time, which ContentBytes turns into the bytes to write.
        /// </summary>
        public event HelperClasses.EventHandlers.DataControl_StartButtonPressedEventHandler StartWriteButtonPressed = null;

        #endregion

        #region Properties

        /// <summary>
        /// Optional; when set, the ASCII paths of ContentBytes use it for both decoding and
        /// encoding, and when null they fall back to the plain ASCII converter.
        /// </summary>
        internal Settings.CharReplaceSettings CharReplace { get; set; }

        /// <summary>
        /// Backing flag that SetIdle also reads, so that a fixed field's text box and close button
        /// stay disabled after every run.
        /// </summary>
        private bool m_isFixedField = false;
        /// <summary>
        /// Setting true disables the text box and the close button; setting false only stores the
        /// flag and re-enables nothing until SetIdle next runs.
        /// </summary>
        public bool IsFixedField
        {
            set
            {
                this.m_isFixedField = value;
                if (m_isFixedField)
                {
                    this.textBox_Data.IsEnabled = false;
                    this.buttonClose.IsEnabled = false;
                }
            }
            get
            {
                return this.m_isFixedField;
            }
        }

        private bool m_isRunning = false;
        /// <summary>
        /// The setter acts only on a real change, so repeated SetRunning or SetIdle calls do not
        /// restart the storyboard or reset the background.
        /// </summary>
        public bool IsRunning
        {
            set
            {
                if (value != this.m_isRunning)
                {
                    this.m_isRunning = value;

                    if (this.m_isRunning)
                    {
                        // A fresh brush replaces any shared Brushes value left by SetError before
                        // the "sb" storyboard is targeted at this control and started.
                        this.Background = new SolidColorBrush();
                        Storyboard.SetTarget((Storyboard)this.FindResource("sb"), this);
                        ((Storyboard)this.FindResource("sb")).Begin();
                    }
                    else
                    {
                        ((Storyboard)this.FindResource("sb")).Stop();
                        // When the run stops, the background goes back to the error colour or to
                        // transparent, so an error flagged before or during the run stays visible.
                        if (IsError)
                            this.Background = Brushes.LightCoral;
                        else
                            this.Background = Brushes.Transparent;
                    }
                }
            }
            get
            {
                return this.m_isRunning;
            }
        }

        public string Title
        {
            get
            {
                return this.textblock_Title.Text;
            }
            set
            {
                this.textblock_Title.Text = value;
            }
        }

        private HelperClasses.DataTypeEnum m_DataType = new HelperClasses.DataTypeEnum();
        /// <summary>
        /// Changing the type reconfigures the whole control; RWLength must already hold the wanted
        /// length for the variable-length types, because SetTextBoxMaxLength and the byte label
        /// both read it here.
        /// </summary>
        public HelperClasses.DataTypeEnum DataType
        {
            get
            {
                return this.m_DataType;
            }
            set
            {
                this.m_DataType = value;
                // Strips the enum prefixes for display, e.g. num_ushort shows as "ushort" and
                // data_string_UTF8 as "string_UTF8", while date_BCD_YYMMDD keeps its full name.
                this.textBlock_DataType.Text = value.ToString().Replace("num_", "").Replace("data_", "");
                // Runs before the label below so that any text longer than the new limit is
                // trimmed straight away.
                SetTextBoxMaxLength();
                // Reads through the RWLength getter, so fixed-size types show their size (num_int
                // gives "(4 Bytes)") and variable types show the stored length.
                this.textBlock_DataLength.Text = string.Format("({0} Bytes)", RWLength);

                // Decides visibility and button state: skip ranges hide the box and disable read
                // and write, date and time types keep the box visible but read-only, and every
                // other type shows the box and enables both buttons.
                switch (DataType)
                {
                    case HelperClasses.DataTypeEnum.data_skip:
                        {
                            // No data needed
                            this.textBox_Data.Visibility = Visibility.Hidden;
                            this.button_Read.IsEnabled = false;
                            this.button_Write.IsEnabled = false;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.date_BCD_YYMMDD:
                    case HelperClasses.DataTypeEnum.date_BCD_DDMMYY:
                    case HelperClasses.DataTypeEnum.date_BCD_MMDDYY:
                    case HelperClasses.DataTypeEnum.date_BCD_YYYYMMDD:
                    case HelperClasses.DataTypeEnum.date_BCD_DDMMYYYY:
                    case HelperClasses.DataTypeEnum.date_BCD_MMDDYYYY:
                    case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                    case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                    case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                    case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                    case HelperClasses.DataTypeEnum.dateTime_UNIX:
                        {
                            // Disable text box
                            this.textBox_Data.IsEnabled = false;
                            this.textBox_Data.Visibility = Visibility.Visible;
                            this.button_Read.IsEnabled = true;
                            this.button_Write.IsEnabled = true;
                        }
                        break;

                    default:
                        {
                            this.textBox_Data.Visibility = Visibility.Visible;
                            this.button_Read.IsEnabled = true;
                            this.button_Write.IsEnabled = true;
                        }
                        break;
                }

                // Chooses the range hint shown under the type; the large ranges are split into a
                // mantissa text and a separate exponent block that is shown only for them.
                switch (value)
                {
                    case HelperClasses.DataTypeEnum.num_byte:
                        {
                            this.textBlock_DataTypeExample.Text = "0..255";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.num_sbyte:
                        {
                            this.textBlock_DataTypeExample.Text = "-128..127";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.num_ushort:
                        {
                            this.textBlock_DataTypeExample.Text = "0..65535";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.num_short:
                        {
                            this.textBlock_DataTypeExample.Text = "-32768..32767";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.num_uint:
                        {
                            this.textBlock_DataTypeExample.Text = "0..4294967295";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.num_int:
                        {
                            this.textBlock_DataTypeExample.Text = "-2147483648..2147483647";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    // The hint and the exponent block together read as 18.8 x 10 raised to 18, the
                    // rounded upper bound of ulong.
                    case HelperClasses.DataTypeEnum.num_ulong:
                        {
                            this.textBlock_DataTypeExample.Text = "0..18.8 x 10";
                            this.textBlock_Exponent.Text = "18";
                            this.textBlock_Exponent.Visibility = Visibility.Visible;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.num_long:
                        {
                            this.textBlock_DataTypeExample.Text = "±9.22 x 10";
                            this.textBlock_Exponent.Text = "18";
                            this.textBlock_Exponent.Visibility = Visibility.Visible;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.num_float:
                        {
                            this.textBlock_DataTypeExample.Text = "±3.4 x 10";
                            this.textBlock_Exponent.Text = "38"; // <http://en.wikipedia.org/wiki/Single-precision_floating-point_format>
                            this.textBlock_Exponent.Visibility = Visibility.Visible;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.data_fill:
                        {
                            this.textBlock_DataTypeExample.Text = "[Fixed data in HEX]";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.data_skip:
                        {
                            this.textBlock_DataTypeExample.Text = "[Range to be ignored]";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.data_string_ASCII:
                    case HelperClasses.DataTypeEnum.data_string_UTF8:
                    case HelperClasses.DataTypeEnum.data_string_UTF16:
                    case HelperClasses.DataTypeEnum.data_string_UTF32:
                        {
                            this.textBlock_DataTypeExample.Text = "\"Just a text\"";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.date_BCD_YYMMDD:
                    case HelperClasses.DataTypeEnum.date_BCD_DDMMYY:
                    case HelperClasses.DataTypeEnum.date_BCD_MMDDYY:
                        {
                            this.textBlock_DataTypeExample.Text = "2020-01-02";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.date_BCD_YYYYMMDD:
                    case HelperClasses.DataTypeEnum.date_BCD_DDMMYYYY:
                    case HelperClasses.DataTypeEnum.date_BCD_MMDDYYYY:
                        {
                            this.textBlock_DataTypeExample.Text = "2020-01-02";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                        {
                            this.textBlock_DataTypeExample.Text = "2020-01-02 13:15:30";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                        {
                            this.textBlock_DataTypeExample.Text = "2020-01-02 13:15:30";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                        {
                            this.textBlock_DataTypeExample.Text = "2020-01-02 13:15:30 (Thursday)";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                        {
                            this.textBlock_DataTypeExample.Text = "2020-01-02 13:15:30 (Thursday)";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;

                    case HelperClasses.DataTypeEnum.dateTime_UNIX:
                        {
                            this.textBlock_DataTypeExample.Text = "2020-01-02 13:15:30 (Thursday)";
                            this.textBlock_Exponent.Visibility = Visibility.Collapsed;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Bytes the field takes in memory: a fixed size for numeric and date types, the length
        /// held in m_DataLength for fill, skip and string types, and 0 for any type not listed.
        /// </summary>
        public int RWLength
        {
            get
            {
                try
                {
                    // Sizes follow the binary width, e.g. num_short returns 2,
                    // dateTime_BCD_YYMMDDWWHHMMSS returns 7 and dateTime_UNIX returns 4.
                    switch (DataType)
                    {
                        case HelperClasses.DataTypeEnum.num_byte:
                        case HelperClasses.DataTypeEnum.num_sbyte:
                            return 1;

                        case HelperClasses.DataTypeEnum.num_ushort:
                        case HelperClasses.DataTypeEnum.num_short:
                            return 2;

                        case HelperClasses.DataTypeEnum.num_uint:
                        case HelperClasses.DataTypeEnum.num_int:
                        case HelperClasses.DataTypeEnum.num_float:
                            return 4;

                        case HelperClasses.DataTypeEnum.num_ulong:
                        case HelperClasses.DataTypeEnum.num_long:
                            return 8;

                        // Variable-length types report whatever length the constructor or a later
                        // RWLength assignment stored.
                        case HelperClasses.DataTypeEnum.data_fill:
                        case HelperClasses.DataTypeEnum.data_skip:
                        case HelperClasses.DataTypeEnum.data_string_ASCII:
                            try { return this.m_DataLength; } catch { }
                            break;

                        case HelperClasses.DataTypeEnum.data_string_UTF8:
                            try { return this.m_DataLength; } catch { }
                            break;
                        case HelperClasses.DataTypeEnum.data_string_UTF16:
                            try { return this.m_DataLength; } catch { }
                            break;
                        case HelperClasses.DataTypeEnum.data_string_UTF32:
                            try { return this.m_DataLength; } catch { }
                            break;

                        case HelperClasses.DataTypeEnum.date_BCD_YYMMDD:
                        case HelperClasses.DataTypeEnum.date_BCD_DDMMYY:
                        case HelperClasses.DataTypeEnum.date_BCD_MMDDYY:
                            return 3;

                        case HelperClasses.DataTypeEnum.date_BCD_YYYYMMDD:
                        case HelperClasses.DataTypeEnum.date_BCD_DDMMYYYY:
                        case HelperClasses.DataTypeEnum.date_BCD_MMDDYYYY:
                            return 4;

                        case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                        case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                            return 6;

                        case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                        case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                            return 7;

                        case HelperClasses.DataTypeEnum.dateTime_UNIX:
                            return 4;
                    }
                }
                catch { }
                // Reached only for a DataType value that no case matches.
                return 0;
            }
            // Always stores the length and updates the byte label; the text box limit is
            // recalculated only for the variable-length types, because fixed types get their limit
            // from DataType alone.
            set
            {
                this.m_DataLength = value;
                this.textBlock_DataLength.Text = string.Format("({0} Bytes)", m_DataLength);

                switch (this.DataType)
                {
                    case HelperClasses.DataTypeEnum.data_fill:
                    case HelperClasses.DataTypeEnum.data_skip:
                    case HelperClasses.DataTypeEnum.data_string_ASCII:
                    case HelperClasses.DataTypeEnum.data_string_UTF8:
                    case HelperClasses.DataTypeEnum.data_string_UTF16:
                    case HelperClasses.DataTypeEnum.data_string_UTF32:
                        SetTextBoxMaxLength();
                        break;
                }
            }
        }

        /// <summary>
        /// Byte length used by the variable-length types for the text limit, validation, truncation
        /// on read and padding on write.
        /// </summary>
        private int m_DataLength = 0;

        /// <summary>
        /// Is set to TRUE if the input validation of DataType field detects incorrect data
        /// </summary>
        public bool IsError = false;

        #endregion

        #region Constructors

        public DataControl_Types()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters: RWLength is set before DataType so the DataType setter already sees the
        /// right length when it computes the text box limit and the label.
        /// </summary>
        public DataControl_Types(string _title, HelperClasses.DataTypeEnum _dataType, int _dataLength, Settings.CharReplaceSettings _charReplace)
            : this()
        {
            // Set all the properties to the new values
            this.Title = _title;
            this.RWLength = _dataLength;
            this.DataType = _dataType;
            this.CharReplace = _charReplace;

            // Don't let the user change time or date, since this is set by the software automatically
            switch (this.DataType)
            {
                case HelperClasses.DataTypeEnum.date_BCD_YYMMDD:
                case HelperClasses.DataTypeEnum.date_BCD_DDMMYY:
                case HelperClasses.DataTypeEnum.date_BCD_MMDDYY:
                case HelperClasses.DataTypeEnum.date_BCD_YYYYMMDD:
                case HelperClasses.DataTypeEnum.date_BCD_DDMMYYYY:
                case HelperClasses.DataTypeEnum.date_BCD_MMDDYYYY:
                case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                case HelperClasses.DataTypeEnum.dateTime_UNIX:
                    {
                        // Don't let the user change this!
                        this.textBox_Data.IsEnabled = false;
                    }
                    break;
            }
        }

        #endregion

        #region UI event handlers

        /// <summary>
        /// Removes the control from its container, which must be a Panel or the cast throws.
        /// </summary>
        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            ((Panel)(this.Parent)).Children.Remove(this);
        }

        /// <summary>
        /// Clicks are ignored while the text fails validation, so neither event fires with invalid
        /// input.
        /// </summary>
        private void Button_Read_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsError)
                return;

            // True clears the text box so the value shown after the read comes only from the data
            // that was read.
            SetRunning(true);

            // Exceptions thrown by subscribers are swallowed here, so a failing handler leaves the
            // control in the running state until SetIdle is called.
            try { StartReadButtonPressed?.Invoke(this); } catch { }
        }

        private void Button_Write_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsError)
                return;

            // False keeps the entered text and, for date and time types, replaces it with the
            // current local time before the write starts.
            SetRunning(false);

            try { StartWriteButtonPressed?.Invoke(this); } catch { }
        }

        /// <summary>
        /// Validates each edit against the current type and colours the control through SetError;
        /// it starts by clearing the error so only the checks below can set it.
        /// </summary>
        private void TextBox_Data_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text set by SetRunning or by the host during a run is not checked, because
            // SetRunning sets IsRunning before it touches the text.
            if (IsRunning)
                return;

            this.SetError(false);

            switch (this.m_DataType)
            {
                case HelperClasses.DataTypeEnum.num_byte:
                    {
                        byte val;
                        if (this.textBox_Data.Text.Length > 0)
                            if (!byte.TryParse(this.textBox_Data.Text, out val))
                                this.SetError(true);
                    }
                    break;

                case HelperClasses.DataTypeEnum.num_sbyte:
                    {
                        sbyte val;
                        if (this.textBox_Data.Text.Length > 0)
                            if (!sbyte.TryParse(this.textBox_Data.Text, out val))
                                this.SetError(true);
                    }
                    break;

                case HelperClasses.DataTypeEnum.num_ushort:
                    {
                        ushort val;
                        if (this.textBox_Data.Text.Length > 0)
                            if (!ushort.TryParse(this.textBox_Data.Text, out val))
                                this.SetError(true);
                    }
                    break;

                case HelperClasses.DataTypeEnum.num_short:
                    {
                        short val;
                        if (this.textBox_Data.Text.Length > 0)
                            if (!short.TryParse(this.textBox_Data.Text, out val))
                                this.SetError(true);
                    }
                    break;

                case HelperClasses.DataTypeEnum.num_uint:
                    {
                        uint val;
                        if (this.textBox_Data.Text.Length > 0)
                            if (!uint.TryParse(this.textBox_Data.Text, out val))
                                this.SetError(true);
                    }
                    break;

                case HelperClasses.DataTypeEnum.num_int:
                    {
                        int val;
                        if (this.textBox_Data.Text.Length > 0)
                            if (!int.TryParse(this.textBox_Data.Text, out val))
                                this.SetError(true);
                    }
                    break;

                case HelperClasses.DataTypeEnum.num_ulong:
                    {
                        ulong val;
                        if (this.textBox_Data.Text.Length > 0)
                            if (!ulong.TryParse(this.textBox_Data.Text, out val))
                                this.SetError(true);
                    }
                    break;

                case HelperClasses.DataTypeEnum.num_long:
                    {
                        long val;
                        if (this.textBox_Data.Text.Length > 0)
                            if (!long.TryParse(this.textBox_Data.Text, out val))
                                this.SetError(true);
                    }
                    break;

                case HelperClasses.DataTypeEnum.num_float:
                    {
                        float val;
                        if (this.textBox_Data.Text.Length > 0)
                            if (!float.TryParse(this.textBox_Data.Text, out val))
                                this.SetError(true);
                    }
                    break;

                // A single hex byte is allowed and is later repeated over the whole length by
                // ContentBytes; any other count must equal the length, e.g. with length 4, "AA"
                // passes while two bytes fail.
                case HelperClasses.DataTypeEnum.data_fill:
                    {
                        try
                        {
                            byte[] data = microsensys.DevTools.Converter.HEXString.ToByteArray(this.textBox_Data.Text);
                            if (data.Length > 1 && data.Length != this.m_DataLength)
                                SetError(true);
                        }
                        catch { SetError(true); }
                    }
                    break;

                // ASCII counts characters, one byte each, whereas the UTF cases below count the
                // encoded bytes.
                case HelperClasses.DataTypeEnum.data_string_ASCII:
                    {
                        if (this.textBox_Data.Text.Length > this.m_DataLength)
                            SetError(true);
                    }
                    break;

                // The byte count can exceed the character count, e.g. "é" is 2 bytes in UTF-8, so
                // a string can pass the text box limit and still be flagged here.
                case HelperClasses.DataTypeEnum.data_string_UTF8:
                    {
                        try
                        {
                            if (System.Text.Encoding.UTF8.GetByteCount(this.textBox_Data.Text) > this.m_DataLength)
                                SetError(true);
                        }
                        catch { SetError(true); }
                    }
                    break;

                case HelperClasses.DataTypeEnum.data_string_UTF16:
                    {
                        try
                        {
                            if (System.Text.Encoding.Unicode.GetByteCount(this.textBox_Data.Text) > this.m_DataLength)
                                SetError(true);
                        }
                        catch { SetError(true); }
                    }
                    break;

                case HelperClasses.DataTypeEnum.data_string_UTF32:
                    {
                        try
                        {
                            if (System.Text.Encoding.UTF32.GetByteCount(this.textBox_Data.Text) > this.m_DataLength)
                                SetError(true);
                        }
                        catch { SetError(true); }
                    }
                    break;

                // Date and time text is set by the software and the box is read-only, so these
                // types never flag an error.
                case HelperClasses.DataTypeEnum.date_BCD_YYMMDD:
                case HelperClasses.DataTypeEnum.date_BCD_DDMMYY:
                case HelperClasses.DataTypeEnum.date_BCD_MMDDYY:
                case HelperClasses.DataTypeEnum.date_BCD_YYYYMMDD:
                case HelperClasses.DataTypeEnum.date_BCD_DDMMYYYY:
                case HelperClasses.DataTypeEnum.date_BCD_MMDDYYYY:
                case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                case HelperClasses.DataTypeEnum.dateTime_UNIX:
                    {
                        this.SetError(false);
                    }
                    break;

                // Skip ranges carry no data, so the error cleared at the start of the handler
                // stays cleared.
                case HelperClasses.DataTypeEnum.data_skip:
                    {
                        // No error checking
                    }
                    break;
            }
        }

        #endregion

        #region Trigger Routines called by page

        /// <summary>
        /// Add a click handler to the remove button click event
        /// </summary>
        /// <param name="_handler">Click handler that is executed when remove button is pressed</param>
        public void RemoveButton_AddClickHandler(RoutedEventHandler _handler)
        {
            // Adds to the built-in close behaviour in Button_Close_Click without replacing it.
            this.buttonClose.Click += _handler;
        }

        /// <summary>
        /// Adds a click handler to the button click event
        /// </summary>
        /// <param name="_handlerRead">Click handler that is executed when read button is pressed</param>
        /// <param name="_handlerWrite">Click handler that is executed when write button is pressed</param>
        public void ExecuteButton_AddClickHandler(RoutedEventHandler _handlerRead, RoutedEventHandler _handlerWrite)
        {
            // These run in addition to Button_Read_Click and Button_Write_Click and are not held
            // back by the IsError check those handlers make.
            this.button_Read.Click += _handlerRead;
            this.button_Write.Click += _handlerWrite;
        }

        /// <summary>
        /// Sets the IsRunning property to False
        /// </summary>
        public void SetIdle()
        {
            // Invoke lets a worker thread that finished a read or write return the control to idle
            // on the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                this.IsRunning = false;

                // Date and time types keep their text box disabled; the others re-enable it unless
                // the field is fixed.
                switch (this.DataType)
                {
                    case HelperClasses.DataTypeEnum.date_BCD_YYMMDD:
                    case HelperClasses.DataTypeEnum.date_BCD_DDMMYY:
                    case HelperClasses.DataTypeEnum.date_BCD_MMDDYY:
                    case HelperClasses.DataTypeEnum.date_BCD_YYYYMMDD:
                    case HelperClasses.DataTypeEnum.date_BCD_DDMMYYYY:
                    case HelperClasses.DataTypeEnum.date_BCD_MMDDYYYY:
                    case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                    case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                    case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                    case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                    case HelperClasses.DataTypeEnum.dateTime_UNIX:
                        {
                            // Don't let the user change this, the text box stays as it is
                        }
                        break;

                    default:
                        {
                            if (!this.m_isFixedField)
                                this.textBox_Data.IsEnabled = true;
                        }
                        break;
                }

                // A fixed field keeps its close button disabled so it cannot be removed from the
                // layout.
                if (!this.m_isFixedField)
                    this.buttonClose.IsEnabled = true;

                // Skip ranges never re-enable read or write, matching what the DataType setter set
                // up.
                if (this.DataType != HelperClasses.DataTypeEnum.data_skip)
                {
                    this.button_Read.IsEnabled = true;
                    this.button_Write.IsEnabled = true;
                }
            });
        }

        /// <summary>
        /// Sets the IsRunning property to True and all buttons to disabled
        /// </summary>
        public void SetRunning(bool _clearDataTextBox)
        {
            // Invoke lets this be called from the host as well as from the button handlers.
            this.Dispatcher.Invoke(() =>
            {
                // Set first so that TextBox_Data_TextChanged skips validation of the text written
                // just below.
                this.IsRunning = true;
                if (_clearDataTextBox)
                    this.textBox_Data.Text = "";
                else
                {
                    // Only date and time types get a generated value, in the same yyyy-MM-dd or
                    // yyyy-MM-dd HH:mm:ss form that ContentBytes later parses; other types keep
                    // the user's text.
                    switch (this.DataType)
                    {
                        case HelperClasses.DataTypeEnum.date_BCD_YYMMDD:
                        case HelperClasses.DataTypeEnum.date_BCD_DDMMYY:
                        case HelperClasses.DataTypeEnum.date_BCD_MMDDYY:
                        case HelperClasses.DataTypeEnum.date_BCD_YYYYMMDD:
                        case HelperClasses.DataTypeEnum.date_BCD_DDMMYYYY:
                        case HelperClasses.DataTypeEnum.date_BCD_MMDDYYYY:
                            {
                                this.textBox_Data.Text = DateTime.Now.ToString("yyyy-MM-dd");
                            }
                            break;

                        case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                        case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                        case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                        case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                        case HelperClasses.DataTypeEnum.dateTime_UNIX:
                            {
                                this.textBox_Data.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            }
                            break;
                    }
                }

                // Every input is locked until SetIdle re-enables what the type and IsFixedField
                // allow.
                this.buttonClose.IsEnabled = false;
                this.textBox_Data.IsEnabled = false;
                this.button_Read.IsEnabled = false;
                this.button_Write.IsEnabled = false;
            });
        }

        #endregion

        #region Support Routines

        /// <summary>
        /// IsError and the background colour are changed only here, so the colour always matches
        /// the flag outside a running period.
        /// </summary>
        private void SetError(bool _set)
        {
            IsError = _set;
            if (_set)
                this.Background = Brushes.LightCoral;
            else
                this.Background = Brushes.Transparent;
        }

        /// <summary>
        /// Sets the text box limit from the type and length, then trims any existing text beyond
        /// it; a limit of 0 means no limit in WPF, so that case skips the trim.
        /// </summary>
        private void SetTextBoxMaxLength()
        {
            switch (this.m_DataType)
            {
                case HelperClasses.DataTypeEnum.num_byte:
                    this.textBox_Data.MaxLength = 3; // 255
                    break;

                case HelperClasses.DataTypeEnum.num_sbyte:
                    this.textBox_Data.MaxLength = 4; // -128
                    break;

                case HelperClasses.DataTypeEnum.num_ushort:
                    this.textBox_Data.MaxLength = 5; // 65535
                    break;

                case HelperClasses.DataTypeEnum.num_short:
                    this.textBox_Data.MaxLength = 6; // -32768
                    break;

                case HelperClasses.DataTypeEnum.num_uint:
                    this.textBox_Data.MaxLength = 11; // 4294967295
                    break;

                case HelperClasses.DataTypeEnum.num_int:
                    this.textBox_Data.MaxLength = 12; // -2147483648
                    break;

                case HelperClasses.DataTypeEnum.num_ulong:
                    this.textBox_Data.MaxLength = 20; // 18446744073709551615
                    break;

                case HelperClasses.DataTypeEnum.num_long:
                    this.textBox_Data.MaxLength = 21; // -9223372036854775808
                    break;

                case HelperClasses.DataTypeEnum.num_float:
                    // Float text can take many forms, so no limit is set and only parsing decides.
                    this.textBox_Data.MaxLength = 0; // maximum possible, -3.402823E+38
                    break;

                case HelperClasses.DataTypeEnum.data_fill:
                    // Room for two hex digits per byte with one separator between bytes, e.g. 4
                    // bytes gives 11 characters as in "01 02 03 04".
                    this.textBox_Data.MaxLength = (this.m_DataLength * 3) - 1; // In HEX
                    break;

                case HelperClasses.DataTypeEnum.data_string_ASCII:
                case HelperClasses.DataTypeEnum.data_string_UTF8:
                case HelperClasses.DataTypeEnum.data_string_UTF16:
                case HelperClasses.DataTypeEnum.data_string_UTF32:
                    // The limit is in characters; for UTF-8, UTF-16 and UTF-32 the byte-count
                    // check in validation stays the stricter rule.
                    this.textBox_Data.MaxLength = this.m_DataLength;
                    break;

                case HelperClasses.DataTypeEnum.date_BCD_YYMMDD:
                case HelperClasses.DataTypeEnum.date_BCD_DDMMYY:
                case HelperClasses.DataTypeEnum.date_BCD_MMDDYY:
                case HelperClasses.DataTypeEnum.date_BCD_YYYYMMDD:
                case HelperClasses.DataTypeEnum.date_BCD_DDMMYYYY:
                case HelperClasses.DataTypeEnum.date_BCD_MMDDYYYY:
                    this.textBox_Data.MaxLength = 10; // yyyy-MM-dd
                    break;

                case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                case HelperClasses.DataTypeEnum.dateTime_UNIX:
                    this.textBox_Data.MaxLength = 20; // yyyy-MM-dd HH:mm:ss
                    break;
            }

            // Trim the existing text field
            if (this.textBox_Data.MaxLength > 0 && this.textBox_Data.Text.Length > this.textBox_Data.MaxLength)
                this.textBox_Data.Text = this.textBox_Data.Text.Substring(0, this.textBox_Data.MaxLength);
        }

        /// <summary>
        /// This is the actual string in the input field.
        /// The input field can only contain a limited number of characters for each type, the string can not be longer.
        /// If it is longer, the string is trimmed to maximum length.
        /// </summary>
        public string ContentString
        {
            set
            {
                // Uses the same rule as SetTextBoxMaxLength, so a limit of 0 accepts any length.
                if (this.textBox_Data.MaxLength > 0 && value.Length > this.textBox_Data.MaxLength)
                    this.textBox_Data.Text = value.Substring(0, this.textBox_Data.MaxLength);
                else
                    this.textBox_Data.Text = value;
            }
            get
            {
                return this.textBox_Data.Text;
            }
        }

        /// <summary>
        /// Converts between the field's bytes and the text box, with integers in big-endian order
        /// and float in little-endian order.
        /// </summary>
        public byte[] ContentBytes
        {
            set
            {
                // The setter clears the text first, so input that is too short or fails to decode
                // leaves the box empty.
                this.Dispatcher.Invoke(() =>
                {
                    this.textBox_Data.Text = "";

                    switch (this.m_DataType)
                    {
                        case HelperClasses.DataTypeEnum.num_byte:
                            {
                                if (value.Length > 0)
                                    this.textBox_Data.Text = value[0].ToString();
                            }
                            break;

                        case HelperClasses.DataTypeEnum.num_sbyte:
                            {
                                if (value.Length > 0)
                                {
                                    sbyte num = (sbyte)value[0];
                                    this.textBox_Data.Text = num.ToString();
                                }
                            }
                            break;

                        // Big-endian: the first byte is the high byte, e.g. 01 02 gives 258; for
                        // num_short, 0xFF 0xFE gives -2 after the cast.
                        case HelperClasses.DataTypeEnum.num_ushort:
                            {
                                if (value.Length > 1)
                                {
                                    // Masking to 16 bits and casting keeps the two-byte result;
                                    // extra bytes past index 1 are ignored.
                                    ushort num = (ushort)(((value[0] * 256) + (value[1])) & 0xFFFF);
                                    this.textBox_Data.Text = num.ToString();
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.num_short:
                            {
                                if (value.Length > 1)
                                {
                                    short num = (short)(((value[0] * 256) + (value[1])) & 0xFFFF);
                                    this.textBox_Data.Text = num.ToString();
                                }
                            }
                            break;

                        // In the default unchecked context the int sum wraps negative for a first
                        // byte of 0x80 or more; widening to long and masking with 0xFFFFFFFF
                        // restores the unsigned value, e.g. FF FF FF FF gives 4294967295.
                        case HelperClasses.DataTypeEnum.num_uint:
                            {
                                if (value.Length > 3)
                                {
                                    uint num = (uint)(((value[0] * 16777216) + (value[1] * 65536) + (value[2] * 256) + (value[3])) & 0xFFFFFFFF);
                                    this.textBox_Data.Text = num.ToString();
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.num_int:
                            {
                                if (value.Length > 3)
                                {
                                    int num = (int)(((value[0] * 16777216) + (value[1] * 65536) + (value[2] * 256) + (value[3])) & 0xFFFFFFFF);
                                    this.textBox_Data.Text = num.ToString();
                                }
                            }
                            break;

                        // Each byte is widened to ulong before multiplying, so the weights 2^56
                        // down to 1 do not overflow.
                        case HelperClasses.DataTypeEnum.num_ulong:
                            {
                                if (value.Length > 7)
                                {
                                    ulong num = (ulong)((((ulong)value[0] * 72057594037927936) + ((ulong)value[1] * 281474976710656) +
                                        ((ulong)value[2] * 1099511627776) + ((ulong)value[3] * 4294967296) +
                                        ((ulong)value[4] * 16777216) + ((ulong)value[5] * 65536) +
                                        ((ulong)value[6] * 256) + (ulong)value[7]) & 0xFFFFFFFFFFFFFFFF);
                                    this.textBox_Data.Text = num.ToString();
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.num_long:
                            {
                                if (value.Length > 7)
                                {
                                    // The byte times a long literal is computed as long; a first
                                    // byte of 0x80 or more wraps into the sign, e.g. eight 0xFF
                                    // bytes give -1.
                                    long num = (value[0] * 72057594037927936) + (value[1] * 281474976710656) +
                                        (value[2] * 1099511627776) + (value[3] * 4294967296) +
                                        (value[4] * 16777216) + (value[5] * 65536) +
                                        (value[6] * 256) + value[7];
                                    this.textBox_Data.Text = num.ToString();
                                }
                            }
                            break;

                        // BitConverter reads in machine order, so the bytes are reversed only on a
                        // big-endian machine; the field is therefore little-endian, the same order
                        // the getter writes.
                        case HelperClasses.DataTypeEnum.num_float:
                            {
                                if (value.Length > 3)
                                {
                                    if (!BitConverter.IsLittleEndian)
                                        Array.Reverse(value);

                                    float num = BitConverter.ToSingle(value, 0);
                                    this.textBox_Data.Text = num.ToString();
                                }
                            }
                            break;

                        // Longer input is cut to m_DataLength bytes before it is shown as hex;
                        // extra bytes are dropped, not shown.
                        case HelperClasses.DataTypeEnum.data_fill:
                            {
                                try
                                {
                                    List<byte> result = new List<byte>();
                                    result.AddRange(value);

                                    while (result.Count > this.m_DataLength)
                                        result.RemoveAt(result.Count - 1);

                                    this.textBox_Data.Text = microsensys.DevTools.Converter.HEXString.FromByteArray(result.ToArray());
                                }
                                catch { }
                            }
                            break;

                        // Data is cut to the field length, decoded through CharReplace when one is
                        // set, and trailing 0x00 and 0x03 bytes are stripped, the latter being the
                        // padding the getter adds.
                        case HelperClasses.DataTypeEnum.data_string_ASCII:
                            {
                                try
                                {
                                    List<byte> result = new List<byte>();
                                    result.AddRange(value);

                                    while (result.Count > this.m_DataLength)
                                        result.RemoveAt(result.Count - 1);

                                    string tmp;
                                    if (CharReplace != null)
                                        tmp = CharReplace.GetUiTextASCII(result.ToArray());
                                    else
                                        tmp = microsensys.DevTools.Converter.ASCII.FromByteArray(result.ToArray());

                                    this.textBox_Data.Text = tmp.TrimEnd('\0', '\x03');
                                }
                                catch { }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.data_string_UTF8:
                            {
                                try
                                {
                                    List<byte> result = new List<byte>();
                                    result.AddRange(value);

                                    while (result.Count > this.m_DataLength)
                                        result.RemoveAt(result.Count - 1);

                                    // Decoding happens after truncation, so a multi-byte character
                                    // split at the limit does not come back as the original
                                    // character.
                                    this.textBox_Data.Text = System.Text.Encoding.UTF8.GetString(result.ToArray()).TrimEnd('\0', '\x03');
                                }
                                catch { }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.data_string_UTF16:
                            {
                                try
                                {
                                    List<byte> result = new List<byte>();
                                    result.AddRange(value);

                                    while (result.Count > this.m_DataLength)
                                        result.RemoveAt(result.Count - 1);

                                    this.textBox_Data.Text = System.Text.Encoding.Unicode.GetString(result.ToArray()).TrimEnd('\0', '\x03');
                                }
                                catch { }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.data_string_UTF32:
                            {
                                try
                                {
                                    List<byte> result = new List<byte>();
                                    result.AddRange(value);

                                    while (result.Count > this.m_DataLength)
                                        result.RemoveAt(result.Count - 1);

                                    this.textBox_Data.Text = System.Text.Encoding.UTF32.GetString(result.ToArray()).TrimEnd('\0', '\x03');
                                }
                                catch { }
                            }
                            break;

                        // Reversing turns the stored order into the order ArrayToDate reads, the
                        // same order DateToArray produces in the getter; this reverses the
                        // caller's array in place.
                        case HelperClasses.DataTypeEnum.date_BCD_DDMMYY:
                            {
                                if (value.Length >= 3)
                                {
                                    Array.Reverse(value);
                                    this.textBox_Data.Text = microsensys.DevTools.Converter.BCD.ArrayToDate(value).ToString("yyyy-MM-dd");
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.date_BCD_DDMMYYYY:
                            {
                                if (value.Length >= 4)
                                {
                                    // Undoes the getter's layout data[2], data[1], fixed byte,
                                    // data[0]: indices 3, 1, 0 rebuild data[0], data[1], data[2]
                                    // and the fixed byte is skipped.
                                    byte[] tmp = { value[3], value[1], value[0] };
                                    this.textBox_Data.Text = microsensys.DevTools.Converter.BCD.ArrayToDate(tmp).ToString("yyyy-MM-dd");
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.date_BCD_MMDDYY:
                            {
                                if (value.Length >= 3)
                                {
                                    // Undoes the getter's layout data[1], data[2], data[0], e.g.
                                    // stored bytes at 2, 0, 1 give back data[0], data[1], data[2].
                                    byte[] tmp = { value[2], value[0], value[1] };
                                    this.textBox_Data.Text = microsensys.DevTools.Converter.BCD.ArrayToDate(tmp).ToString("yyyy-MM-dd");
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.date_BCD_MMDDYYYY:
                            {
                                if (value.Length >= 4)
                                {
                                    // Undoes data[1], data[2], fixed byte, data[0] by taking
                                    // indices 3, 0, 1 and skipping index 2.
                                    byte[] tmp = { value[3], value[0], value[1] };
                                    this.textBox_Data.Text = microsensys.DevTools.Converter.BCD.ArrayToDate(tmp).ToString("yyyy-MM-dd");
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.date_BCD_YYMMDD:
                            {
                                // Stored in the same order ArrayToDate reads, so no reordering is
                                // needed.
                                if (value.Length >= 3)
                                    this.textBox_Data.Text = microsensys.DevTools.Converter.BCD.ArrayToDate(value).ToString("yyyy-MM-dd");
                            }
                            break;

                        case HelperClasses.DataTypeEnum.date_BCD_YYYYMMDD:
                            {
                                if (value.Length >= 4)
                                {
                                    // Index 0 holds the fixed byte that the getter writes first,
                                    // so only the last three bytes are decoded.
                                    byte[] tmp = { value[1], value[2], value[3] };
                                    this.textBox_Data.Text = microsensys.DevTools.Converter.BCD.ArrayToDate(tmp).ToString("yyyy-MM-dd");
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                            {
                                if (value.Length >= 6)
                                {
                                    // The stored order is the reverse of what ArrayToDateTime
                                    // reads; the false flag matches the 6-byte layout RWLength
                                    // gives this type.
                                    Array.Reverse(value);
                                    this.textBox_Data.Text = microsensys.DevTools.Converter.BCD.ArrayToDateTime(value, false).ToString("yyyy-MM-dd HH:mm:ss");
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                            {
                                if (value.Length >= 6)
                                    this.textBox_Data.Text = microsensys.DevTools.Converter.BCD.ArrayToDateTime(value, false).ToString("yyyy-MM-dd HH:mm:ss");
                            }
                            break;

                        case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                            {
                                if (value.Length >= 7)
                                {
                                    // The true flag matches the 7-byte layouts RWLength reports,
                                    // false the 6-byte ones; the reversal mirrors the getter.
                                    Array.Reverse(value);
                                    this.textBox_Data.Text = microsensys.DevTools.Converter.BCD.ArrayToDateTime(value, true).ToString("yyyy-MM-dd HH:mm:ss");
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                            {
                                if (value.Length >= 7)
                                    this.textBox_Data.Text = microsensys.DevTools.Converter.BCD.ArrayToDateTime(value, true).ToString("yyyy-MM-dd HH:mm:ss");
                            }
                            break;

                        case HelperClasses.DataTypeEnum.dateTime_UNIX:
                            {
                                // Only the first four bytes matter for this type, as RWLength
                                // returns 4.
                                if (value.Length >= 4)
                                    this.textBox_Data.Text = microsensys.DevTools.Converter.UNIXTime.UnixTimeArrayToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss");
                            }
                            break;
                    }
                });
            }
            // Returns an empty array when the text is invalid; otherwise it builds the bytes on
            // the UI thread, where text-box access must happen.
            get
            {
                List<byte> result = new List<byte>();

                // The early exit stops known-bad text from being converted at all.
                if (this.IsError)
                    return result.ToArray();

                // Invoke blocks until the conversion is done, so the result list is complete when
                // it is checked and returned.
                this.Dispatcher.Invoke(() =>
                {
                    switch (this.m_DataType)
                    {
                        case HelperClasses.DataTypeEnum.num_byte:
                            {
                                byte val;
                                if (this.textBox_Data.Text.Length > 0 && byte.TryParse(this.textBox_Data.Text, out val))
                                    result.Add(val);
                            }
                            break;

                        case HelperClasses.DataTypeEnum.num_sbyte:
                            {
                                sbyte val;
                                if (this.textBox_Data.Text.Length > 0 && sbyte.TryParse(this.textBox_Data.Text, out val))
                                    result.Add((byte)val);
                            }
                            break;

                        // Empty or unparsable text adds nothing, so a numeric field can give an
                        // empty array even though IsError is false.
                        case HelperClasses.DataTypeEnum.num_short:
                            {
                                short val;
                                if (this.textBox_Data.Text.Length > 0 && short.TryParse(this.textBox_Data.Text, out val))
                                {
                                    // High byte first, e.g. -2 gives FF FE, which the setter
                                    // decodes back to -2.
                                    result.Add((byte)((val & 0xFF00) >> 8));
                                    result.Add((byte)(val & 0xFF));
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.num_ushort:
                            {
                                ushort val;
                                if (this.textBox_Data.Text.Length > 0 && ushort.TryParse(this.textBox_Data.Text, out val))
                                {
                                    result.Add((byte)((val & 0xFF00) >> 8));
                                    result.Add((byte)(val & 0xFF));
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.num_int:
                            {
                                int val;
                                if (this.textBox_Data.Text.Length > 0 && int.TryParse(this.textBox_Data.Text, out val))
                                {
                                    // Shifting a negative int keeps the sign bits, but the byte
                                    // cast keeps only the low 8 bits, e.g. -1 gives FF FF FF FF.
                                    result.Add((byte)(val >> 24));
                                    result.Add((byte)((val & 0xFF0000) >> 16));
                                    result.Add((byte)((val & 0xFF00) >> 8));
                                    result.Add((byte)(val & 0xFF));
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.num_uint:
                            {
                                uint val;
                                if (this.textBox_Data.Text.Length > 0 && uint.TryParse(this.textBox_Data.Text, out val))
                                {
                                    result.Add((byte)((val & 0xFF000000) >> 24));
                                    result.Add((byte)((val & 0xFF0000) >> 16));
                                    result.Add((byte)((val & 0xFF00) >> 8));
                                    result.Add((byte)(val & 0xFF));
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.num_long:
                            {
                                long val;
                                if (this.textBox_Data.Text.Length > 0 && long.TryParse(this.textBox_Data.Text, out val))
                                {
                                    // Emits the eight bytes from most to least significant; each
                                    // shift then cast keeps one byte, e.g. 258 gives six 00 bytes
                                    // then 01 02.
                                    for (int shift = 56; shift >= 0; shift -= 8)
                                        result.Add((byte)(val >> shift));
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.num_ulong:
                            {
                                ulong val;
                                if (this.textBox_Data.Text.Length > 0 && ulong.TryParse(this.textBox_Data.Text, out val))
                                {
                                    result.Add((byte)((val & 0xFF00000000000000) >> 56));
                                    result.Add((byte)((val & 0xFF000000000000) >> 48));
                                    result.Add((byte)((val & 0xFF0000000000) >> 40));
                                    result.Add((byte)((val & 0xFF00000000) >> 32));
                                    result.Add((byte)((val & 0xFF000000) >> 24));
                                    result.Add((byte)((val & 0xFF0000) >> 16));
                                    result.Add((byte)((val & 0xFF00) >> 8));
                                    result.Add((byte)(val & 0xFF));
                                }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.num_float:
                            {
                                float val;
                                if (this.textBox_Data.Text.Length > 0 && float.TryParse(this.textBox_Data.Text, out val))
                                {
                                    // GetBytes uses machine order, so bytes are reversed only on a
                                    // big-endian machine and the output is always little-endian,
                                    // matching the setter.
                                    if (!BitConverter.IsLittleEndian)
                                    {
                                        byte[] bytes = BitConverter.GetBytes(val);
                                        Array.Reverse(bytes);
                                        result.AddRange(bytes);
                                    }
                                    else
                                        result.AddRange(BitConverter.GetBytes(val));
                                }
                            }
                            break;

                        // One hex byte is repeated to fill the length, any other count is padded
                        // with 00 up to m_DataLength, and a parse failure sets IsError so the
                        // final check clears the result.
                        case HelperClasses.DataTypeEnum.data_fill:
                            {
                                try
                                {
                                    result.AddRange(microsensys.DevTools.Converter.HEXString.ToByteArray(this.textBox_Data.Text));
                                    // E.g. "AA" with length 4 gives AA AA AA AA, while "01 02 03"
                                    // with length 4 gives 01 02 03 00.
                                    if (result.Count == 1)
                                    {
                                        while (result.Count < m_DataLength)
                                            result.Add(result[0]);
                                    }
                                    else
                                    {
                                        while (result.Count < m_DataLength)
                                            result.Add(0x00);
                                    }
                                }
                                catch { SetError(true); }
                            }
                            break;

                        // Text is encoded through CharReplace when one is set, otherwise with the
                        // plain ASCII converter.
                        case HelperClasses.DataTypeEnum.data_string_ASCII:
                            {
                                if (this.CharReplace != null)
                                    result.AddRange(this.CharReplace.GetBytesToWriteASCII(this.textBox_Data.Text));
                                else
                                    result.AddRange(microsensys.DevTools.Converter.ASCII.ToByteArray(this.textBox_Data.Text));

                                // Pads with 0x03 bytes up to the field length, e.g. "AB" with
                                // length 4 gives 41 42 03 03; the setter strips these on read.
                                while (result.Count < m_DataLength)
                                    result.Add(0x03);
                            }
                            break;

                        case HelperClasses.DataTypeEnum.data_string_UTF8:
                            {
                                try
                                {
                                    result.AddRange(System.Text.Encoding.UTF8.GetBytes(this.textBox_Data.Text));
                                    // Padding adds one encoded 0x03 character per step, 1 byte in
                                    // UTF-8, 2 in UTF-16, 4 in UTF-32, so the loop stops at the
                                    // first count at or past m_DataLength.
                                    while (result.Count < m_DataLength)
                                        result.AddRange(System.Text.Encoding.UTF8.GetBytes("\x03"));
                                }
                                catch { }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.data_string_UTF16:
                            {
                                try
                                {
                                    // E.g. length 8 and "AB" give 4 bytes of text plus two 2-byte
                                    // padding characters, 8 bytes in all.
                                    result.AddRange(System.Text.Encoding.Unicode.GetBytes(this.textBox_Data.Text));
                                    while (result.Count < m_DataLength)
                                        result.AddRange(System.Text.Encoding.Unicode.GetBytes("\x03"));
                                }
                                catch { }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.data_string_UTF32:
                            {
                                try
                                {
                                    result.AddRange(System.Text.Encoding.UTF32.GetBytes(this.textBox_Data.Text));
                                    while (result.Count < m_DataLength)
                                        result.AddRange(System.Text.Encoding.UTF32.GetBytes("\x03"));
                                }
                                catch { }
                            }
                            break;

                        // DateTime.Parse uses the current culture; if it or DateToArray throws,
                        // the catch leaves the result empty without setting IsError.
                        case HelperClasses.DataTypeEnum.date_BCD_DDMMYY:
                            {
                                try
                                {
                                    // The three bytes from DateToArray are written in reverse
                                    // order; the setter reverses them back.
                                    byte[] data = microsensys.DevTools.Converter.BCD.DateToArray(DateTime.Parse(this.textBox_Data.Text));
                                    result.Add(data[2]);
                                    result.Add(data[1]);
                                    result.Add(data[0]);
                                }
                                catch { }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.date_BCD_DDMMYYYY:
                            {
                                try
                                {
                                    byte[] data = microsensys.DevTools.Converter.BCD.DateToArray(DateTime.Parse(this.textBox_Data.Text));
                                    result.Add(data[2]);
                                    result.Add(data[1]);
                                    // A constant byte is written between data[1] and data[0],
                                    // making the four bytes RWLength gives this type; the setter
                                    // skips it on read.
                                    result.Add(0x20);
                                    result.Add(data[0]);
                                }
                                catch { }
                            }
                            break;

                        // Writes data[1], data[2], data[0], the layout the setter's index order 2,
                        // 0, 1 undoes.
                        case HelperClasses.DataTypeEnum.date_BCD_MMDDYY:
                            {
                                try
                                {
                                    byte[] data = microsensys.DevTools.Converter.BCD.DateToArray(DateTime.Parse(this.textBox_Data.Text));
                                    result.Add(data[1]);
                                    result.Add(data[2]);
                                    result.Add(data[0]);
                                }
                                catch { }
                            }
                            break;

                        // Same order as the three-byte case with the fixed byte inserted before
                        // data[0], for four bytes in all.
                        case HelperClasses.DataTypeEnum.date_BCD_MMDDYYYY:
                            {
                                try
                                {
                                    byte[] data = microsensys.DevTools.Converter.BCD.DateToArray(DateTime.Parse(this.textBox_Data.Text));
                                    result.Add(data[1]);
                                    result.Add(data[2]);
                                    result.Add(0x20);
                                    result.Add(data[0]);
                                }
                                catch { }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.date_BCD_YYMMDD:
                            {
                                try
                                {
                                    DateTime dt = DateTime.Parse(this.textBox_Data.Text);
                                    result.AddRange(microsensys.DevTools.Converter.BCD.DateToArray(dt));
                                }
                                catch { }
                            }
                            break;

                        // The fixed byte comes first, then the three DateToArray bytes unchanged,
                        // so the setter reads indices 1 to 3.
                        case HelperClasses.DataTypeEnum.date_BCD_YYYYMMDD:
                            {
                                try
                                {
                                    byte[] data = microsensys.DevTools.Converter.BCD.DateToArray(DateTime.Parse(this.textBox_Data.Text));
                                    result.Add(0x20);
                                    result.Add(data[0]);
                                    result.Add(data[1]);
                                    result.Add(data[2]);
                                }
                                catch { }
                            }
                            break;

                        // DateTimeToArray output is reversed as a whole; the setter reverses it
                        // again before decoding.
                        case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                            {
                                try
                                {
                                    byte[] data = microsensys.DevTools.Converter.BCD.DateTimeToArray(DateTime.Parse(this.textBox_Data.Text), false);
                                    Array.Reverse(data);
                                    result.AddRange(data);
                                }
                                catch { }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                            {
                                try
                                {
                                    DateTime dt = DateTime.Parse(this.textBox_Data.Text);
                                    result.AddRange(microsensys.DevTools.Converter.BCD.DateTimeToArray(dt, false));
                                }
                                catch { }
                            }
                            break;

                        // The true flag matches the 7-byte size RWLength gives this type, and the
                        // whole array is reversed as in the 6-byte case.
                        case HelperClasses.DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                            {
                                try
                                {
                                    byte[] data = microsensys.DevTools.Converter.BCD.DateTimeToArray(DateTime.Parse(this.textBox_Data.Text), true);
                                    Array.Reverse(data);
                                    result.AddRange(data);
                                }
                                catch { }
                            }
                            break;

                        case HelperClasses.DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                            {
                                try
                                {
                                    DateTime dt = DateTime.Parse(this.textBox_Data.Text);
                                    result.AddRange(microsensys.DevTools.Converter.BCD.DateTimeToArray(dt, true));
                                }
                                catch { }
                            }
                            break;

                        // Bytes come straight from the UNIX time converter; the setter decodes
                        // them with the matching converter.
                        case HelperClasses.DataTypeEnum.dateTime_UNIX:
                            {
                                try
                                {
                                    DateTime dt = DateTime.Parse(this.textBox_Data.Text);
                                    result.AddRange(microsensys.DevTools.Converter.UNIXTime.DateTimeToUnixTimeArray(dt));
                                }
                                catch { }
                            }
                            break;
                    }
                });

                // Catches errors raised during conversion, such as an invalid hex string in the
                // fill case, so a failed conversion never returns partial bytes.
                if (this.IsError)
                    result.Clear();

                return result.ToArray();
            }
        }

        /// <summary>
        /// Validates every character in the input field.
        /// Error flag <see cref="IsError"/> and the colors of the controls is updated.
        /// </summary>
        public void UpdateUiError()
        {
            // Runs the same checks as TextBox_Data_TextChanged but returns as soon as an error is
            // set, and reaches the final clear only when every check passed.
            switch (this.m_DataType)
            {
                case HelperClasses.DataTypeEnum.num_byte:
                case HelperClasses.DataTypeEnum.num_sbyte:
                    {
                        byte val;
                        sbyte sval;
                        // Empty text counts as valid for numeric types, although ContentBytes then
                        // returns no bytes.
                        if (this.textBox_Data.Text.Length > 0)
                            if (this.m_DataType == HelperClasses.DataTypeEnum.num_sbyte ? !sbyte.TryParse(this.textBox_Data.Text, out sval) : !byte.TryParse(this.textBox_Data.Text, out val))
                            {
                                this.SetError(true);
                                return;
                            }
                    }
                    break;

                case HelperClasses.DataTypeEnum.num_ushort:
                case HelperClasses.DataTypeEnum.num_short:
                    {
                        ushort val;
                        short sval;
                        if (this.textBox_Data.Text.Length > 0)
                            if (this.m_DataType == HelperClasses.DataTypeEnum.num_short ? !short.TryParse(this.textBox_Data.Text, out sval) : !ushort.TryParse(this.textBox_Data.Text, out val))
                            {
                                this.SetError(true);
                                return;
                            }
                    }
                    break;

                case HelperClasses.DataTypeEnum.num_uint:
                case HelperClasses.DataTypeEnum.num_int:
                    {
                        uint val;
                        int sval;
                        if (this.textBox_Data.Text.Length > 0)
                            if (this.m_DataType == HelperClasses.DataTypeEnum.num_int ? !int.TryParse(this.textBox_Data.Text, out sval) : !uint.TryParse(this.textBox_Data.Text, out val))
                            {
                                this.SetError(true);
                                return;
                            }
                    }
                    break;

                case HelperClasses.DataTypeEnum.num_ulong:
                case HelperClasses.DataTypeEnum.num_long:
                    {
                        ulong val;
                        long sval;
                        if (this.textBox_Data.Text.Length > 0)
                            if (this.m_DataType == HelperClasses.DataTypeEnum.num_long ? !long.TryParse(this.textBox_Data.Text, out sval) : !ulong.TryParse(this.textBox_Data.Text, out val))
                            {
                                this.SetError(true);
                                return;
                            }
                    }
                    break;

                case HelperClasses.DataTypeEnum.num_float:
                    {
                        float val;
                        if (this.textBox_Data.Text.Length > 0)
                            if (!float.TryParse(this.textBox_Data.Text, out val))
                            {
                                this.SetError(true);
                                return;
                            }
                    }
                    break;

                // Same rule as in the text-changed handler: one byte, or exactly m_DataLength
                // bytes.
                case HelperClasses.DataTypeEnum.data_fill:
                    {
                        try
                        {
                            int length = microsensys.DevTools.Converter.HEXString.ToByteArray(this.textBox_Data.Text).Length;
                            if (length > 1 && length != this.m_DataLength)
                            {
                                this.SetError(true);
                                return;
                            }
                        }
                        catch
                        {
                            this.SetError(true);
                            return;
                        }
                    }
                    break;

                case HelperClasses.DataTypeEnum.data_string_ASCII:
                case HelperClasses.DataTypeEnum.data_string_UTF8:
                case HelperClasses.DataTypeEnum.data_string_UTF16:
                case HelperClasses.DataTypeEnum.data_string_UTF32:
                    {
                        // Picks the encoding for the UTF types; ASCII gets null and falls back to
                        // counting characters below.
                        System.Text.Encoding encoding = (this.m_DataType == HelperClasses.DataTypeEnum.data_string_UTF8) ? System.Text.Encoding.UTF8
                            : (this.m_DataType == HelperClasses.DataTypeEnum.data_string_UTF16) ? System.Text.Encoding.Unicode
                            : (this.m_DataType == HelperClasses.DataTypeEnum.data_string_UTF32) ? System.Text.Encoding.UTF32 : null;
                        // E.g. with length 4, UTF-16 "ABC" is 6 bytes and fails, while ASCII "ABC"
                        // is 3 characters and passes.
                        if (((encoding != null) ? encoding.GetByteCount(this.textBox_Data.Text) : this.textBox_Data.Text.Length) > this.m_DataLength)
                        {
                            this.SetError(true);
                            return;
                        }
                    }
                    break;
            }

            // Reached for date, time and skip types and for any text that passed its check.
            this.SetError(false);
        }

        #endregion
    }
}
