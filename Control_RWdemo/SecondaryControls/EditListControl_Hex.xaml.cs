/*
 * Edits one hex memory range as three linked integer boxes, From, Length and To, keeping To = From
 * + Length - 1 whichever box the user types in. Each TextChanged handler parses its own box,
 * recomputes the dependent value and writes it into the other box through ModifyTextBoxText, which
 * detaches that box's handler so the write does not start a second calculation. When a complete
 * range results, ParameterChanged is raised, and the background shows validity: transparent for a
 * full range, tomato otherwise. An empty or unparsable box resets its value to -1. The close
 * button takes the control out of its parent panel and then raises ControlRemoved.
 */
using Control_RWdemo.HelperClasses;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Control_RWdemo.SecondaryControls
{
    public partial class EditListControl_Hex : UserControl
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
        /// IsNew stays true only for controls built by the parameterless constructor, since loading
        /// from a ControlInfo clears it. From, Length and To use -1 as "not set", and the range
        /// counts as valid only when all three are zero or more.
        /// </summary>
        public bool IsNew = true;
        public int From = -1;
        public int Length = -1;
        public int To = -1;

        /// <summary>
        /// This control's own code never edits DataType after construction; it only carries over
        /// the value from a loaded ControlInfo, with data_fill as the default.
        /// </summary>
        public DataTypeEnum DataType = DataTypeEnum.data_fill;
        #endregion

        public EditListControl_Hex()
        {
            InitializeComponent();
            OperationTitle = "";
            Background = Brushes.Tomato;
            DataType = DataTypeEnum.data_fill;
            ParameterChanged += EditListControl_Hex_ParameterChanged;
        }

        /// <summary>
        /// Restores a saved operation: the title, start and length are written into the text boxes
        /// as decimal text, and DataType is taken over unchanged.
        /// </summary>
        public EditListControl_Hex(ControlInfo _cntr)
            : this()
        {
            IsNew = false;
            OperationTitle = _cntr.OperationTitle;
            textBox_From.Text = string.Format("{0}", _cntr.RWFrom);
            textBox_Length.Text = string.Format("{0}", _cntr.RWLength);
            DataType = _cntr.DataType;
            ParameterChanged += EditListControl_Hex_ParameterChanged;
        }

        /// <summary>
        /// Colours the control by validity: transparent once From, Length and To are all
        /// non-negative, tomato while any of them is still -1.
        /// </summary>
        private void EditListControl_Hex_ParameterChanged(object sender)
        {
            if(From >= 0 && Length >= 0 && To >= 0)
            {
                Background = Brushes.Transparent;
            }
            else
            {
                Background = Brushes.Tomato;
            }
        }

        /// <summary>
        /// To is derived only when Length is already known, e.g. From 10 with Length 4 gives To =
        /// 10 + 4 - 1 = 13. Clearing the box unsets From and To and empties the To box but keeps
        /// Length. Text that Convert.ToInt32 rejects sets From to -1 and replaces the text with a
        /// selected error marker. Neither failure case raises ParameterChanged.
        /// </summary>
        private void TextBox_From_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if ((sender as TextBox).Text.Length > 0)
                {
                    From = Convert.ToInt32((sender as TextBox).Text);

                    if (Length != -1)
                    {
                        To = From + Length - 1;
                        ModifyTextBoxText(textBox_To, string.Format("{0}", To), TextBox_To_TextChanged);

                        // Subscriber exceptions are swallowed here, so a failing listener cannot
                        // drop this handler into its outer catch and overwrite valid input with
                        // the error marker.
                        try { ParameterChanged?.Invoke(this); } catch { }
                    }
                }
                else
                {
                    From = -1;
                    To = -1;
                    ModifyTextBoxText(textBox_To, "", TextBox_To_TextChanged);
                    Background = Brushes.Tomato;
                }
            }
            catch
            {
                From = -1;
                (sender as TextBox).Text = "-Error-";
                (sender as TextBox).SelectAll();
                Background = Brushes.Tomato;
            }
        }

        /// <summary>
        /// Works like the From handler: with From set, To is recomputed. For example, From 10 and
        /// Length 1 give To 10, a one-byte range.
        /// </summary>
        private void TextBox_Length_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if ((sender as TextBox).Text.Length > 0)
                {
                    Length = Convert.ToInt32((sender as TextBox).Text);

                    if (From != -1)
                    {
                        To = From + Length - 1;
                        ModifyTextBoxText(textBox_To, string.Format("{0}", To), TextBox_To_TextChanged);

                        try { ParameterChanged?.Invoke(this); } catch { }
                    }
                }
                else
                {
                    Length = -1;
                    To = -1;
                    ModifyTextBoxText(textBox_To, "", TextBox_To_TextChanged);
                    Background = Brushes.Tomato;
                }
            }
            catch
            {
                Length = -1;
                (sender as TextBox).Text = "-Error-";
                (sender as TextBox).SelectAll();
                Background = Brushes.Tomato;
            }
        }

        /// <summary>
        /// Typing in To works backwards: with From set, Length = To - From + 1, so From 10 and To
        /// 20 give Length 11. That value is written into the Length box without firing its handler.
        /// A To of 9 with From 10 gives Length 0.
        /// </summary>
        private void TextBox_To_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if ((sender as TextBox).Text.Length > 0)
                {
                    To = Convert.ToInt32((sender as TextBox).Text);

                    if (From != -1)
                    {
                        Length = To - From + 1;
                        ModifyTextBoxText(textBox_Length, string.Format("{0}", Length), TextBox_Length_TextChanged);

                        try { ParameterChanged?.Invoke(this); } catch { }
                    }
                }
                else
                {
                    // Clearing To also unsets Length and empties its box, leaving only From in
                    // place.
                    To = -1;
                    Length = -1;
                    ModifyTextBoxText(textBox_Length, "", TextBox_Length_TextChanged);
                    Background = Brushes.Tomato;
                }
            }
            catch
            {
                To = -1;
                (sender as TextBox).Text = "-Error-";
                (sender as TextBox).SelectAll();
                Background = Brushes.Tomato;
            }
        }


        /// <summary>
        /// Writes text into a linked box with its TextChanged handler detached and then
        /// re-attached. Without this, a derived value would trigger the reverse calculation and
        /// bounce between the two handlers.
        /// </summary>
        private void ModifyTextBoxText(TextBox _tbox, string _text, TextChangedEventHandler _handler)
        {
            _tbox.TextChanged -= _handler;
            _tbox.Text = _text;
            _tbox.TextChanged += _handler;
        }

        /// <summary>
        /// Removes the control from its containing Panel before raising ControlRemoved, so a
        /// listener that rebuilds the list already sees it gone. The cast expects the parent to be
        /// a Panel.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            (Parent as Panel).Children.Remove(this);
            try { ControlRemoved?.Invoke(this); } catch { }
        }
    }
}
