/*
 * A dialog that parses a tag search response into a list of tag IDs and returns the one the user
 * picks. The constructor handles three byte layouts: one without antenna information, and two with
 * antenna groups, either with or without PC parsing. m_EpcList, and m_AntennaList when present,
 * stay index-aligned with the list box items. Confirming copies the chosen entry into the public
 * fields and sets DialogResult to true, so callers read those fields only after that.
 */
using microsensys.DevTools.Converter;
using microsensys.DevTools.DataStructures;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Control_RWdemo.SecondaryWindows
{
  /// <summary>
  /// Interaction logic for EpcSelectWindow.xaml
  /// </summary>
  public partial class EpcSelectWindow : Window
  {
    public byte[] SelectedUII;
    public string SelectedUIIstr;
    /// <summary>
    /// Stays Int32.MaxValue when the response carried no antenna information.
    /// </summary>
    public int AntennaToSelect;

    List<byte[]> m_EpcList;
    List<byte> m_AntennaList;

    public EpcSelectWindow(byte[] _searchEPCresponse, bool _withAntenna, bool _withPC, bool _hasMultipleAntenna)
    {
      InitializeComponent();

      m_EpcList = new List<byte[]>();
      List<byte> newEpc = new List<byte>();
      
      // not from multi ant reader
      int curByte = 0, readByteIndex = 0, i, y;
      // The layout without antenna is [count] then [len][bytes] per tag, so 02 02 AA BB 01 CC
      // yields the entries AA BB and CC.
      if (!_withAntenna)
      {
        readByteIndex = 1;
        for (i = 0; i < _searchEPCresponse[0]; i++)
        {
          newEpc.Clear();
          curByte = _searchEPCresponse[readByteIndex];
          for (y = 0; y < curByte; y++)
          {
            readByteIndex++;
            newEpc.Add(_searchEPCresponse[readByteIndex]);
          }
          m_EpcList.Add(newEpc.ToArray());
          listBox1.Items.Add(microsensys.DevTools.Converter.HEXString.FromByteArray(newEpc.ToArray(), " "));
          readByteIndex++;
        }
        return;
      }

      m_AntennaList = new List<byte>();
      byte antenna = 0;
      byte numEpc = 0;
      List<byte> searchEPCresponse = new List<byte>();
      searchEPCresponse.AddRange(_searchEPCresponse);
      // The first byte is dropped. The rest is repeated [antenna][numEpc] groups, each followed by
      // numEpc blocks of [len][bytes], and the loop runs until every byte is consumed.
      searchEPCresponse.RemoveAt(0);
      if (_withPC)
      {
        while (searchEPCresponse.Count > 0)
        {
          antenna = searchEPCresponse[0];
          searchEPCresponse.RemoveAt(0);
          numEpc = searchEPCresponse[0];
          searchEPCresponse.RemoveAt(0);
          for (i = 0; i < numEpc; i++)
          {
            newEpc.Clear();
            curByte = searchEPCresponse[0];
            searchEPCresponse.RemoveAt(0);
            newEpc.AddRange(searchEPCresponse.GetRange(0, curByte));
            searchEPCresponse.RemoveRange(0, curByte);
            m_AntennaList.Add(antenna);

            // The stored bytes and list text come from UHF_TagUII's GetUIIBytes and default text
            // representation, not from the raw block.
            UHF_TagUII newEPC_UII = new UHF_TagUII(newEpc.ToArray());
            m_EpcList.Add(newEPC_UII.GetUIIBytes());
            String tempString = newEPC_UII.GetDefaultTextRepresentation();

            // The "{AntN} " prefix is shown only for multi-antenna readers; button_OK_Click strips
            // it again.
            if (!_hasMultipleAntenna)
              listBox1.Items.Add(tempString);
            else listBox1.Items.Add("{" + String.Format("Ant{0}", antenna) + "} " + tempString);
          }
        }
      }
      else
      {
        while (searchEPCresponse.Count > 0)
        {
          antenna = searchEPCresponse[0];
          searchEPCresponse.RemoveAt(0);
          numEpc = searchEPCresponse[0];
          searchEPCresponse.RemoveAt(0);
          for (i = 0; i < numEpc; i++)
          {
            newEpc.Clear();
            curByte = searchEPCresponse[0];
            searchEPCresponse.RemoveAt(0);
            newEpc.AddRange(searchEPCresponse.GetRange(0, curByte));
            searchEPCresponse.RemoveRange(0, curByte);
            m_AntennaList.Add(antenna);
            m_EpcList.Add(newEpc.ToArray());

            if (!_hasMultipleAntenna)
              listBox1.Items.Add(microsensys.DevTools.Converter.HEXString.FromByteArray(newEpc.ToArray(), " "));
            else listBox1.Items.Add("{" + String.Format("Ant{0}", antenna) + "} " + microsensys.DevTools.Converter.HEXString.FromByteArray(newEpc.ToArray(), " "));
          }
        }
      }
    }

    private void button_OK_Click(object sender, RoutedEventArgs e)
    {
      // With no selection nothing happens and the window stays open.
      if (listBox1.SelectedIndex >= 0)
      {
        SelectedUII = m_EpcList[listBox1.SelectedIndex];
        SelectedUIIstr = listBox1.SelectedItem.ToString();
        int posRbracket = SelectedUIIstr.IndexOf('}');
        // Skips the brace and the following space, so "{Ant2} AA BB" has '}' at index 5 and
        // becomes "AA BB".
        if (posRbracket > 0) SelectedUIIstr = SelectedUIIstr.Substring(posRbracket + 2);
        AntennaToSelect = Int32.MaxValue;
        // The antenna is looked up only when antenna data exists for that index.
        if (m_AntennaList != null && m_AntennaList.Count > 0 && listBox1.SelectedIndex < m_AntennaList.Count) AntennaToSelect = m_AntennaList[listBox1.SelectedIndex];
        this.DialogResult = true;
        this.Close();
      }
    }

    private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
    {
      // Escape closes the window without setting DialogResult, so the selection fields are not
      // filled.
      if (e.Key == Key.Escape)
        this.Close();
      if (e.Key == Key.Return)
        this.button_OK_Click(null, null);
    }

    private void listBox1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // A double-click confirms the selection, just as OK and Return do.
      this.button_OK_Click(null, null);
    }
  }
}
