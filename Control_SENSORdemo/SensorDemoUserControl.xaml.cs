/*
 * Hosts a reader demo panel: once loaded, it restores antenna and beep choices, opens the reader
 * port through an InterfaceControl and starts its communication thread. That thread reports the
 * reader through ReaderInformationChanged, which queues a fixed series of reader queries followed
 * by two name-only commands. Before each command is sent, PreCommandExecute may rebuild its bytes,
 * splicing the two RN16 bytes into sensor-tag commands. Unloaded first sets m_Disposing so no new
 * detection queries are queued, then sends field-off, auto-off restore and DISPOSE commands and
 * writes both settings stores back. Unloaded relies on m_IntControl, m_ReaderInfo and m_Settings,
 * which are all created in Loaded.
 */
using microsensys.DevTools;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Communication.Protocols;
using microsensys.DevTools.Communication.Protocols.iID3000Pro;
using microsensys.DevTools.Communication.Protocols.iIDv4;
using static microsensys.DevTools.Serializer.XML;
using SharedControls.HelperWindows;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Control_SENSORdemo.Commands;
using Control_SENSORdemo.Help;
using Control_SENSORdemo.SecondaryControls;
using Control_SENSORdemo.Settings;
using SharedClasses;
using SharedClasses.Settings;

namespace Control_SENSORdemo
{
    /// <summary>
    /// Interaction logic for the sensor demo control
    /// </summary>
    public partial class SensorDemoUserControl : UserControl
    {
        #region Event Args
        /// <summary>
        /// Raised from UserControl_Loaded only when the reader port cannot be opened; any exception
        /// thrown by a subscriber is caught and ignored there.
        /// </summary>
        public event ForceRemoveEventHandler ForceRemove;
        #endregion

        /// <summary>
        /// Created in UserControl_Loaded from the loaded or default connection settings; every
        /// command to the reader, including the shutdown list in UserControl_Unloaded, goes through
        /// it.
        /// </summary>
        private InterfaceControl m_IntControl;
        private bool m_repeatedErrors;

        /// <summary>
        /// Supplies T201_LED_State to PreCommandExecute; while it is null, the LED command is sent
        /// with the bytes it was built with.
        /// </summary>
        private Control4Var m_temporalControl;

        /// <summary>
        /// Read from and written back to the shared DEMOsoft settings, so the choice carries over
        /// between runs.
        /// </summary>
        private bool m_beepEnabled = false;
        /// <summary>
        /// Created in UserControl_Loaded and filled by SetReaderIdInfo on detection; its
        /// AutoOffValue is what UserControl_Unloaded sends back to the reader.
        /// </summary>
        private ReaderInfo m_ReaderInfo;
        private bool m_UhfAutoOffPerformed = false;

        private int m_failWrongStateCounter = 0;

        /// <summary>
        /// StringVersion for the Form
        /// </summary>
        public string StringVersion { get { return "v" + 1 + "."
                                                   + 1 + "."
                                                   + 7;
        } }

        /// <summary>
        /// StringVersion without an instance, for the launcher's About window
        /// </summary>
        public static string StaticStringVersion { get { return "v1.1.7"; } }

        /// <summary>
        /// returns true if the tag of the start button is "Pause",
        /// otherwise return false
        /// </summary>
        private bool IsSearchEnabled
        {
            get
            {
                bool ret = false;
                // Dispatcher.Invoke runs the read synchronously on the UI thread, so the getter
                // can also be called from a non-UI thread; the result is true exactly while the
                // start button's Tag is "Pause".
                this.Dispatcher.Invoke(() => { ret = ((string)button_Start.Tag).CompareTo("Pause") == 0; });

                return ret;
            }
        }

        /// <summary>
        /// flag to know if the process of closing windows has started,
        /// and any further showing of child windows should be avoided.
        /// </summary>
        public volatile bool m_Disposing;

        /// <summary>
        /// flag to know if the Dispose method was called, to avoid repeating
        /// closing events when the MainWindow closes.
        /// </summary>
        public volatile bool IsDisposed;

        /// <summary>
        /// Saves the Window owner for the control, in case the
        /// control loads before the form become active.
        /// This is needed to launch messages and bindings
        /// </summary>
        public Window WindowOwner;

        /// <summary>
        /// Control for the TaskBar in Windows7/Windows8
        /// </summary>
        public System.Windows.Shell.TaskbarItemInfo WindowTaskbarProgress;

