/*
 * A WPF user control that shows a fixed block of tag memory as space-separated hex bytes and lets
 * the user start a read or a write for it. RWFrom, RWLength and RWTo store the address range and
 * show it in labels, and RWLength also caps the text box length. ContentBytes converts between the
 * text box and a byte array: setting it truncates to RWLength and writes hex text, and reading it
 * parses the current text and pads with zeros. The Read and Write buttons put the control into the
 * running state and raise the start events, and SetIdle returns it to the idle state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using microsensys.DevTools.DataStructures;
using Control_RWdemo.HelperClasses;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Control_RWdemo.SecondaryControls
{
  /// <summary>
  /// Interaktionslogik für DataControl_Hex.xaml
  /// </summary>
  public partial class DataControl_Hex : UserControl, IDataControl
  {
    private bool m_isFixedField;
    /// <summary>
    /// "true" if the field cannot be changed, "false" if it can be changed.
    /// </summary>
    public bool IsFixedField
    {
      get { return m_isFixedField; }
      set
      {
        // Only the text box and the read and write buttons follow this flag; the close button is
        // left as it is.
        m_isFixedField = value;
        if (m_isFixedField == true)
        {
          textBox_Data.IsEnabled = false;
          button_Read.IsEnabled = false;
          button_Write.IsEnabled = false;
        }
        else
        {
          textBox_Data.IsEnabled = true;
          button_Read.IsEnabled = true;
          button_Write.IsEnabled = true;
        }
      }
    }

    private bool m_isRunning;
    public bool IsRunning
    {
      get { return m_isRunning; }
      set
      {
        // Acting only on a real change keeps repeated calls from restarting the "sb" storyboard.
        if (value != m_isRunning)
        {
          m_isRunning = value;
          // Runs on the UI thread so the state can be changed from a thread other than the one
          // that owns the control.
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
              // After the storyboard is stopped the control is left with a transparent background.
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
        // The text box is parsed again on every read, so the result reflects what the user typed
        // rather than the last value assigned.
        UpdateContentBytes();
        List<byte> bytes = new List<byte>();
        bytes.AddRange(m_ContentBytes);
        // Pads up to RWLength with 0x00, so with RWLength 8 the text "01 02" yields 01 02 00 00 00
        // 00 00 00; a longer result is not cut here.
        while (bytes.Count < RWLength)
        {
          bytes.Add(0);
        }
        return bytes.ToArray();
      }
      set
      {
        List<byte> bytes = new List<byte>();
        bytes.AddRange(value);
        // Longer arrays are truncated to RWLength; shorter ones are kept without padding.
        while (bytes.Count > RWLength)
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
        // Text longer than the box allows is cut to MaxLength instead of being rejected.
        if (value.Length > textBox_Data.MaxLength)
          textBox_Data.Text = value.Substring(0, textBox_Data.MaxLength);
        else textBox_Data.Text = value;
      }
    }

    private int m_RWFrom;
    /// <summary>
    /// UII offset address
    /// </summary>
    public int RWFrom
    {
      get { return m_RWFrom; }
      set
      {
        m_RWFrom = value;
        label_From.Content = String.Format("{0}", value);
      }
    }

    private int m_RWLength;
    /// <summary>
    /// Length of HEX data
    /// </summary>
    public int RWLength
    {
      get { return m_RWLength; }
      set
      {
        m_RWLength = value;
        label_Length.Content = String.Format("{0} Bytes", value);
        // Each byte needs two hex digits plus one separating space, except the last, so 8 bytes
        // allow 8 * 3 - 1 = 23 characters.
        textBox_Data.MaxLength = (value * 3) - 1;
      }
    }

    private int m_RWTo;
    /// <summary>
    /// UII address limit (will be calculated automaticly)
    /// </summary>
    public int RWTo
    {
      get { return m_RWTo; }
      set
      {
        m_RWTo = value;
        label_To.Content = String.Format("{0}", value);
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

    public DataControl_Hex()
    {
      InitializeComponent();

      RWFrom = 0;
      RWLength = 8;
      // RWTo is the inclusive last address, so the defaults From 0 and Length 8 give To 7.
      RWTo = RWFrom + RWLength - 1;
    }

    public DataControl_Hex(String _title, int _from, int _length)
      : this()
    {
      Title = _title;
      RWFrom = _from;
      RWLength = _length;
      // RWTo is derived from the new range again because the chained constructor computed it for
      // the default range.
      RWTo = RWFrom + RWLength - 1;
    }

    /// <summary>
    /// These subscribers are added on top of any existing ones; each call adds them again, so a
    /// repeated call makes them run more than once per click.
    /// </summary>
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
      // Reading clears the data box first so the result replaces the old text; exceptions thrown
      // by subscribers are swallowed and the control stays running until SetIdle is called.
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
      // Writing keeps the text because it holds the data to be written.
      SetRunning(false);
      try
      {
        if (StartWriteButtonPressed != null)
          StartWriteButtonPressed(this);
      }
      catch { }
    }

    /// <summary>
    /// Set all inputbox and button to idle.
    /// </summary>
    public void SetIdle()
    {
      this.Dispatcher.Invoke(() =>
      {
        IsRunning = false;
        // For a fixed field nothing is re-enabled, including the close button.
        if (!m_isFixedField)
        {
          buttonClose.IsEnabled = true;
          textBox_Data.IsEnabled = true;
          button_Read.IsEnabled = true;
          button_Write.IsEnabled = true;
        }
      });
    }

    /// <summary>
    /// Set input box and buttons to be in a 'running' state.
    /// The InputBox are readonly and the buttons will be disabled. Then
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
        button_Read.IsEnabled = false;
        button_Write.IsEnabled = false;
      });
    }

    void UpdateContentBytes()
    {
      this.Dispatcher.Invoke(() =>
      {
        // The old array is dropped before parsing, so nothing of the previous content survives.
        m_ContentBytes = null;
        m_ContentBytes = microsensys.DevTools.Converter.HEXString.ToByteArray(textBox_Data.Text);
      });
    }

    void UpdateTextBox()
    {
      this.Dispatcher.Invoke(() =>
      {
        if (m_ContentBytes != null)
        {
          try
          {
            // Uses the same " " separator that the MaxLength formula counts on; if conversion
            // throws, the text box keeps its old text.
            textBox_Data.Text = microsensys.DevTools.Converter.HEXString.FromByteArray(m_ContentBytes, " ");
          }
          catch { }
        }
      });
    }

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {

    }
  }
}
