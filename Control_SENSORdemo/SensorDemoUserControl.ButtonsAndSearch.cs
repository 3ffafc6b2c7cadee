/*
 * Drives a sensor-reader session from this control's buttons (start/pause, settings, clear and
 * antenna selection) by building lists of Command objects and handing each list to
 * m_IntControl.StartSendingCommands. StartSearchingForTELID builds the search list for the UHF
 * path or the other interface path, using an antenna bit mask read from the check boxes. The pause
 * branch of Button_Start_Click sends a list with no search command instead. CheckReaderInformation
 * vets m_ReaderInfo (script mode, frequency, firmware), unloads the control through ForceRemove
 * when a check fails, and sets up the antenna selector. FoundValue decodes incoming measurement
 * bytes into m_temporalControl and then clears that field, and the FindCustomControl methods look
 * up existing entries in panelScroll. Control access goes through Dispatcher.Invoke, which runs
 * the lambda on the UI thread and waits for it.
 */
using microsensys.DevTools;
using microsensys.DevTools.Communication.Protocols;
using iIDv4 = microsensys.DevTools.Communication.Protocols.iIDv4;
using iID3000Pro = microsensys.DevTools.Communication.Protocols.iID3000Pro;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Windows.Shell;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;
using Control_SENSORdemo.Settings;
using Control_SENSORdemo.SecondaryControls;
using Control_SENSORdemo.Commands;

using microsensys.DevTools.Converter;

using SharedClasses;
using microsensys.LogFiles;
using System.Numerics;
namespace Control_SENSORdemo
{
    /// <summary>
    /// Interaction logic for SensorDemoUserControl.xaml
    /// </summary>
    public partial class SensorDemoUserControl : UserControl
    {
        // Layout Button Settings_Click
        private void Button_Settings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Tracer.WriteLine("Settings [Mask] button pressed");

                // Pause around the dialog: a Tag of "Pause" means a search is running, so the run
                // is stopped and wasPaused makes the same toggle call restart it after the dialog.
                // This works only if Button_Start_Click, which branches on IsSearchEnabled and not
                // on the Tag, takes its pause branch here.
                bool wasPaused = false;
                if (((string)button_Start.Tag).CompareTo("Pause") == 0)
                {
                    Button_Start_Click(null, null);

                    wasPaused = true;
                    Tracer.WriteLine("Procedure paused from Settings button");
                }


                // The dialog opens with the current units preselected and is modal, so the
                // settings cannot change while it is open.
                SettingsWindow _dlg = new SettingsWindow(m_Settings.TemperatureUnit, m_Settings.PressureUnit);
                if (WindowOwner != null)
                    _dlg.Owner = WindowOwner;
                _dlg.ShowDialog();

                // DialogResult is a nullable bool, so a dialog closed without a result (null) is
                // treated the same as a cancel.
                if (_dlg.DialogResult == true)
                {
                    // When either unit changes, the panel is cleared before the new units are
                    // stored, so no earlier entries stay on screen next to entries in the new
                    // unit.
                    if (m_Settings.TemperatureUnit != _dlg.SelectedUnitTemp || m_Settings.PressureUnit != _dlg.SelectedUnitPress)
                    {
                        Button_Clear_Click(null, null);
                    }

                    // set new values:
                    m_Settings.TemperatureUnit = _dlg.SelectedUnitTemp;
                    m_Settings.PressureUnit = _dlg.SelectedUnitPress;
                }

                // Restart only if this handler paused the run, so a session that was already
                // stopped stays stopped.
                if (wasPaused)
                {
                    Button_Start_Click(null, null);
                    Tracer.WriteLine("Procedure re-started from Settings button");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so a failure in the dialog or the toggle never
                // reaches the WPF dispatcher. The message and the stack trace are written
                // separately.
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }


        // Layout Button Start_Click
        void Button_Start_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Toggle: while searching, this branch sends a stop list and switches the button
                // to show Play. Otherwise the else branch switches the button to show Pause and
                // starts the search. The Tag string is what Button_Settings_Click reads to detect
                // a running search.
                if (IsSearchEnabled == true)
                {
                    Tracer.WriteLine("Pause pressed");
                    List<Command> lst = new List<Command>();
                    // For an InterfaceType other than HF or UHF the list stays empty, and an empty
                    // list is still passed to StartSendingCommands.
                    switch (m_IntControl.ConnectionSettings.InterfaceType)
                    {
                        case (short)microsensys.DevTools.Communication.InterfaceControl.InterfaceType.HF:
                            {
                                lst.Add(new Command("Stopped by user", iID3000Pro.CMDs.Reader_ReadReaderID(m_IntControl.IsBTDevice)));
                                break;
                            }
                        case (short)microsensys.DevTools.Communication.InterfaceControl.InterfaceType.UHF:
                            {
                                // On UHF the RF state is switched off first, then the reader ID is
                                // read. The ErrorHandling argument on the RF command is (true,
                                // true), while the search commands elsewhere use (true, false).
                                lst.Add(new Command("Set RF State OFF", m_IntControl.getv4Command(0x10, iIDv4.Reader_CMDs.GetSetRFState, new byte[2] { 0x10, 0x00 }), null, new CommandInfo.ErrorHandling(true, true)));
                                lst.Add(new Command("Stopped by user", iIDv4.CMDs.Reader_ReadReaderID()));
                                break;
                            }
                    }
                    // This list holds no search command, so the pause amounts to sending commands
                    // that do not search.
                    m_IntControl.StartSendingCommands(lst);

                    button_Start.Tag = "Start";
                    button_Start.Content = FindResource("Play");
                    progressBar1.IsIndeterminate = false;

                    // Taskbar progress is optional: a null WindowTaskbarProgress is skipped, and
                    // any exception from it is swallowed so it cannot block the toggle.
                    try { if (WindowTaskbarProgress != null) WindowTaskbarProgress.ProgressState = TaskbarItemProgressState.None; } catch { }
                }
                else
                {
                    Tracer.WriteLine("Play pressed");
                    button_Start.Tag = "Pause";
                    button_Start.Content = FindResource("Pause");
                    progressBar1.IsIndeterminate = true;

                    try { if (WindowTaskbarProgress != null) WindowTaskbarProgress.ProgressState = TaskbarItemProgressState.Indeterminate; } catch { }

                    // Called after the Tag, icon and progress bar are switched, so the UI already
                    // shows the running state when the command list is sent.
                    StartSearchingForTELID();
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        // Layout Button CLEAR_Click
        void Button_Clear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes every entry from panelScroll, including the Control4Var items that
                // FindCustomControl_HF and FindCustomControl_UHF search. Later results therefore
                // cannot match an entry cleared here.
                panelScroll.Children.Clear();
                Tracer.WriteLine("All controls deleted");
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        private void ScrollViewerTELIDs_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                //hilight on scroll
                ColorAnimation myColorAnimation = new ColorAnimation()
                {
                    From = Colors.Gray,
                    To = Colors.Transparent,
                    Duration = new Duration(TimeSpan.FromSeconds(3))
                };
                // Fades the current control's background from gray to transparent over three
                // seconds. When no control is pending (m_temporalControl is null), the
                // null-conditional operator skips the animation.
                m_temporalControl?.Background.BeginAnimation(SolidColorBrush.ColorProperty, myColorAnimation);
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        private void CheckBox_Antenna_Checked(object sender, RoutedEventArgs e)
        {
            // Any change to an antenna box rebuilds and resends the whole search list, so the new
            // antenna mask takes effect right away.
            StartSearchingForTELID();
        }

        private void Button_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Only visible boxes are changed. Hidden boxes keep their state, and
            // CheckReaderInformation has already unchecked the boxes past the reader's antenna
            // count.
            if (this.checkBox_Ant1.Visibility == Visibility.Visible) this.checkBox_Ant1.IsChecked = true;
            if (this.checkBox_Ant2.Visibility == Visibility.Visible) this.checkBox_Ant2.IsChecked = true;
            if (this.checkBox_Ant3.Visibility == Visibility.Visible) this.checkBox_Ant3.IsChecked = true;
            if (this.checkBox_Ant4.Visibility == Visibility.Visible) this.checkBox_Ant4.IsChecked = true;
            if (this.checkBox_Ant5.Visibility == Visibility.Visible) this.checkBox_Ant5.IsChecked = true;
            if (this.checkBox_Ant6.Visibility == Visibility.Visible) this.checkBox_Ant6.IsChecked = true;
            if (this.checkBox_Ant7.Visibility == Visibility.Visible) this.checkBox_Ant7.IsChecked = true;
            if (this.checkBox_Ant8.Visibility == Visibility.Visible) this.checkBox_Ant8.IsChecked = true;
        }