        #region Class and Subclass WindowHelp
        /// <summary>
        /// Closed in UserControl_Unloaded if it is still open.
        /// </summary>
        WindowHelp m_helpWindow;
        /// <summary>
        /// Shown in UserControl_Loaded once the port opens, and closed in UserControl_Unloaded if
        /// it is still open.
        /// </summary>
        private DetectingReaderWindow m_detectingWindow;
        #endregion

        /// <summary>
        /// Loaded from and saved to the SENSORdemo path; unlike the global DEMOsoft settings, it is
        /// saved as the same instance that was loaded.
        /// </summary>
        private SensorDemoSettings m_Settings;

        /// <summary>
        /// The two bytes PreCommandExecute splices into sensor-tag commands, with the high byte at
        /// index 0, since they are combined as RN16[0]*256+RN16[1]. readonly fixes only the array
        /// reference, so the contents can still change.
        /// </summary>
        private readonly byte[] RN16 = new byte[2];

        /// <summary>
        /// Class constructor
        /// </summary>
        public SensorDemoUserControl()
        {
            // Creates the named controls from the markup, so it must run before button_Start or
            // any checkbox is touched.
            InitializeComponent();

            // "Pause" is the value IsSearchEnabled tests, so the control starts with
            // IsSearchEnabled true.
            button_Start.Tag = "Pause";

            // ReaderID que se mostrará por defecto
            labelReaderID.Tag = -10;

            // All Controls directly related to the Settings are hidden until a check for HF/UHF reader is done
            label_Antennas.Visibility = Visibility.Hidden;
            // Collapsed rather than Hidden, so the antenna checkboxes and buttons take no layout
            // space until shown, while the label keeps its place.
            checkBox_Ant1.Visibility = Visibility.Collapsed;
            checkBox_Ant2.Visibility = Visibility.Collapsed;
            checkBox_Ant3.Visibility = Visibility.Collapsed;
            checkBox_Ant4.Visibility = Visibility.Collapsed;
            checkBox_Ant5.Visibility = Visibility.Collapsed;
            checkBox_Ant6.Visibility = Visibility.Collapsed;
            checkBox_Ant7.Visibility = Visibility.Collapsed;
            checkBox_Ant8.Visibility = Visibility.Collapsed;
            button_SelectAll.Visibility = Visibility.Collapsed;
            button_UncheckAll.Visibility = Visibility.Collapsed;

            // Initialized in the constructor, which runs before Loaded, Unloaded and the reader
            // events that all write to the Tracer.
            Tracer.Initialize("iID® DEMOsoft 2020\\SENSORdemo");
            // StringVersion concatenates its parts to "v1.1.7".
            Tracer.WriteLine("", "App version: " + StringVersion);
            Tracer.WriteLine("", "DevTools version: " + microsensys.DevTools.Version.GetDevToolsVersion);
        }

        #region GUI Interface Logic
        /// <summary>
        /// Event Handler for the Loaded Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Loaded started");

            button_Start.Focus();
            DEMOsoft_Settings _settings;
            // When Load returns false, a fresh DEMOsoft_Settings with its default values is used
            // instead.
            if (!microsensys.DevTools.Serializer.XML.SaveSettings.Load("iID® DEMOsoft 2020", out _settings))
            {
                _settings = new DEMOsoft_Settings();
            }

            // Bit 0 of IND0906_ANTENNA_MASK maps to Ant1, and so on up to bit 7 for Ant8. For
            // example, a mask of 0x05 checks Ant1 and Ant3. Boxes are only set here, never
            // cleared.
            if ((_settings.IND0906_ANTENNA_MASK & 0x01) != 0) { checkBox_Ant1.IsChecked = true; }

            if ((_settings.IND0906_ANTENNA_MASK & 0x02) != 0) { checkBox_Ant2.IsChecked = true; }

            if ((_settings.IND0906_ANTENNA_MASK & 0x04) != 0) { checkBox_Ant3.IsChecked = true; }

            if ((_settings.IND0906_ANTENNA_MASK & 0x08) != 0) { checkBox_Ant4.IsChecked = true; }

            if ((_settings.IND0906_ANTENNA_MASK & 0x10) != 0) { checkBox_Ant5.IsChecked = true; }

            if ((_settings.IND0906_ANTENNA_MASK & 0x20) != 0) { checkBox_Ant6.IsChecked = true; }

            if ((_settings.IND0906_ANTENNA_MASK & 0x40) != 0) { checkBox_Ant7.IsChecked = true; }

            if ((_settings.IND0906_ANTENNA_MASK & 0x80) != 0) { checkBox_Ant8.IsChecked = true; }

