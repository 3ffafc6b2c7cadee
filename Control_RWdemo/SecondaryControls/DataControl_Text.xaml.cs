/*
 * A WPF user control for an ASCII text field whose byte length the user can edit in a second text
 * box. RWLength is stored only in that length box and is read and written on the UI thread.
 * ContentBytes converts through CharReplace when it is set and otherwise through the plain ASCII
 * converter. Reading ContentBytes pads with 0x03. Setting it truncates to RWLength, shows the text
 * with trailing 0x00 and 0x03 removed, and then parses that text again so the stored bytes match
 * the box. Unlike the hex control, the running state locks only the data box and the close button
 * and leaves read and write enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Control_RWdemo.HelperClasses;

namespace Control_RWdemo.SecondaryControls
{
  /// <summary>
  /// Interaktionslogik für DataControl_Text.xaml
  /// </summary>
  public partial class DataControl_Text : UserControl, IDataControl
  {
    /// <summary>
    /// When null, conversions fall back to the plain ASCII converter.
    /// </summary>
    internal Control_RWdemo.Settings.CharReplaceSettings CharReplace { get; set; }

    private bool m_isFixedField;
    /// <summary>
    /// "true" if the field cannot be changed, "false" if it can be changed.
    /// </summary>
    public bool IsFixedField
    {
      get { return m_isFixedField; }
      set
      {
        // Setting false re-enables nothing; the data box and close button come back only through
        // SetIdle.
        m_isFixedField = value;
        if (m_isFixedField == true)
        {
          textBox_Data.IsEnabled = false;
          buttonClose.IsEnabled = false;
        }
      }
    }

    private bool m_isRunning;
    public bool IsRunning
    {
      get { return m_isRunning; }
      set
      {
        if (value != m_isRunning)
        {
          m_isRunning = value;
          this.Dispatcher.Invoke(() =>
          {
            if (m_isRunning)
            {
              Storyboard.SetTarget((Storyboard)this.FindResource("sb"), this);
              ((Storyboard)this.FindResource("sb")).Begin();
            }
            else
            {
              ((Storyboard)this.FindResource("sb")).Stop();
              this.Background = Brushes.Transparent;
            }
          });
        }
      }
    }

    /// <summary>
    /// Content to communicate with reader data table.
    /// </summary>
    private byte[] m_ContentBytes;
    public byte[] ContentBytes
    {
      get
      {
        List<byte> bytes = new List<byte>();
        // The text box is parsed before copying, so the result follows what the user typed.
        UpdateContentBytes();
        bytes.AddRange(m_ContentBytes);
        while (bytes.Count < this.RWLength)
        {
          // Pads with 0x03, the same value UpdateTextBox trims off. With no CharReplace and
          // RWLength 6, the text "AB" yields 41 42 03 03 03 03.
          bytes.Add(3);
        }
        return bytes.ToArray();
      }
      set
      {
        List<byte> bytes = new List<byte>();
        bytes.AddRange(value);
        // Longer arrays are truncated to RWLength; shorter ones are not padded.
        while (bytes.Count > this.RWLength)
        {
          bytes.RemoveAt(bytes.Count - 1);
        }
        m_ContentBytes = bytes.ToArray();
        UpdateTextBox();
      }
    }
    public string ContentString
    {
      get
      {
        return textBox_Data.Text;
      }

      set
      {
        if (value.Length > textBox_Data.MaxLength)
          textBox_Data.Text = value.Substring(0, textBox_Data.MaxLength);
        else textBox_Data.Text = value;
      }
    }

    /// <summary>
    /// Length of TEXT data
    /// </summary>
    public int RWLength
    {
      get
      {
        // int.Parse throws when the length box is empty or not a whole number, so an invalid entry
        // raises an exception here instead of returning this value.
        int result = int.MinValue;
        this.Dispatcher.Invoke(() =>
        {
          result = int.Parse(textBox_Length.Text);
        });
        return result;
      }
      set
      {
        this.Dispatcher.Invoke(() =>
        {
          textBox_Length.Text = value.ToString();
          // MaxLength allows one character per byte.
          textBox_Data.MaxLength = value;
        });
      }
    }

    public string Title
    {
      get
      {
        return textblock_Title.Text.ToString();
      }
      set { textblock_Title.Text = value; }
    }

    public event Control_RWdemo.HelperClasses.EventHandlers.DataControl_StartButtonPressedEventHandler StartReadButtonPressed;

    public event Control_RWdemo.HelperClasses.EventHandlers.DataControl_StartButtonPressedEventHandler StartWriteButtonPressed;

    public DataTypeEnum DataType_ToChangeViews = DataTypeEnum.NONE;

    public DataControl_Text()
    {
      InitializeComponent();
    }

    public DataControl_Text(String _title, int _length, Control_RWdemo.Settings.CharReplaceSettings _charReplace)
      : this()
    {
      this.Title = _title;
      // Writing the length box also raises TextBox_Length_TextChanged, which sets the same
      // MaxLength.
      this.RWLength = _length;
      this.CharReplace = _charReplace;
    }

    public void ExecuteButton_AddClickHandler(RoutedEventHandler _handlerRead, RoutedEventHandler _handlerWrite)
    {
      button_Read.Click += _handlerRead;
      button_Write.Click += _handlerWrite;
    }

    public void RemoveButton_AddClickHandler(RoutedEventHandler _handler)
    {
      buttonClose.Click += _handler;
    }

    private void ButtonClose_Click(object sender, RoutedEventArgs e)
    {
      // Remove this UI element from the pannel which holds it.
      (this.Parent as Panel).Children.Remove(this);
    }

    private void Button_Read_Click(object sender, RoutedEventArgs e)
    {
      SetRunning(true);
      try
      {
        if (StartReadButtonPressed != null)
          StartReadButtonPressed(this);
      }
      catch { }
    }

    private void Button_Write_Click(object sender, RoutedEventArgs e)
    {
      SetRunning(false);
      try
      {
        if (StartWriteButtonPressed != null)
          StartWriteButtonPressed(this);
      }
      catch { }
    }

    /// <summary>
    /// Set all inputbox and buttons to idle.
    /// </summary>
    public void SetIdle()
    {
      this.Dispatcher.Invoke(() =>
      {
        IsRunning = false;
        // The read and write buttons are enabled even for fixed fields; only the data box and
        // close button depend on the flag.
        button_Read.IsEnabled = true;
        button_Write.IsEnabled = true;
        if (!m_isFixedField)
        {
          textBox_Data.IsEnabled = true;
          buttonClose.IsEnabled = true;
        }
      });
    }

    /// <summary>
    /// Set input box and buttons to be in a 'running' state.
    /// The InputBox is readonly and the close button will be disabled. Then
    /// the R/W Thread runs the commands and return to the 'SetIdle()' mode.
    /// </summary>
    /// <param name="_clearDataTextBox">Set 'true' to clear the data input box, if needed</param>
    public void SetRunning(bool _clearDataTextBox)
    {
      this.Dispatcher.Invoke(() =>
      {
        IsRunning = true;
        textBox_Data.IsEnabled = false;
        buttonClose.IsEnabled = false;
        if (_clearDataTextBox)
          textBox_Data.Text = "";
        // The buttons stay enabled during a run, so another read or write can start before
        // SetIdle.
        button_Read.IsEnabled = true;
        button_Write.IsEnabled = true;
      });
    }

    void UpdateContentBytes()
    {
      this.Dispatcher.Invoke(() =>
      {
        m_ContentBytes = null;
        // Clearing first ensures a failed conversion does not leave the previous bytes in place.
        if (CharReplace != null)
          m_ContentBytes = CharReplace.GetBytesToWriteASCII(textBox_Data.Text);
        else m_ContentBytes = microsensys.DevTools.Converter.ASCII.ToByteArray(textBox_Data.Text);
      });
    }

    void UpdateTextBox()
    {
      // Nothing happens when no content has been assigned yet.
      if (m_ContentBytes != null)
      {
        this.Dispatcher.Invoke(() =>
        {
          try
          {
            String tempText;
            if (CharReplace != null)
              tempText = CharReplace.GetUiTextASCII(m_ContentBytes);
            else tempText = microsensys.DevTools.Converter.ASCII.FromByteArray(m_ContentBytes);
            // Trims the 0x00 and 0x03 fill bytes so padding is not shown as text.
            textBox_Data.Text = tempText.TrimEnd(new char[] { '\0', (char)3 });
          }
          catch { }
        });
        // update content bytes with the string from the text box (trailing \0 and 0x03 are trimmed)
        UpdateContentBytes();
      }
    }

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
    }

    /// <summary>
    /// Keeps MaxLength in sync while the user edits the length. Empty input is skipped, and a
    /// non-numeric entry throws inside the try, so MaxLength keeps its previous value in both
    /// cases.
    /// </summary>
    private void TextBox_Length_TextChanged(object sender, TextChangedEventArgs e)
    {
      try
      {
        string tempText = (sender as TextBox).Text;
        if (!string.IsNullOrEmpty(tempText))
        {
          int length = int.Parse(tempText);
          textBox_Data.MaxLength = length;
        }
      }
      catch { }
    }
  }
}
