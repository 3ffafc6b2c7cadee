/*
 * Edits one typed field of a record layout: a combo box lists the DataTypeEnum names, and the
 * chosen type decides the field's byte size through DataLength. DataType is read back by parsing
 * the selected item's text as an enum name, and it is written by selecting the item at the enum's
 * integer value, so item order must follow the enum's declaration order. Changing the type updates
 * a hint line with the type's range or a sample encoding, and it shows the length box only for
 * strings, fill and skip. A type change or a positive length raises ParameterChanged. Two
 * constructors preload the control from an existing data control or from a stored ControlInfo, and
 * the close button removes the control from its parent panel and raises ControlRemoved.
 */
using Control_RWdemo.HelperClasses;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Control_RWdemo.SecondaryControls
{
    /// <summary>
    /// Logique d'interaction pour EditListControl_Types.xaml
    /// </summary>
    public partial class EditListControl_Types : UserControl
    {
        #region Events
        public delegate void ParameterChangedEventHandler(object sender);
        public event ParameterChangedEventHandler ParameterChanged;

        public delegate void ControlRemovedEventHandler(object sender);
        public event ControlRemovedEventHandler ControlRemoved;
        #endregion

        #region Properties
        public string OperationTitle
        {
            get
            {
                return textBox_OperationTitle.Text;
            }
            set
            {
                textBox_OperationTitle.Text = value;
            }
        }

        /// <summary>
        /// Parses the selected item's Content as an enum name. No selection, non-string content,
        /// empty text or an unknown name all end in the data_skip fallback.
        /// </summary>
        public DataTypeEnum DataType
        {
            get
            {
                try
                {
                    string val = ((comboBox_DataType.SelectedItem as ComboBoxItem).Content as string);
                    if (val.Length > 0)
                    {
                        return (DataTypeEnum)Enum.Parse(typeof(DataTypeEnum), val);
                    };
                }
                catch { }
                return DataTypeEnum.data_skip;
            }
            // Selects by position, which relies on each enum value equalling the index of its name
            // in the item list the constructor built.
            set
            {
                comboBox_DataType.SelectedIndex = (int)value;
            }
        }


        /// <summary>
        /// Byte size of the field for the selected type. Numbers and BCD dates have fixed sizes;
        /// for example, a six-field BCD date-time takes 6 bytes and dateTime_UNIX takes 4. For
        /// fill, skip and ASCII, the length box gives the byte count directly. For the three
        /// Unicode string types, the entered character count is multiplied by 4, so "5" gives 20.
        /// An unparsable length, or a type with no case here, yields 0.
        /// </summary>
        public int DataLength
        {
            get
            {
                try
                {
                    switch (DataType)
                    {
                        case DataTypeEnum.num_sbyte:
                        case DataTypeEnum.num_byte:
                            return 1;
                        case DataTypeEnum.num_short:
                        case DataTypeEnum.num_ushort:
                            return 2;
                        case DataTypeEnum.num_int:
                        case DataTypeEnum.num_uint:
                        case DataTypeEnum.num_float:
                            return 4;
                        case DataTypeEnum.num_long:
                        case DataTypeEnum.num_ulong:
                            return 8;

                        // For the length-driven types, a parse failure falls through to break and
                        // so reaches the final return of 0.
                        case DataTypeEnum.data_string_ASCII:
                        case DataTypeEnum.data_fill:
                        case DataTypeEnum.data_skip:
                            try
                            {
                                return Int32.Parse(textBox_Length.Text);
                            }
                            catch { }
                            break;

                        // All three Unicode encodings reserve 4 bytes per character, and the
                        // ControlInfo constructor divides by 4 again when restoring the length
                        // box.
                        case DataTypeEnum.data_string_UTF8:
                            try
                            {
                                return Int32.Parse(textBox_Length.Text) * 4;
                            }
                            catch { }
                            break;
                        case DataTypeEnum.data_string_UTF16:
                            try
                            {
                                return Int32.Parse(textBox_Length.Text) * 4;
                            }
                            catch { }
                            break;
                        case DataTypeEnum.data_string_UTF32:
                            try
                            {
                                return Int32.Parse(textBox_Length.Text) * 4;
                            }
                            catch { }
                            break;

                        case DataTypeEnum.date_BCD_DDMMYY:
                        case DataTypeEnum.date_BCD_MMDDYY:
                        case DataTypeEnum.date_BCD_YYMMDD:
                            return 3;
                        case DataTypeEnum.date_BCD_DDMMYYYY:
                        case DataTypeEnum.date_BCD_MMDDYYYY:
                        case DataTypeEnum.date_BCD_YYYYMMDD:
                            return 4;


                        case DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                        case DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                            return 6;
                        case DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                        case DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                            return 7;
                        case DataTypeEnum.dateTime_UNIX:
                            return 4;
                    }
                }
                catch { }
                return 0;
            }
        }

        /// <summary>
        /// Cleared by both loading constructors, so it is true only for a control created empty.
        /// </summary>
        public bool IsNew = true;
        #endregion


        /// <summary>
        /// Fills the combo box with the enum names in declaration order, then selects the first
        /// type and sets the length to 1.
        /// </summary>
        public EditListControl_Types()
        {
            InitializeComponent();
            OperationTitle = "";

            // combo box items
            string[] names = Enum.GetNames(typeof(DataTypeEnum));
            // The bound names.Length - 1 adds items 0 to n-2 of n names, so the last name gets no
            // item.
            for (int x = 0; x < names.Length - 1; x++)
            {
                comboBox_DataType.Items.Add(
                    new ComboBoxItem()
                    {
                        Content = names[x]
                    });
            }
            comboBox_DataType.SelectedIndex = 0;
            textBox_Length.Text = "1";
        }


        /// <summary>
        /// Builds an editor from an existing data control. DataType is assigned before the switch
        /// because the switch reads it back from the combo box. For the length-driven types,
        /// RWLength is copied into the length box as is, with no division by 4 for the Unicode
        /// string types.
        /// </summary>
        public EditListControl_Types(DataControl_Types _dct) : this()
        {
            /// new editing page from reading place
            IsNew = false;
            DataType = _dct.DataType;
            OperationTitle = _dct.Title;
            switch (DataType)
            {
                case DataTypeEnum.data_fill:
                case DataTypeEnum.data_skip:
                case DataTypeEnum.data_string_ASCII:
                case DataTypeEnum.data_string_UTF8:
                case DataTypeEnum.data_string_UTF16:
                case DataTypeEnum.data_string_UTF32:
                    textBox_Length.Text = string.Format("{0}", _dct.RWLength);
                    break;
            }
        }


        /// <summary>
        /// Restores a stored operation. For the Unicode string types, RWLength holds bytes at 4 per
        /// character, so it is divided by 4 to get back the character count, e.g. 20 becomes 5.
        /// Integer division drops any remainder.
        /// </summary>
        public EditListControl_Types(ControlInfo _ci) : this()
        {
            /// load parameters from stored control
            IsNew = false;
            DataType = _ci.DataType;
            OperationTitle = _ci.OperationTitle;

            switch (DataType)
            {
                case DataTypeEnum.data_fill:
                case DataTypeEnum.data_skip:
                case DataTypeEnum.data_string_ASCII:
                    textBox_Length.Text = string.Format("{0}", _ci.RWLength);
                    break;
                case DataTypeEnum.data_string_UTF8:
                case DataTypeEnum.data_string_UTF16:
                case DataTypeEnum.data_string_UTF32:
                    textBox_Length.Text = string.Format("{0}", _ci.RWLength / 4);
                    break;
            }
        }


        /// <summary>
        /// Removes the control from its parent Panel first, then raises ControlRemoved; exceptions
        /// from listeners are swallowed.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            (Parent as Panel).Children.Remove(this);
            try { ControlRemoved?.Invoke(this); } catch { }
        }


        /// <summary>
        /// Refreshes the hint area for the selected type. The length box is hidden first and made
        /// visible again only in the string, fill and skip branch, so every other type leaves it
        /// hidden. For the wide numeric types the hint ends in "x 10", and the exponent block shown
        /// beside it supplies the power.
        /// </summary>
        private void ComboBox_DataType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            ///https://en.wikipedia.org/wiki/Binary-coded_decimal
            // texblock: is hidden whenever length parameter is NOT needed


            try
            {
                textBox_Length.Visibility = Visibility.Hidden;

                // DataType falls back to data_skip when nothing valid is selected, so the length
                // branch runs in that case.
                switch (DataType)
                {
                    case DataTypeEnum.num_byte:
                        textBlock_DataTypeExample.Text = "0..255";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.num_sbyte:
                        textBlock_DataTypeExample.Text = "±127";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.num_ushort:
                        textBlock_DataTypeExample.Text = "0..65535";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.num_short:
                        textBlock_DataTypeExample.Text = "±32767";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.num_uint:
                        textBlock_DataTypeExample.Text = "0..4294967295";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.num_int:
                        textBlock_DataTypeExample.Text = "±2147483647";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.num_ulong:
                        textBlock_DataTypeExample.Text = "0..18.8 x 10";
                        textBlock_Exponent.Text = "18";
                        textBlock_Exponent.Visibility = Visibility.Visible;
                        break;

                    case DataTypeEnum.num_long:
                        textBlock_DataTypeExample.Text = "±9.22 x 10";
                        textBlock_Exponent.Text = "18";
                        textBlock_Exponent.Visibility = Visibility.Visible;
                        break;

                    case DataTypeEnum.num_float:
                        textBlock_DataTypeExample.Text = "±3.4 x 10";
                        textBlock_Exponent.Text = "38";
                        textBlock_Exponent.Visibility = Visibility.Visible;
                        break;

                    case DataTypeEnum.data_string_ASCII:
                    case DataTypeEnum.data_string_UTF8:
                    case DataTypeEnum.data_string_UTF16:
                    case DataTypeEnum.data_string_UTF32:
                    case DataTypeEnum.data_fill:
                    case DataTypeEnum.data_skip:
                        textBlock_DataTypeExample.Text = "Length: ";
                        textBox_Length.Visibility = Visibility.Visible;
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.date_BCD_DDMMYY:
                        textBlock_DataTypeExample.Text = "2020-01-02 --> 0x020120";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.date_BCD_DDMMYYYY:
                        textBlock_DataTypeExample.Text = "2020-01-02 --> 0x02012020";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.date_BCD_MMDDYY:
                        textBlock_DataTypeExample.Text = "2020-01-02 --> 0x010220";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.date_BCD_MMDDYYYY:
                        textBlock_DataTypeExample.Text = "2020-01-02 --> 0x01022020";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.date_BCD_YYMMDD:
                        textBlock_DataTypeExample.Text = "2020-01-02 --> 0x200102";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.date_BCD_YYYYMMDD:
                        textBlock_DataTypeExample.Text = "2020-01-02 --> 0x20200102";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                        textBlock_DataTypeExample.Text = "2020-01-02 13:15:30 --> 0x301513020120";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                        textBlock_DataTypeExample.Text = "2020-01-02 13:15:30 --> 0x200102131530";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                        textBlock_DataTypeExample.Text = "2020-01-02 13:15:30 (Thursday) --> 0x30151304020120";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                        textBlock_DataTypeExample.Text = "2020-01-02 13:15:30 (Thursday) --> 0x20010204131530";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;

                    case DataTypeEnum.dateTime_UNIX:
                        textBlock_DataTypeExample.Text = "2020-01-02 13:15:30 (Thursday) --> 0xF2EC0D5E";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                }

                // Raised after the hint is updated, for every selection, including types that have
                // no branch above.
                try { ParameterChanged?.Invoke(this); } catch { }
            }
            catch { }
        }

        /// <summary>
        /// Validates the length box. A positive integer raises ParameterChanged and clears the
        /// background. Zero, a negative number, or empty or non-numeric text paints it light coral
        /// without raising the event.
        /// </summary>
        private void TextBox_Length_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (Int32.Parse(textBox_Length.Text) > 0)
                {
                    try { ParameterChanged?.Invoke(this); } catch { }
                    Background = Brushes.Transparent;
                    return;
                }
            }
            catch { }

            Background = Brushes.LightCoral;
        }

    }
}