            m_beepEnabled = _settings.BeepEnabled;
            Tracer.WriteLine("Settings (Demo Global) loaded");
            
            #region switch Visibility of Checkbox 
            // The handlers are attached only after the saved states are applied, so restoring the
            // boxes above raises no CheckBox_Antenna_Checked calls. Checked and Unchecked share
            // one handler, so both directions are handled alike.
            checkBox_Ant1.Checked += CheckBox_Antenna_Checked;
            checkBox_Ant1.Unchecked += CheckBox_Antenna_Checked;

            checkBox_Ant2.Checked += CheckBox_Antenna_Checked;
            checkBox_Ant2.Unchecked += CheckBox_Antenna_Checked;

            checkBox_Ant3.Checked += CheckBox_Antenna_Checked;
            checkBox_Ant3.Unchecked += CheckBox_Antenna_Checked;

            checkBox_Ant4.Checked += CheckBox_Antenna_Checked;
            checkBox_Ant4.Unchecked += CheckBox_Antenna_Checked;

            checkBox_Ant5.Checked += CheckBox_Antenna_Checked;
            checkBox_Ant5.Unchecked += CheckBox_Antenna_Checked;

            checkBox_Ant6.Checked += CheckBox_Antenna_Checked;
            checkBox_Ant6.Unchecked += CheckBox_Antenna_Checked;

            checkBox_Ant7.Checked += CheckBox_Antenna_Checked;
            checkBox_Ant7.Unchecked += CheckBox_Antenna_Checked;

            checkBox_Ant8.Checked += CheckBox_Antenna_Checked;
            checkBox_Ant8.Unchecked += CheckBox_Antenna_Checked;
            #endregion switch Visibility of Checkbox 

            // Loaded before the port is opened, so m_Settings exists even when OpenPort fails and
            // this method returns early, and UserControl_Unloaded can still save it.
            m_Settings = SensorDemoSettings.Load("iID® DEMOsoft 2020\\SENSORdemo");
            Tracer.WriteLine("Settings loaded");

            ReaderConnectionSettings settings;
            // Initialice advanced settings to default values, load settings if possible
            if (ReaderConnectionSettings.ExistReaderConnectionSettings())
            {
                // A saved connection profile takes priority over the built-in defaults below.
                settings = ReaderConnectionSettings.Load();
            }
            else
            {
                // Without saved connection settings, the defaults are the HF interface with the
                // port and protocol types given here.
                settings = new ReaderConnectionSettings()
                {
                    InterfaceType = (short)microsensys.DevTools.Communication.InterfaceControl.InterfaceType.HF,
                    PortType = 4,
                    ProtocolType = 3,
                };
            }

            // Created here rather than on detection, so UserControl_Unloaded can read its
            // AutoOffValue even if no reader was ever detected.
            m_ReaderInfo = new ReaderInfo();
            Tracer.WriteLine("ReaderConnection Settings loaded");
            Tracer.WriteLine("Values-- Frequency: " + settings.InterfaceType + ", ProtocolType: " + settings.ProtocolType
                + ", AutoOff: " + settings.AutoOff.ToString("X") + ", TagSystem: " + settings.TagSystem.ToString("X"));

            // The profile name is appended to the reader label only when one is set.
            if (settings.ProfileName != "")
            {
                label_ReaderText.Content += string.Format("[{0}]:", settings.ProfileName);
            }

            m_IntControl = new InterfaceControl(settings);
            Tracer.WriteLine("InterfaceControl initialized");
            // Set before OpenPort and StartCommunicationThread, so both values are in place before
            // the thread sends anything.
            m_IntControl.AutoOffValue = 0x67;
            m_IntControl.SetAutoOffBeforeStart = true;