        private void Button_UncheckAll_Click(object sender, RoutedEventArgs e)
        {
            // Same visibility rule as Button_SelectAll_Click. If every visible box is cleared,
            // StartSearchingForTELID builds an antenna mask of 0.
            if (this.checkBox_Ant1.Visibility == Visibility.Visible) this.checkBox_Ant1.IsChecked = false;
            if (this.checkBox_Ant2.Visibility == Visibility.Visible) this.checkBox_Ant2.IsChecked = false;
            if (this.checkBox_Ant3.Visibility == Visibility.Visible) this.checkBox_Ant3.IsChecked = false;
            if (this.checkBox_Ant4.Visibility == Visibility.Visible) this.checkBox_Ant4.IsChecked = false;
            if (this.checkBox_Ant5.Visibility == Visibility.Visible) this.checkBox_Ant5.IsChecked = false;
            if (this.checkBox_Ant6.Visibility == Visibility.Visible) this.checkBox_Ant6.IsChecked = false;
            if (this.checkBox_Ant7.Visibility == Visibility.Visible) this.checkBox_Ant7.IsChecked = false;
            if (this.checkBox_Ant8.Visibility == Visibility.Visible) this.checkBox_Ant8.IsChecked = false;
        }

        private void StartSearchingForTELID()
        {
            // Checked both here and again before sending, so a control that starts disposing while
            // the list is being built sends nothing.
            if (m_Disposing == true)
                return;

            byte antSelect;
            List<Command> lst = new List<Command>();

            //start procedure none iIDRC-version
            if (m_IntControl.ConnectionSettings.InterfaceType == (short)microsensys.DevTools.Communication.InterfaceControl.InterfaceType.UHF)
            {
                // Builds an antenna bit mask with one bit per check box, Ant1 = 0x01 up to Ant8 =
                // 0x80. For example, Ant1 and Ant3 checked give 0x01 | 0x04 = 0x05.
                if (m_ReaderInfo.HasMultipleAntenna == true)
                {
                    antSelect = 0;
                    // Invoke is synchronous, so antSelect is fully built before the code below
                    // reads it.
                    this.Dispatcher.Invoke(() =>
                    {
                        if (this.checkBox_Ant1.IsChecked.Value == true)
                            antSelect = (byte)(antSelect | 0x01);
                        if (this.checkBox_Ant2.IsChecked.Value == true)
                            antSelect = (byte)(antSelect | 0x02);
                        if (this.checkBox_Ant3.IsChecked.Value == true)
                            antSelect = (byte)(antSelect | 0x04);
                        if (this.checkBox_Ant4.IsChecked.Value == true)
                            antSelect = (byte)(antSelect | 0x08);
                        if (this.checkBox_Ant5.IsChecked.Value == true)
                            antSelect = (byte)(antSelect | 0x10);
                        if (this.checkBox_Ant6.IsChecked.Value == true)
                            antSelect = (byte)(antSelect | 0x20);
                        if (this.checkBox_Ant7.IsChecked.Value == true)
                            antSelect = (byte)(antSelect | 0x40);
                        if (this.checkBox_Ant8.IsChecked.Value == true)
                            antSelect = (byte)(antSelect | 0x80);
                    });

                    // For these networked reader types the mask is not sent as a command. It is
                    // stored in the low byte of RemotePCanAddr instead.
                    if (m_IntControl.ConnectionSettings.IsPCanReader ||
                        m_IntControl.ConnectionSettings.IsTcpReader ||
                        m_IntControl.ConnectionSettings.IsUdpReader)
                    {
                        // Set Antenna select
                        if ((m_IntControl.ConnectionSettings.RemotePCanAddr & 0xFF) != antSelect)
                        {
                            // Only the low byte is replaced. For example, 0x12345601 with
                            // antSelect 0x05 becomes 0x12345600 + 0x05 = 0x12345605. The upper
                            // three bytes are kept.
                            m_IntControl.ConnectionSettings.RemotePCanAddr = (m_IntControl.ConnectionSettings.RemotePCanAddr & 0xFFFFFF00) + antSelect;
                        }

                    }
                    else
                    {
                        // Put Antenna select command in the command list
                        if ((antSelect & 0x80) != 0)
                        {
                            // When the Ant8 bit (0x80) is set, the SelectAntenna parameter gets a
                            // third byte of 1. Otherwise only the SET byte and the mask are sent.
                            // The label prints the mask as two hex digits, for example 0x05.
                            lst.Add(new Command(string.Format("{0}0x{1:X2}", "select IND 0906 Antenna_", antSelect), m_IntControl.getv4Command(0x10, iIDv4.Reader_CMDs.SelectAntenna, new byte[3] { iIDv4.StdParams.SET_byte, antSelect, 1 })));
                        }
                        else
                        {
                            lst.Add(new Command(string.Format("{0}0x{1:X2}", "select IND 0906 Antenna_", antSelect), m_IntControl.getv4Command(0x10, iIDv4.Reader_CMDs.SelectAntenna, new byte[2] { iIDv4.StdParams.SET_byte, antSelect })));
                        }
                    }
                }


                // Inserted at index 0, so the reader-information query is sent before the antenna
                // select command added above, whichever antenna branch ran.
                lst.Insert(0, new Command("Reader-ID", m_IntControl.getv4Command(0x10, iIDv4.Reader_CMDs.GetReaderInformation, iIDv4.StdParams.GET)));

                if (IsSearchEnabled == true)
                {
                    //if RSSI is supported by reader
                    int _MaxWait = m_ReaderInfo.GetMaxReadEpcDuration_ms();
                    // The wait is at least 500 ms. A reader reporting 300 ms gets 500, and one
                    // reporting 800 ms keeps 800.
                    if (_MaxWait < 500)
                        _MaxWait = 500;
                    // The two search commands differ only in the last parameter byte (5 when RSSI
                    // is supported, 1 otherwise). Both use the same wait time and error handling.
                    if (m_ReaderInfo.IsUhfRssiSupported == true)
                        lst.Add(new Command("search for a TELID", m_IntControl.getv4Command(0x30, iIDv4.UHF_CMDs.ReadEPCCode, new byte[] { 9, 1, 5 }), new CommandInfo.MaxWaitTime(_MaxWait), new CommandInfo.ErrorHandling(true, false)));
                    else
                        lst.Add(new Command("search for a TELID", m_IntControl.getv4Command(0x30, iIDv4.UHF_CMDs.ReadEPCCode, new byte[] { 9, 1, 1 }), new CommandInfo.MaxWaitTime(_MaxWait), new CommandInfo.ErrorHandling(true, false)));
                }

            }
            else
            {
                //start procedure for iIDRC-version

                //add always readerID
                lst.Add(new Command("Reader-ID", m_IntControl.get3000Command(0xF6, null)));
                if (IsSearchEnabled == true)
                {
                    // On this path only the reader-ID query is sent when not searching. While
                    // searching, the search command follows it, and no MaxWaitTime is given
                    // (null).
                    lst.Add(new Command("search for a TELID", m_IntControl.get3000Command(SensorCommandBytes.get_iIDL_Sensor_CMD, SensorCommandBytes.get_iIDL_TELIDData_Param), null, new CommandInfo.ErrorHandling(true, false)));
                }
            }

            // Second disposal check. Because of the early return at the top, reaching this point
            // means disposal began while the list was being built.
            if (m_Disposing == false)
                m_IntControl.StartSendingCommands(lst);

            Tracer.WriteLine("StartSendingCommands searching procedure");
        }