            // On failure, the user is told to check the connection parameters, ForceRemove is
            // raised and the method returns. No events are attached, the communication thread
            // never starts and no detecting window is shown.
            if (!m_IntControl.OpenPort())
            {
                Tracer.WriteLine("OpenPort failed. Unload control");
                MessageBox.Show(WindowOwner,
                    "Port could not be opened.\nPlease check reader iID®CONNECTIONtool parameters",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                // Get Out from there
                try { ForceRemove?.Invoke(this); }
                catch { }
                return;
            }
            else
            {
                // The window is owned by WindowOwner when one was assigned, which ties it to that
                // window; otherwise it is shown without an owner.
                m_detectingWindow = new DetectingReaderWindow();
                if (WindowOwner != null)
                {
                    m_detectingWindow.Owner = WindowOwner;
                }
                m_detectingWindow.Show();
            }

            // Cannot be before OpenPort
            m_IntControl.CommandResultChanged += InterfaceControl_CommandResultChanged;
            // All three handlers are attached before StartCommunicationThread, so the first
            // reader-information event and the first outgoing command are already caught.
            m_IntControl.ReaderInformationChanged += InterfaceControl_ReaderInformationChanged;
            m_IntControl.PreCommandExecute += InterfaceControl_PreCommandExecute;
            // MaxFailCounter is set only after this call, while the thread is already running.
            m_IntControl.StartCommunicationThread(true);

            Tracer.WriteLine("InterfaceControl Communication Thread started");
            Tracer.WriteLine("AutoOff set: " + m_IntControl.SetAutoOffBeforeStart);

            // test fail counter
            m_IntControl.MaxFailCounter = 3;

            // Attached only when the port opened, together with the reader events.
            this.scrollViewerTELIDs.ScrollChanged += ScrollViewerTELIDs_ScrollChanged;

            // if the control is loaded properly, activate the WindowTaskbarProgress flag to true
            try
            {
                // Progress is set only when a taskbar item was assigned; any exception here is
                // swallowed so it cannot abort a load that has already succeeded.
                if ((WindowTaskbarProgress != null))
                {
                    WindowTaskbarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
                }
            }
            catch { }
            
            Tracer.WriteLine("Loaded");
        }

        /// <summary>
        /// Event Handler for the Unloaded Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Set first so that InterfaceControl_ReaderInformationChanged, which may still fire,
            // stops queueing detection commands behind the shutdown list built here.
            m_Disposing = true;
            // Turn off RF Field
            List<Command> cmds = new List<Command>();
            // The shutdown list depends on the interface type in the connection settings: UHF gets
            // three reader commands before DISPOSE, any other type gets the HF pair.
            if (m_IntControl.ConnectionSettings.InterfaceType == (short)microsensys.DevTools.Communication.InterfaceControl.InterfaceType.UHF)
            {
                // Turn OFF the UHF field using custom command:
                cmds.Add(new Command(
                    "Custom Ext Close",
                    m_IntControl.getv4Command(
                        0x30,
                        UHF_CMDs.ExtendedDirectCustomCommands,
                        new byte[] { 0x01, 0x01 }),
                    null,
                    new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true))
                );

                // Also turn off the RF Field by SetRfState command:
                cmds.Add(new Command(
                       "Set RF State OFF",
                       m_IntControl.getv4Command(
                            0x10,
                            Reader_CMDs.GetSetRFState,
                            new byte[] { 0x10, 0x00 }),
                       null,
                       new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true))
                );

                // reset AutoOff value
                cmds.Add(new Command(
                       "Set AutoOff",
                       m_IntControl.getv4Command(
                            0x10,
                            Reader_CMDs.AutoOffUhf,
                            new byte[] { 0x10, m_ReaderInfo.AutoOffValue }),
                       null,
                       new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true))
                );

                // Stop the communication thread
                cmds.Add(new Command("DISPOSE"));
                Tracer.WriteLine("InterfaceControl sent CMDs to turn off UHF Field, reset AutoOff & dispose communication thread");
            }
            else
            {
                // Turn OFF the HF field
                cmds.Add(new Command(
                    "Reader-ID",
                    microsensys.DevTools.Communication.Protocols.iID3000Pro.CMDs.Reader_ReadReaderID(m_IntControl.IsBTDevice),
                    null,
                    new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true)));

                // reset AutoOff value
                cmds.Add(new Command
                       ("ReSet AutoOff",
                       m_IntControl.get3000Command(0xF5,
                            new byte[] { m_ReaderInfo.AutoOffValue }),
                       null,
                       new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true)));

                // Stop the communication thread
                cmds.Add(new Command("DISPOSE"));
                // The HF list restores auto-off through a get3000Command frame, while the UHF list
                // uses getv4Command; both send the AutoOffValue kept in m_ReaderInfo.
                Tracer.WriteLine("InterfaceControl sent CMDs to turn off HF Field, reset AutoOff & dispose communication thread");
            }
            // The whole list goes to the communication thread in one call, and DISPOSE is last, so
            // the field-off and auto-off commands are queued ahead of it.
            m_IntControl.StartSendingCommands(cmds);


            // A child window is closed only if it exists and is not already closed, which keeps a
            // second Close off a closed window.
            if (m_helpWindow != null && !m_helpWindow.IsClosed)
            {
                Tracer.WriteLine("Help Window still open -> CLOSE");
                m_helpWindow.Close();
            }

            if (m_detectingWindow != null && !m_detectingWindow.IsClosed)
            {
                Tracer.WriteLine("Reader Detect Window still open -> CLOSE");
                m_detectingWindow.Close();
            }

            // save settings
            m_Settings.Save("iID® DEMOsoft 2020\\SENSORdemo");

            // A fresh instance is built rather than reusing the one read in Loaded, so only the
            // antenna mask and beep flag come from this session; its other fields keep the
            // defaults of a new DEMOsoft_Settings.
            DEMOsoft_Settings _settings = new DEMOsoft_Settings();

            _settings.IND0906_ANTENNA_MASK = 0x00;  //reset to try again

            // Each checked box ORs in its bit, the reverse of the mapping in UserControl_Loaded.
            // For example, Ant2 and Ant8 checked give 0x02 | 0x80 = 0x82.
            if (checkBox_Ant1.IsChecked.Value) { _settings.IND0906_ANTENNA_MASK |= 0x01; }

            if (checkBox_Ant2.IsChecked.Value) { _settings.IND0906_ANTENNA_MASK |= 0x02; }

            if (checkBox_Ant3.IsChecked.Value) { _settings.IND0906_ANTENNA_MASK |= 0x04; }

            if (checkBox_Ant4.IsChecked.Value) { _settings.IND0906_ANTENNA_MASK |= 0x08; }

            if (checkBox_Ant5.IsChecked.Value) { _settings.IND0906_ANTENNA_MASK |= 0x10; }

            if (checkBox_Ant6.IsChecked.Value) { _settings.IND0906_ANTENNA_MASK |= 0x20; }

            if (checkBox_Ant7.IsChecked.Value) { _settings.IND0906_ANTENNA_MASK |= 0x40; }

            if (checkBox_Ant8.IsChecked.Value) { _settings.IND0906_ANTENNA_MASK |= 0x80; }

            _settings.BeepEnabled = m_beepEnabled;

            // Saved under the same name that UserControl_Loaded loads from, so the mask and beep
            // flag are restored on the next load.
            SaveSettings.Save("iID® DEMOsoft 2020", _settings);
            Tracer.WriteLine("Settings (Demo Global) saved"); 
            Tracer.WriteLine("Unloaded");
        }

        /// <summary>
        /// Event Handler for the PreviewKeyUp Event: F7 starts/pauses, F8 clears
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // F7 and F8 reuse the start and clear button handlers, passing null as event args;
            // every other key is ignored here.
            switch (e.Key)
            {
                case Key.F7:
                    Button_Start_Click(button_Start, null);
                    break;
                case Key.F8:
                    Button_Clear_Click(button_Clear, null);
                    break;
            }
        }

        /// <summary>
        /// Event handler that adapts the bytes of a command before it is sent
        /// </summary>
        /// <param name="_cmd"></param>
        private void InterfaceControl_PreCommandExecute(Command _cmd)
        {

            // Rebuilt only when byte 3 differs from the current T201_LED_State, so a command
            // queued earlier goes out with the latest state. Bytes is edited in place, so the
            // change applies to the Command about to be sent.
            if (_cmd.Name == "set TELID 201 out LED" && m_temporalControl != null)
            {
                if (_cmd.Bytes[3] != m_temporalControl.T201_LED_State)
                {
                    _cmd.Bytes.Clear();
                    _cmd.Bytes.AddRange(m_IntControl.get3000Command(SensorCommandBytes.set_T201_Out_CMD, new[]
                    {
                        m_temporalControl.T201_LED_State
                    }));
                }
            }

            // boolean flag to detemine if the command should be modified according to the iID® UHF iUSB protocol to launch a custom command
            // first case, when protocol iUSB is selected
            bool is_uhf_iUSB_cmd = false;
            // second case, when protocol UDP is selected
            bool is_uhf_UDP_cmd = false;

            // Exact names pick a branch directly; otherwise the name prefix decides. The two
            // prefix lists share no entry, so a command enters at most one rewrite block below,
            // and names matching neither pass through unchanged.
            switch (_cmd.Name)
            {
                case "dummy_ext":
                    is_uhf_iUSB_cmd = true;
                    break;
                case "dummy_ext_iso18000":
                    is_uhf_UDP_cmd = true;
                    break;
                case "ISO18000-6C_BlockWrite":
                    is_uhf_UDP_cmd = true;
                    break;
                default:
                    // The iUSB prefixes are tried in turn, stopping at the first match; the UDP
                    // prefixes below are then tried independently of this result.
                    is_uhf_iUSB_cmd = _cmd.Name.StartsWith("TELID412.HT 02 sensor_");
                    if (!is_uhf_iUSB_cmd) is_uhf_iUSB_cmd = _cmd.Name.StartsWith("TELID451 sensor_");

                    if (!is_uhf_iUSB_cmd) is_uhf_iUSB_cmd = _cmd.Name.StartsWith("TELID44x calib1_");
                    if (!is_uhf_iUSB_cmd) is_uhf_iUSB_cmd = _cmd.Name.StartsWith("TELID44x calib2_");
                    if (!is_uhf_iUSB_cmd) is_uhf_iUSB_cmd = _cmd.Name.StartsWith("TELID44x calib3_");
                    if (!is_uhf_iUSB_cmd) is_uhf_iUSB_cmd = _cmd.Name.StartsWith("TELID44x calib4_");
                    if (!is_uhf_iUSB_cmd) is_uhf_iUSB_cmd = _cmd.Name.StartsWith("TELID44x calib5_");
                    if (!is_uhf_iUSB_cmd) is_uhf_iUSB_cmd = _cmd.Name.StartsWith("TELID44x calib6_");

                    if (!is_uhf_iUSB_cmd) is_uhf_iUSB_cmd = _cmd.Name.StartsWith("TELID44x sensorT_");
                    if (!is_uhf_iUSB_cmd) is_uhf_iUSB_cmd = _cmd.Name.StartsWith("TELID44x sensorP-02BA_");
                    if (!is_uhf_iUSB_cmd) is_uhf_iUSB_cmd = _cmd.Name.StartsWith("TELID44x sensorP-05BA_");
                    if (!is_uhf_iUSB_cmd) is_uhf_iUSB_cmd = _cmd.Name.StartsWith("TELID44x sensorP-14BA_");
                    if (!is_uhf_iUSB_cmd) is_uhf_iUSB_cmd = _cmd.Name.StartsWith("TELID44x sensorP-30BA_");

                    // UDP case
                    is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID412+Fuji sensor_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID412+Rocky100+TMP121 sensor_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID412+Rocky100+ADS1118 sensor_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID412+Rocky100+BME280 sensor_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID412+Rocky100+ADXL362 sensor_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID412.R sensor_");

                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID452.R sensor_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID452.R.T-ADC sensor_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID452.R.T-Temp sensor_");

                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID482.R sensor_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID492.R calib1_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID492.R calib2_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID492.R sensor_");

                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID432.R calib1_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID432.R calib2_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID432.R sensor_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID432.strip sensor_");

                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID442.R calib1_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID442.R calib2_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID442.R sensor_");

                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID422.R.l sensor_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID422.R.uv sensor_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID422.R.l.uv LUX sensor_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID422.R.l.uv UVI sensor_");

                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID451.CiS sensor_");
                    if (!is_uhf_UDP_cmd) is_uhf_UDP_cmd = _cmd.Name.StartsWith("TELID442.AL sensor_");

                    break;
            }                

            // Rewrites the frame with RN16 appended to its payload; the command keeps its name and
            // only its bytes change.
            if (is_uhf_iUSB_cmd)
            {
                // build the command. like dummy_ext in globalCommands
                List<byte> lcommand = new List<byte>();
                // For TCP or UDP readers, the bytes pass through both conversions. If that yields
                // nothing and the reader is a PCan one, only the PCan conversion is applied. If
                // the result is still empty, the raw bytes are used, so an empty result from one
                // step is what moves on to the next.
                if (m_IntControl.ConnectionSettings.IsTcpReader || m_IntControl.ConnectionSettings.IsUdpReader)
                {
                    lcommand.AddRange(ProtocolCheckPCan.GetCommandBytes(ProtocolCheckUdp.GetPCanCommandBytes(_cmd.Bytes.ToArray())));
                }

                if ((lcommand.Count == 0) && m_IntControl.ConnectionSettings.IsPCanReader)
                {
                    lcommand.AddRange(ProtocolCheckPCan.GetCommandBytes(_cmd.Bytes.ToArray()));
                }

                if (lcommand.Count == 0)
                {
                    lcommand.AddRange(_cmd.Bytes.ToArray());
                }

                // iID® UHF iUSB command
                if (lcommand.Count > 16)
                {
                    // sustituir el valor de RN16
                    List<byte> listedbytes = new List<byte>();
                    // Only frames longer than 16 bytes are rewritten; shorter commands go out
                    // unchanged. The loop drops the first 7 and last 2 bytes: a 20-byte frame
                    // yields indexes 7 to 17, 11 bytes. With more than 16 bytes, at least 8
                    // remain, so indexes 5 and 6 always exist.
                    for (int i = 7; i < lcommand.Count - 2; i++)
                    {
                        listedbytes.Add(lcommand[i]);
                    }

                    // When this count is zero, both RN16 bytes are appended whole; otherwise they
                    // are shifted so they start right after the used high bits of the last payload
                    // byte.
                    byte remainder = listedbytes[6];  // number of bits remainded
                    if (remainder > 0)
                    {
                        // need to shift input
                        // extract the last one
                        int inputvalue = (RN16[0] * 256 + RN16[1]);
                        // shift bit mask correspondingly
                        inputvalue = inputvalue << (8 - remainder);
                        // add last byte
                        inputvalue |= (listedbytes[listedbytes.Count - 1]) * 65536;

                        // remove last byte and add threebytes with shifted value
                        listedbytes.RemoveAt(listedbytes.Count - 1);

                        // With remainder 3, RN16 bytes 0x12 0x34 and a last byte of 0xA0: 0x1234
                        // << 5 = 0x24680, and ORing in 0xA00000 gives 0xA24680. The last byte is
                        // replaced by 0xA2, 0x46, 0x80, so the payload grows by two bytes, as in
                        // the whole-byte case. For counts 1 to 7, the shifted value stays within
                        // three bytes.
                        listedbytes.Add((byte)((inputvalue & 0xff0000) >> 16));
                        listedbytes.Add((byte)((inputvalue & 0x00ff00) >> 8));
                        listedbytes.Add((byte)(inputvalue & 0x0000ff));
                    }
                    else
                    {
                        // A zero count means the last byte is full, so RN16 is appended high byte
                        // first with no shifting.
                        listedbytes.Add(RN16[0]);
                        listedbytes.Add(RN16[1]);
                    }

                    // Recomputed after the growth as the number of bytes after the first seven.
                    // For example, 11 extracted bytes plus 2 appended give 13, so index 5 becomes
                    // 6.
                    listedbytes[5] = (byte)(listedbytes.Count - 7);

                    // The old bytes are replaced by a frame that getv4Command builds around the
                    // edited payload, with the same leading arguments as the UHF close command in
                    // UserControl_Unloaded.
                    _cmd.Bytes.Clear();
                    _cmd.Bytes.AddRange(m_IntControl.getv4Command(
                        0x30,
                        UHF_CMDs.ExtendedDirectCustomCommands,
                        listedbytes.ToArray()));
                }
            }

            // Converts and extracts the bytes exactly as the iUSB branch does, but then overwrites
            // payload positions 2 and 3 with RN16 instead of appending. The payload length stays
            // the same, so no length byte is rewritten.
            if (is_uhf_UDP_cmd)
            {
                // build the command. like dummy_ext in globalCommands
                List<byte> lcommand = new List<byte>();
                if (m_IntControl.ConnectionSettings.IsTcpReader || m_IntControl.ConnectionSettings.IsUdpReader)
                {
                    lcommand.AddRange(ProtocolCheckPCan.GetCommandBytes(ProtocolCheckUdp.GetPCanCommandBytes(_cmd.Bytes.ToArray())));
                }

                if ((lcommand.Count == 0) && m_IntControl.ConnectionSettings.IsPCanReader)
                {
                    lcommand.AddRange(ProtocolCheckPCan.GetCommandBytes(_cmd.Bytes.ToArray()));
                }

                if (lcommand.Count == 0)
                {
                    lcommand.AddRange(_cmd.Bytes.ToArray());
                }

                // iID® UHF iUSB command
                if (lcommand.Count > 16)
                {
                    // sustituir el valor de RN16
                    List<byte> listedbytes = new List<byte>();
                    for (int i = 7; i < lcommand.Count - 2; i++)
                    {
                        listedbytes.Add(lcommand[i]);
                    }

                    // The more-than-16-byte test above guarantees at least 8 extracted bytes, so
                    // positions 2 and 3 exist.
                    listedbytes[2] = RN16[0];
                    listedbytes[3] = RN16[1];

                    // Wrapped by getv4Command with a literal two-byte command rather than a
                    // UHF_CMDs constant.
                    _cmd.Bytes.Clear();
                    _cmd.Bytes.AddRange(m_IntControl.getv4Command(
                        0x30,
                        new byte[] { 0xd4, 0xff },
                        listedbytes.ToArray()));
                }
            }
        }

        /// <summary>
        /// Event Handler when the Communication Thread asks for information
        /// about the Reader Connected (iID®v4)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InterfaceControl_ReaderInformationChanged(object sender, ReaderInformationEventArgs e)
        {
            // Any exception is only traced, so a failure while building the detection list does
            // not propagate to whoever raised the event.
            try
            {
                Tracer.WriteLine(e.readerState.ToString());

                // Acts only for an unknown reader whose detection is not yet completed; every
                // other state is just traced.
                if (e.readerState == ReaderState.UnknownReader
                    && !m_ReaderInfo.DetectionCompleted)
                {
                    // Update active settings view
                    m_ReaderInfo.SetReaderIdInfo(e, m_IntControl.ConnectionSettings.InterfaceType);
                    // Show Antennas configuration

                    #region Get Information from reader to set control options
                    List<Command> cmds = new List<Command>
                    {
                        // get Hardware information
                        new Command(
                            "get HW Information",
                            m_IntControl.getv4Command(
                                0x10,
                                Reader_CMDs.GetHardwareInformation,
                                new [] { StdParams.GET_byte , byte.MinValue }),
                            null,
                            new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true)
                                )
                    };


                    // get Reader Mode
                    cmds.Add(new Command(
                        "get Reader Mode",
                        m_IntControl.get3000Command(
                            0xE3,
                            new byte[] { 0x00, 0x00, (byte)0x1E, 0x01 }),
                        null,
                        new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true))
                        );

                    // GetReader Button Mode
                    cmds.Add(new Command("get Reader Button Mode",
                        m_IntControl.get3000Command(0xE3, new byte[] { 0x00, 0x00, (byte)0x0c, 0x01 }),
                        null,
                        new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true)));

                    // Get Autooff value
                    switch (m_IntControl.ConnectionSettings.InterfaceType)
                    {
                        // The HF and UHF auto-off queries differ only in their third parameter
                        // byte; any other interface type queues no auto-off query.
                        case (short)microsensys.DevTools.Communication.InterfaceControl.InterfaceType.HF:
                            cmds.Add(new Command(
                                "get Auto Off HF/UHF",
                                m_IntControl.get3000Command(0xE3, new byte[] { 0x00, 0x00, 0x1D, 0x01 }),
                                null,
                                new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true))
                                );
                            break;
                        case (short)microsensys.DevTools.Communication.InterfaceControl.InterfaceType.UHF:
                            cmds.Add(new Command(
                                "get Auto Off HF/UHF",
                                m_IntControl.get3000Command(0xE3, new byte[] { 0x00, 0x00, 0x2d, 0x01 }),
                                null,
                                new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true))
                                );
                            break;
                    }

                    // Obtain info of the maximum number of antennas that can be read, and which are active
                    cmds.Add(new Command(
                        "get Antenna Info",
                        m_IntControl.getv4Command(
                            0x10,
                            Reader_CMDs.SelectAntenna,
                            StdParams.GET),
                        null,
                        new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true))
                        );


                    // get Optimized parameters
                    if (m_ReaderInfo.InterfaceType == (short)microsensys.DevTools.Communication.InterfaceControl.InterfaceType.UHF)
                    {
                        // Chosen on m_ReaderInfo.InterfaceType, filled by SetReaderIdInfo above,
                        // rather than on the connection settings used for the auto-off query.
                        cmds.Add(new Command(
                        "get UHF parameters",
                        m_IntControl.get3000Command(
                            0xE3,
                            new byte[] { 0x00, 0x01, 0x40, 0x10 }),
                        null,
                        new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true))
                    );
                    }

                    // Reader Detected -> go directly to Search Commands
                    cmds.Add(new Command("reader Detected"));
                    // Both final commands carry only a name, and being last they are queued after
                    // every reader query above.
                    cmds.Add(new Command("start searching"));
                    Tracer.WriteLine("Reader ID: " + e.readerIDAsInteger);
                    Tracer.WriteLine("Reader detect commands added");
                    #endregion
                    // Start execution (sending to thread)
                    if (!m_Disposing)
                        m_IntControl.StartSendingCommands(cmds);
                }
            }
            catch (Exception ex)
            {
                // Both the full exception text and its stack trace go to the trace log.
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }
        #endregion
    }
}