        private void PerformStopScript()
        {
            // Stops the reader's script, then queries the antenna setting. The last two commands
            // carry only a label and no command bytes.
            List<Command> lst = new List<Command>
            {
              new Command("Stop SCRIPT", m_IntControl.getv4Command(0x10, iIDv4.Reader_CMDs.StopScript, iIDv4.StdParams.SET), null, new CommandInfo.ErrorHandling(true, true)),
              new Command("get Antenna Info", m_IntControl.getv4Command(0x10, iIDv4.Reader_CMDs.SelectAntenna, iIDv4.StdParams.GET), null, new CommandInfo.ErrorHandling(true, true)),
              new Command("reader Detected"),
              new Command("start searching")
            };

            m_IntControl.StartSendingCommands(lst);
        }



        bool CheckReaderInformation()
        {
            // result is never set to true, so every early return below yields false. Only a full
            // pass through all checks returns true.
            bool result = false;

            // In SPC mode this method always returns false. On No the control is removed through
            // ForceRemove. On Yes PerformStopScript is queued. The return inside the lambda leaves
            // only the lambda, not this method.
            if (this.m_ReaderInfo.IsSpcMode == true)
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (MessageBox.Show(WindowOwner, "Reader is configured in SPC Mode.\nIf the script is running, do you wish to temporary stop the script execution and continue using the iID® DEMOsoft?",
                                                   "Warning",
                                                   MessageBoxButton.YesNo,
                                                   MessageBoxImage.Warning) == MessageBoxResult.No)
                    {
                        Tracer.WriteLine("Reader is configured in SPC mode. Unload control");

                        // ForceRemove may have no subscribers (null-conditional), and exceptions
                        // from its handlers are swallowed.
                        try { ForceRemove?.Invoke(this); }
                        catch { }
                        return;
                    }
                    else
                    {
                        Tracer.WriteLine("Reader is configured in SPC mode. Stop Script");
                        // perform StopScript-Routine
                        PerformStopScript();

                    }

                });
                return result;
            }

            // A frequency mismatch is fatal only when saved connection settings exist. Without
            // them, the interface type is switched to the first one the reader supports and the
            // checks continue.
            if (m_ReaderInfo.IsFrequencyOk == false)
            {
                if (ReaderConnectionSettings.ExistReaderConnectionSettings() == true)
                {
                    Tracer.WriteLine("Configured frequency is not supported by Reader. Unload control");
                    this.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(WindowOwner, "Selected Frequency is not supported.\nPlease check reader iID®CONNECTIONtool parameters", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        try { ForceRemove?.Invoke(this); }
                        catch { }
                        return;
                    });
                    return result;
                }
                else
                {
                    // This overwrites ConnectionSettings.InterfaceType, which
                    // StartSearchingForTELID and Button_Start_Click read later to choose the UHF
                    // or HF command set.
                    m_IntControl.ConnectionSettings.InterfaceType = (short)m_ReaderInfo.GetFirstSupportedInterfaceType();
                }
            }




            // check FW Version
            switch ((uint)m_ReaderInfo.FwConfig)
            {
                case 0x98:
                    // iID®ISOStampLR

                    if (m_ReaderInfo.FwIndex < 3)
                    {
                        // Readers with this FwConfig value and a FwIndex of 0 to 2 are rejected. A
                        // FwIndex of 3 or more passes.
                        Tracer.WriteLine("FW Version not supported. Unload control");
                        this.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(WindowOwner, "The FW Version of your reader is too old for this functionality.\n\n" +
                                                           "Please, check for a FW Update (using our iID® Interface Configuration Tool) or contact with Example Devices Inc. Support Team",
                                                           "RFID Reader not supported",
                                                           MessageBoxButton.OK,
                                                           MessageBoxImage.Error);

                            try { ForceRemove?.Invoke(this); }
                            catch { }


                        });
                        return result;
                    }
                    break;

                case 0xF1:
                    // iID®ISC.M02.usb → min FW Version 01.00.11 needed
                    if (m_ReaderInfo.FwIndex <= 0 && m_ReaderInfo.FwBuild < 11)
                    {

                        // Rejection needs both FwIndex ≤ 0 and FwBuild < 11. For example, index 0
                        // with build 10 is rejected, index 0 with build 11 passes, and index 1
                        // with build 5 passes. The log writes config, index and build as
                        // dot-separated hex bytes.
                        Tracer.WriteLine("FW Version not supported. Unload control");
                        Tracer.WriteLine("FW Version: " + HEXString.FromByteArray(new byte[]
                            {
                                        (byte)m_ReaderInfo.FwConfig,
                                        (byte)m_ReaderInfo.FwIndex,
                                        (byte)m_ReaderInfo.FwBuild
                            }, "."));

                        this.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(WindowOwner, "The FW Version of your reader is too old for this functionality.\n\n" +
                                                        "Please, check for a FW Update (using our iID® Interface Configuration Tool) or contact with Example Devices Inc. Support Team",
                                                        "RFID Reader not supported",
                                                        MessageBoxButton.OK,
                                                        MessageBoxImage.Error);

                            try { ForceRemove?.Invoke(this); }
                            catch { }

                        });
                        return result;
                    }


                    break;

            }



            // Reached only when every check passed. The reader ID is shown and kept in the Tag,
            // and the antenna selector is sized to the reader.
            this.Dispatcher.Invoke(() =>
            {
                // Set ID Number
                labelReaderID.Content = string.Format("{0}", m_ReaderInfo.IdNumber);
                labelReaderID.Tag = m_ReaderInfo.IdNumber;


                // Check Multiple Antenna
                if (m_ReaderInfo.HasMultipleAntenna == true)
                {
                    // Check Num of Antenna
                    int _num = m_ReaderInfo.NumberOfSupportedAntenna;
                    // A negative NumberOfSupportedAntenna means the count is unknown, and the
                    // reader's DefaultNumAntenna is used instead.
                    if (_num < 0)
                        _num = m_ReaderInfo.DefaultNumAntenna;

                    // Layout -> Show multi-antenna selector
                    if (_num > 1)
                    {
                        // With a count of 1 or less, this block is skipped, so Ant1, Ant2 and both
                        // bulk buttons keep their current visibility.
                        label_Antennas.Visibility = Visibility.Visible;
                        checkBox_Ant1.Visibility = Visibility.Visible;
                        checkBox_Ant2.Visibility = Visibility.Visible;
                        button_SelectAll.Visibility = Visibility.Visible;
                        button_UncheckAll.Visibility = Visibility.Visible;
                    }

                    // Boxes past the antenna count are unchecked rather than hidden, so their bits
                    // stay out of the mask in StartSearchingForTELID. For example, with 3 antennas
                    // Ant1–Ant3 are visible and Ant4–Ant8 are unchecked.
                    if (_num > 2)
                        checkBox_Ant3.Visibility = Visibility.Visible;
                    else
                        checkBox_Ant3.IsChecked = false;
                    if (_num > 3)
                        checkBox_Ant4.Visibility = Visibility.Visible;
                    else
                        checkBox_Ant4.IsChecked = false;
                    if (_num > 4)
                        checkBox_Ant5.Visibility = Visibility.Visible;
                    else
                        checkBox_Ant5.IsChecked = false;
                    if (_num > 5)
                        checkBox_Ant6.Visibility = Visibility.Visible;
                    else
                        checkBox_Ant6.IsChecked = false;
                    if (_num > 6)
                        checkBox_Ant7.Visibility = Visibility.Visible;
                    else
                        checkBox_Ant7.IsChecked = false;
                    if (_num > 7)
                        checkBox_Ant8.Visibility = Visibility.Visible;
                    else
                        checkBox_Ant8.IsChecked = false;
                }
            });
            return true;
        }

        /// <summary>
        /// Find Control4Var by comparing the TELID serial number.
        /// Returns first found Control4Var wich has same uID. Returns null if not found.
        /// </summary>
        /// <param name="_uid">HF TELID UID</param>
        Control4Var FindCustomControl_HF(Byte[] _uid)
        {
            // A UID under 4 bytes throws instead of returning null, so callers must handle the
            // exception.
            if (_uid.Length < 4) // TELID has at least 32bit, 4Byte
                throw new Exception("uid length error");

            // The UID is reduced to a uint and compared as a decimal string against each entry's
            // SerialNumber.
            uint telidSN = GetTELID_ID(_uid);

            List<Control4Var> controlList = new List<Control4Var>();
            Control4Var _found = null;

            // panelScroll children may only be read on the UI thread. Invoke blocks until the
            // lambda finishes, so _found is set before it is returned.
            this.Dispatcher.Invoke(() => { //dispatch to ballon container

                for (int i = 0; i < panelScroll.Children.Count; i++)
                {
                    Control4Var element = panelScroll.Children[i] as Control4Var;
                    if (element != null)
                    {
                        controlList.Add(element);
                    }
                }



                // List.Find returns the first match or null, so if two entries share a serial
                // number, the one earlier in panelScroll wins.
                _found = controlList.Find(x => x.SerialNumber == telidSN.ToString());

            });

            return _found;
        }


        /// <summary>
        /// Find Control4Var by comparing the TELID serial number.
        /// Returns first found Control4Var wich has same uID. Returns null if not found.
        /// </summary>
        Control4Var FindCustomControl_UHF(char _pg, char _pc, char _pv, String _serNum)
        {

            List<Control4Var> controlList = new List<Control4Var>();
            Control4Var _found = null;

            this.Dispatcher.Invoke(() => { //dispatch to ballon container

                for (int i = 0; i < panelScroll.Children.Count; i++)
                {
                    Control4Var element = panelScroll.Children[i] as Control4Var;
                    if (element != null)
                    {
                        controlList.Add(element);
                    }
                }

                // Narrows the candidates in stages: entries with product info, then matching
                // group, code and version. The method returns null as soon as a stage leaves
                // nothing.
                if (controlList.Count == 0) return;

                controlList = controlList.FindAll(x=>x.TELID_DIN_ProductInfo!=null);
                if (controlList == null) return;
                if (controlList.Count == 0) return;

                controlList = controlList.FindAll(x => x.TELID_DIN_ProductInfo.ProductGroup == _pg);
                if (controlList == null) return;
                if (controlList.Count == 0) return;

                controlList = controlList.FindAll(x => x.TELID_DIN_ProductInfo.ProductCode == _pc);
                if (controlList == null) return;
                if (controlList.Count == 0) return;

                controlList = controlList.FindAll(x => x.TELID_DIN_ProductInfo.ProductVersion == _pv);
                if (controlList == null) return;
                if (controlList.Count == 0) return;
                // The serial number is compared only after group, code and version matched, so the
                // same serial under another product group is not a match.
                if (controlList != null) _found = controlList.Find(x => x.SerialNumber == _serNum);

            });

            return _found;
        }

        void FoundValue(byte[] _valueArray)
        {
            // Reads Length before the try block, so a null array throws here and is not caught
            // below.
            Tracer.WriteLine(String.Format("FoundValue. Length: {0}", _valueArray.Length));

            try
            {

                if (m_temporalControl != null)
                {
                    // Only runs when a target control is pending. Otherwise the bytes are dropped.
                    // The first byte selects the decoder. An empty array throws here, and the
                    // catch below logs it.
                    switch (_valueArray[0])
                    {
                        // These type codes, and any code not listed in this switch, add no
                        // measurement, but m_temporalControl is still cleared at the end.
                        case 0x02: case 0x06: case 0x07:
                            break;


                        case 0x00:
                            //IO Sensor
                            //Switch Sensor
                            Tracer.WriteLine("IO Sensor");
                            if (_valueArray.Length < 3) Tracer.WriteLine("NOT ENOUGH BYTES RECEIVED!");
                            {
                                m_temporalControl.AddNewSensorMeasurement(GetSensor_0(_valueArray), MeasurementResult.ResultState.OK, m_beepEnabled);
                                StartValueLEDStoryboard();


                            }
                            break;

                        case 0x01:
                            //TEMP Sensor
                            //2 Bytes: Temp 
                            Tracer.WriteLine("TEMP Sensor");
                            {
                                m_temporalControl.AddNewSensorMeasurement(GetSensor_1(_valueArray), MeasurementResult.ResultState.OK, m_beepEnabled);


                                StartValueLEDStoryboard();
                            }
                            break;

                        case 0x03:
                            //Humidity Sensor
                            //2 Bytes: Humidity 
                            Tracer.WriteLine("HUMID (%) Sensor");
                            {

                                m_temporalControl.AddNewSensorMeasurement(GetSensor_3(_valueArray), MeasurementResult.ResultState.OK, m_beepEnabled);
                                StartValueLEDStoryboard();
                            }
                            break;

                        case 0x04:
                            //PRESSURE Sensor
                            //2 Bytes: Pressure
                            Tracer.WriteLine("PRESSURE Sensor");
                            {
                                // Pressure, multi-sensor (0x09) and 0x80 decoders also take the
                                // target control's Calibration. The other decoders use only the
                                // raw bytes.
                                m_temporalControl.AddNewSensorMeasurement(GetSensor_4(m_temporalControl.Calibration, _valueArray), MeasurementResult.ResultState.OK, m_beepEnabled);

                                StartValueLEDStoryboard();
                            }
                            break;

                        case 0x05:
                            // ADC Sensor
                            //1Byte: ADC Value
                            Tracer.WriteLine("ADC Sensor");
                            {
                                m_temporalControl.AddNewSensorMeasurement(GetSensor_5(_valueArray), MeasurementResult.ResultState.OK, m_beepEnabled);
                                StartValueLEDStoryboard();
                            }
                            break;

                        case 0x08:
                            // Vibration / Inclination Sensor
                            Tracer.WriteLine("Vibration/Inclination Sensor");
                            {
                                m_temporalControl.AddNewSensorMeasurement(GetSensor_8(_valueArray), MeasurementResult.ResultState.OK, m_beepEnabled);
                                StartValueLEDStoryboard();
                            }
                            break;

                        case 0x09:
                            //MULTI Sensor
                            // 1Byte: Switch (bit encoded)
                            // 2Byte: Voltage
                            // 2Byte: Internal Temperature (inside Chip)
                            // 2Byte: Humidity
                            // 2Byte: Pressure
                            Tracer.WriteLine("Multi Sensor");
                            {
                                m_temporalControl.AddNewSensorMeasurement(GetSensor_9(m_temporalControl.Calibration, _valueArray), MeasurementResult.ResultState.OK, m_beepEnabled);
                                StartValueLEDStoryboard();
                            }
                            break;

                        case 0x80:
                            Tracer.WriteLine("Vibration/Inclination Sensor");
                            {
                                m_temporalControl.AddNewSensorMeasurement(GetSensor_BME280(m_temporalControl.Calibration, _valueArray), MeasurementResult.ResultState.OK, m_beepEnabled);
                                StartValueLEDStoryboard();
                            }
                            break;

                        case 0xA0:
                            Tracer.WriteLine("TELID200.m sensor. Type and units encoded in data");
                            {
                                // This type goes through AddNewSensorMeasurements, the plural
                                // form, with what GetSensor_A0 returns. Every other case adds one
                                // measurement per call.
                                m_temporalControl.AddNewSensorMeasurements(GetSensor_A0(_valueArray), MeasurementResult.ResultState.OK, m_beepEnabled);
                                StartValueLEDStoryboard();
                            }
                            break;
                    }


                }



            }
            catch (Exception ex)
            {
                // Logs the full payload as space-separated hex bytes, then the exception, so a bad
                // frame can be matched to the error.
                Tracer.WriteLine(String.Format("FoundValue. {0}", HEXString.FromByteArray(_valueArray, " ")));
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }

            // Cleared on every path, including errors and unknown types, so each pending control
            // receives at most one FoundValue call.
            m_temporalControl = null;
        }

    }
}
