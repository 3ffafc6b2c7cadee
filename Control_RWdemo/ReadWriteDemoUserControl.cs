/*
 * Runs a reader read/write screen as a WPF user control. On Loaded it builds the parameter
 * objects, loads the application and global settings, restores the mode and control list, and
 * opens a reader connection; on Unloaded it stops and disposes that connection and saves the
 * settings back. InitializeConnection creates the InterfaceControl, opens its port, shows a
 * detecting window and subscribes to its events before starting the communication thread. When the
 * reader reports Ready, a fixed command batch collects hardware, mode and antenna data into
 * m_ReaderInfo. After that, CommandResultChanged routes each result by operation name and by
 * m_threadOperation, and updates the shared counters and flags that the UI reads through the
 * Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Control_RWdemo.HelperClasses;
using microsensys.DevTools.Communication.InterfaceControl;
using SharedClasses;

namespace Control_RWdemo
{
    public partial class ReadWriteDemoUserControl : UserControl
    {

        #region Variables

        /// <summary>
        /// Set to true near the end of UserControl_Unloaded. It is volatile, so other threads see
        /// the latest value.
        /// </summary>
        public volatile bool IsDisposed = false;

        /// <summary>
        /// Write-only flag, read by UserControl_Loaded, AppName, ReadSettings and
        /// InitializeConnection, so it must be set before the control loads. It changes the trace
        /// and settings name, turns on character-replace settings and dataset restore, and makes a
        /// port-open failure exit the process instead of raising ForceRemove.
        /// </summary>
        public bool IsInitTool
        {
            set
            {
                m_IsInitTool = value;
            }
        }

        public string InitToolDescription
        {
            get { return m_InitToolDescription; }
            set { m_InitToolDescription = value; }
        }

        /// <summary>
        /// Owner for message boxes and for the detecting window. When it is null, the detecting
        /// window is shown with no owner.
        /// </summary>
        public Window WindowOwner;

        /// <summary>
        /// Copied from the global settings' BeepEnabled in UserControl_Loaded.
        /// </summary>
        private bool m_beepEnabled;

        /// <summary>
        /// Replaced by a fresh instance in each InitializeConnection call. Its DetectionCompleted
        /// flag decides whether a Ready event queues the detection command batch.
        /// </summary>
        private ReaderInfo m_ReaderInfo = new ReaderInfo();

        /// <summary>
        /// Created in the constructor. The fields are readonly, so the list objects are never
        /// replaced, only their contents.
        /// </summary>
        readonly List<byte> m_localTempBytes;
        readonly List<byte> m_localBytesToComplete;

        /// <summary>
        /// Sum of single bits: 1+2+8+32+256+512+2048 = 2859 (0xB2B), which sets bits 0, 1, 3, 5, 8,
        /// 9 and 11.
        /// </summary>
        const uint m_currentlySupportedMask_3000 = 1 + 2 + 8 + 32 + 256 + 512 + 2048;
        const uint m_currentlySupportedMask_v4 = 1;

        /// <summary>
        /// These parameter objects are created in UserControl_Loaded, not in the constructor, so
        /// they are null until the control has loaded.
        /// </summary>
        OperationParameters_Block m_OperationBlock;
        OperationParameters_Individual m_OperationIndividual;
        OffsetParameters m_Offset;
        PicoTagParameters m_PicoTagParams;

        /// <summary>
        /// Checked after every command result. When it is set, the next result resets the pico-TAG
        /// parameters, clears the flag and calls ProcessCompleted.
        /// </summary>
        volatile bool m_stoppedByUser;
        /// <summary>
        /// Picks the handler for results that fall into the default case of CommandResultChanged.
        /// InitializeConnection sets it to DETECTING_READER.
        /// </summary>
        ReaderOperations m_threadOperation;
        /// <summary>
        /// Reset to zero when a transponder is found, and incremented on NoAnswerReceived and on
        /// other non-zero result codes. Once it is above 20 during READING_TAG, the read is ended
        /// or canceled.
        /// </summary>
        int m_failCounter;

        RwDemoDataMode m_CurrentMode;

        /// <summary>
        /// Reads the toggle through Dispatcher.Invoke, so it can be called from the communication
        /// thread; Invoke blocks until the UI thread has run the lambda. IsChecked.Value throws if
        /// the toggle's state is null.
        /// </summary>
        private bool IsLockEnable
        {
            get
            {
                bool result = false;
                this.Dispatcher.Invoke(new Action(() => { result = toggleButton_Lock.IsChecked.Value; }));
                return result;
            }
        }

        /// <summary>
        /// The setter stores the field first and then moves the slider on the UI thread: BASIC to
        /// 0, ADVANCED to 1, RAW to 2. Any other value leaves the slider where it is.
        /// </summary>
        private RwDemoDataMode CurrentMode
        {
            set
            {
                m_CurrentMode = value;
                
                this.Dispatcher.Invoke(new Action(() => 
                {
                switch (m_CurrentMode)
                    {
                        case RwDemoDataMode.BASIC:
                            slider_Mode.Value = 0;
                            break;

                        case RwDemoDataMode.ADVANCED:
                            slider_Mode.Value = 1;
                            break;

                        case RwDemoDataMode.RAW:
                            slider_Mode.Value = 2;
                            break;

                        default:

                            break;
                    }
                }));
            }
            get
            {
                return m_CurrentMode;
            }
        }

        /// <summary>
        /// Raised from InitializeConnection when the port cannot be opened and the init-tool flag
        /// is off. Exceptions thrown by its handlers are swallowed.
        /// </summary>
        public event ForceRemoveEventHandler ForceRemove;

        /// <summary>
        /// Null until UserControl_Loaded runs InitializeConnection. Each new connection disposes
        /// the previous instance before replacing it.
        /// </summary>
        microsensys.DevTools.Communication.InterfaceControl.InterfaceControl m_IntControl;

        public string StringVersion
        {
            get
            {
                return StaticStringVersion;
            }
        }

        /// <summary>
        /// Static so the version is available without an instance. StringVersion returns it, and
        /// UserControl_Loaded writes it to the trace.
        /// </summary>
        public static string StaticStringVersion
        {
            get { return "v1.1.7"; }
        }

        /// <summary>
        /// Passed both to Tracer.Initialize and to SaveSettings Load and Save. Because of this, the
        /// init-tool mode and the normal mode keep separate trace and settings names.
        /// </summary>
        private string AppName
        {
            get
            {
                if(m_IsInitTool)
                {
                    return "iID® INITtool";
                }
                else
                {
                    return "iID® DEMOsoft 2020\\RWdemo"; 
                }
            }
        }

        private Settings.CharReplaceSettings m_CharReplaceSettings;
        private Help.WindowHelp m_helpWindow;
        private SharedControls.HelperWindows.DetectingReaderWindow m_detectingWindow;
        private DatasetParameters m_DatasetParams;
        private XmlLoggingInfo m_currentLoggingInfo;

        private UIElement m_dummyDragSource = new UIElement();

        #endregion

        /// <summary>
        /// Puts the UI into its starting state: optional labels and the file and dataset areas are
        /// hidden, and UI_SetProcessRunning is called before any reader connection exists.
        /// </summary>
        public ReadWriteDemoUserControl()
        {
            InitializeComponent();
            m_localTempBytes = new List<byte>();
            m_localBytesToComplete = new List<byte>();
            textBlock_ReaderID.Tag = -10;
            textBlock_CharReplaceSettings.Visibility = Visibility.Collapsed;
            grid_ConfigFileName.Visibility = Visibility.Collapsed;
            grid_DatasetFileName.Visibility = Visibility.Collapsed;
            colorBackground_Lock.Visibility = Visibility.Collapsed;
            // Starts as true; ReadSettings changes it to false when the restored mode is BASIC.
            button_EditControlList.Tag = true;
            HideDatasetsControls();
            UI_SetProcessRunning();
        }

        private bool m_IsInitTool = false;
        private string m_InitToolDescription = "";

        ///////////////////////////////////////////////////
        // WINDOW - EVENT-HANDLER
        /////////////////////////////////////////////////// 

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The tracer is started first with AppName, so every later trace line, including those
            // from settings and connection setup, goes to that trace.
            microsensys.DevTools.Tracer.Initialize(AppName);
            microsensys.DevTools.Tracer.WriteLine("App version: " + StringVersion);
            microsensys.DevTools.Tracer.WriteLine("", "DevTools version: " + microsensys.DevTools.Version.GetDevToolsVersion);
            microsensys.DevTools.Tracer.WriteLine("Loaded started");
            m_OperationBlock = new OperationParameters_Block();
            m_OperationIndividual = new OperationParameters_Individual();
            m_Offset = new OffsetParameters();
            m_PicoTagParams = new PicoTagParameters();
            // DatasetParameters is given textBox_currentDataset, so ReadSettings must run after
            // this line.
            m_DatasetParams = new DatasetParameters(textBox_currentDataset);
            microsensys.DevTools.Tracer.WriteLine("Variables initialized");
           Settings.RWDemoSettings applicationSettings = new Settings.RWDemoSettings();
            // Load returns false when no saved settings can be read. In that case the out value is
            // replaced with defaults.
            if (!microsensys.DevTools.Serializer.XML.SaveSettings.Load<Settings.RWDemoSettings>(AppName, out applicationSettings))
            {
                applicationSettings = new Settings.RWDemoSettings();
            }
            microsensys.DevTools.Tracer.WriteLine("Settings loaded");
            SharedClasses.Settings.DEMOsoft_Settings globalSettings = new SharedClasses.Settings.DEMOsoft_Settings();
            // Global settings are loaded under a shared name, and only BeepEnabled is taken from
            // them.
            if (!microsensys.DevTools.Serializer.XML.SaveSettings.Load<SharedClasses.Settings.DEMOsoft_Settings>("iID® DEMOsoft 2020", out globalSettings))
            {
                globalSettings = new SharedClasses.Settings.DEMOsoft_Settings();
            }
            m_beepEnabled = globalSettings.BeepEnabled;
            microsensys.DevTools.Tracer.WriteLine("Settings (Demo Global) loaded");
            
            if (m_IsInitTool)
            {
                // Character-replace settings are loaded only in init-tool mode. Their label
                // becomes visible only when the result is non-null and lists at least one entry.
                m_CharReplaceSettings = Settings.CharReplaceSettings.Load();
                if(m_CharReplaceSettings != null)
                {
                    if (m_CharReplaceSettings.ListToReplace.Count > 0)
                    {
                        textBlock_CharReplaceSettings.Visibility = Visibility.Visible;
                    }
                }
            }
            // ReadSettings runs before ValueChanged is hooked, so restoring CurrentMode moves the
            // slider without calling Slider_Mode_ValueChanged.
            ReadSettings(applicationSettings);
            slider_Mode.ValueChanged += Slider_Mode_ValueChanged;
            // Passing a null profile makes InitializeConnection use the saved connection settings,
            // or built-in defaults when none exist.
            InitializeConnection(null);
            // For the VHL_868 interface type, the last-tag caption is changed to show EPC as well
            // as UID.
            if ((m_IntControl != null) && (m_IntControl.ConnectionSettings.InterfaceType == (uint)microsensys.DevTools.Communication.InterfaceType.VHL_868))
            {
                textBlocl_LastTag_TitleUID.Text = "EPC/UID:";
            }
            microsensys.DevTools.Tracer.WriteLine("Loaded");
        }
       

        /// <summary>
        /// Tears down in a fixed order: cancel and dispose the connection, save its settings and
        /// profile, save the application settings, close any open helper windows, set IsDisposed,
        /// and dispose the tracer last so that every earlier trace line is still written.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            m_IntControl.CancelOperation();
            m_IntControl.Dispose();
            microsensys.DevTools.Tracer.WriteLine("InterfaceControl class disposed");

            m_IntControl.ConnectionSettings.Save();

            Settings.RWDemoSettings currentSettings;

            // When a profile name is present, the current connection settings are also written
            // back into that named profile.
            if (m_IntControl.ConnectionSettings.ProfileName != "")
            {
                m_IntControl.ConnectionSettings.SaveAsProfile(m_IntControl.ConnectionSettings.ProfileName);
                microsensys.DevTools.Tracer.WriteLine("ReaderConnection Profile updated");
            }
            else
            {
                microsensys.DevTools.Tracer.WriteLine("No ReaderConnection Profile used");
            }

            currentSettings = GetSettings();

            microsensys.DevTools.Serializer.XML.SaveSettings.Save<Settings.RWDemoSettings>(AppName, currentSettings);
            microsensys.DevTools.Tracer.WriteLine("Settings saved");

            if ((m_helpWindow != null) && (m_helpWindow.IsClosed == false))
            {
                microsensys.DevTools.Tracer.WriteLine("Help Window still open -> CLOSE");
                m_helpWindow.Close();
            }
            if ((m_detectingWindow != null) && (m_detectingWindow.IsClosed == false))
            {
                microsensys.DevTools.Tracer.WriteLine("Reader Detect Window still open -> CLOSE");
                m_detectingWindow.Close();
            }

            
            IsDisposed = true;
            microsensys.DevTools.Tracer.WriteLine("Unloaded and \"disposed\"");
            microsensys.DevTools.Tracer.Dispose();
        }


        ///////////////////////////////////////////////////
        // GENERAL - FUNCTIONS
        /////////////////////////////////////////////////// 

        private void UserControl_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // F7 runs the Read button handler and F9 runs the Write button handler, each with null
            // event args.
            switch (e.Key)
            {
                case Key.F7:
                    Button_Read_Click(button_Read, null);
                    break;

                case Key.F9:
                    Button_Write_Click(button_Write, null);
                    break;

                default:
                    break;
            }
        }
        
        /// <summary>
        /// Chooses settings in this order: the named profile, then the saved settings if they
        /// exist, then fixed defaults. It returns false after a port-open failure. It returns true
        /// right after starting the communication thread; reader detection then continues through
        /// the event handlers.
        /// </summary>
        private bool InitializeConnection(string _profile)
        {
            microsensys.DevTools.Communication.ReaderConnectionSettings tempReaderConnectionSettings;

            if (m_IntControl != null) m_IntControl.Dispose();

            if (_profile != null)
            {
                tempReaderConnectionSettings = microsensys.DevTools.Communication.ReaderConnectionSettings.LoadProfile(_profile);
            }
            else if (microsensys.DevTools.Communication.ReaderConnectionSettings.ExistReaderConnectionSettings())
            {
                tempReaderConnectionSettings = microsensys.DevTools.Communication.ReaderConnectionSettings.Load();
            }
            else
            {
                // Default connection values used when neither a profile nor saved settings exist.
                tempReaderConnectionSettings = new microsensys.DevTools.Communication.ReaderConnectionSettings() { InterfaceType = 1356, PortType = 4, ProtocolType = 3 };
            }
            // A fresh ReaderInfo starts with detection not completed, so the next Ready event
            // queues the detection batch again.
            m_ReaderInfo = new ReaderInfo();
            microsensys.DevTools.Tracer.WriteLine("ReaderConnection Settings loaded");
            microsensys.DevTools.Tracer.WriteLine(String.Format("Values-- Frequency: {0}, ProtocolType: {1}, AutoOff: {2:X}, TagSystem: {3:X}", tempReaderConnectionSettings.InterfaceType, tempReaderConnectionSettings.ProtocolType, tempReaderConnectionSettings.AutoOff, tempReaderConnectionSettings.TagSystem));
            if (tempReaderConnectionSettings.ProfileName != "")
            {
                // Uses +=, so the profile prefix "[name]:" is appended to the existing title text
                // rather than replacing it.
                textBlock_ReaderTitle.Text += String.Format("[{0}]:", tempReaderConnectionSettings.ProfileName);
            }

            m_IntControl = new microsensys.DevTools.Communication.InterfaceControl.InterfaceControl(tempReaderConnectionSettings);
            microsensys.DevTools.Tracer.WriteLine("InterfaceControl initialized");

            if (!m_IntControl.OpenPort())
            {
                microsensys.DevTools.Tracer.WriteLine("OpenPort failed. Unload control");
                MessageBox.Show(WindowOwner, "Port could not be opened.\nPlease check reader iID®CONNECTIONtool parameters", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                if (m_IsInitTool)
                {
                    // Environment.Exit ends the whole process, so in init-tool mode nothing after
                    // this line runs.
                    Environment.Exit(0);
                }
                else
                {
                    try
                    {
                        // Exceptions from ForceRemove handlers are swallowed, so the method still
                        // returns false.
                        if (ForceRemove != null) ForceRemove(this);
                    }
                    catch { }
                }
                return false;
            }

            // Shown non-modal. UserControl_Unloaded closes it if it is still open.
            m_detectingWindow = new SharedControls.HelperWindows.DetectingReaderWindow();
            if (WindowOwner != null) m_detectingWindow.Owner = WindowOwner;
            m_detectingWindow.Show();

            // Set before the events are hooked and the thread starts, so the first results are
            // handled as reader detection.
            m_threadOperation = ReaderOperations.DETECTING_READER;
            // Both handlers are subscribed before StartCommunicationThread, so events raised as
            // soon as the thread runs reach them.
            m_IntControl.CommandResultChanged += new microsensys.DevTools.Communication.InterfaceControl.InterfaceControl.CommandResultEventHandler(InterfaceControl_CommandResultChanged);
            m_IntControl.ReaderInformationChanged += new microsensys.DevTools.Communication.InterfaceControl.InterfaceControl.ReaderInformationEventHandler(InterfaceControl_ReaderInformationChanged);
            m_IntControl.StartCommunicationThread(true);
            microsensys.DevTools.Tracer.WriteLine("InterfaceControl Communication Thread started");
            microsensys.DevTools.Tracer.WriteLine(String.Format("AutoOff set: {0}", m_IntControl.SetAutoOffBeforeStart));
            m_IntControl.PreCommandExecute += new microsensys.DevTools.Communication.InterfaceControl.InterfaceControl.PreCommandSendEventHandler(InterfaceControl_PreCommandExecute);
            // For the VHL_868 interface type, button_SettingsMask.Tag becomes false; for every
            // other type it is true. The trace labels these cases UHF and HF.
            if(m_IntControl.ConnectionSettings.InterfaceType == (uint)microsensys.DevTools.Communication.InterfaceType.VHL_868)
            {
                button_SettingsMask.Tag = false;
                microsensys.DevTools.Tracer.WriteLine("UHF selected -> Settings SystemMask disabled");
            }
            else
            {
                button_SettingsMask.Tag = true;
                microsensys.DevTools.Tracer.WriteLine("HF selected -> Settings SystemMask enabled");
            }
            
            return true;
        }

        /// <summary>
        /// Dataset state is restored only in init-tool mode. The dataset list and pointer are taken
        /// only when a dataset file name was saved.
        /// </summary>
        private void ReadSettings(Settings.RWDemoSettings _appSettings)
        {
            if (m_IsInitTool)
            {
                microsensys.DevTools.Tracer.WriteLine("INITTool: load Datasets from settings");
                m_DatasetParams.LastLoadedFile = _appSettings.LastLoadedConfigFileName;
                if (!string.IsNullOrEmpty(m_DatasetParams.LastLoadedFile))
                {
                    textBlock_ConfigFile.Text = _appSettings.LastLoadedConfigFileName;
                    grid_ConfigFileName.Visibility = Visibility.Visible;
                }
                m_DatasetParams.LastLoadedDatasetFile = _appSettings.LastLoadedDatasetFileName;
                textBlock_DatasetFile.Text = _appSettings.LastLoadedDatasetFileName;
                if (!string.IsNullOrEmpty(m_DatasetParams.LastLoadedDatasetFile))
                {
                    m_DatasetParams.DatasetList = _appSettings.Datasets;
                    m_DatasetParams.DatasetPointer = _appSettings.LastSelectedDataset;
                }
                if (m_DatasetParams.DatasetsPresent)
                {
                    ShowDatasetsControls();
                    label_TotalDatasets.Text = String.Format("/ {0}", m_DatasetParams.DatasetList.Count);
                }
                else
                {
                    HideDatasetsControls();
                }
            }
            
            
            // The mode is set before the controls are added, because each AddNewControl call
            // receives CurrentMode.
            CurrentMode = _appSettings.SavedMode;
            for (Int32 ii = 0; ii < _appSettings.ListOfControlInfo.Count; ii++)
            {
                AddNewControl(CurrentMode, _appSettings.ListOfControlInfo[ii]);
            }
            // BASIC mode disables list editing through the Tag and makes sure at least one control
            // exists, adding one with RWLength 8 when the panel is empty.
            if (CurrentMode == RwDemoDataMode.BASIC)
            {
                button_EditControlList.Tag = false;
                if (panelScroll.Children.Count == 0)
                {
                    AddNewControl(CurrentMode, new ControlInfo() { RWLength = 8 });
                }
            }
        }

        /// <summary>
        /// Builds the settings object that UserControl_Unloaded saves. The mode value returned
        /// through the out parameter of GetControlInfoList is discarded. Dataset fields are copied
        /// only when m_DatasetParams exists, which needs UserControl_Loaded to have run.
        /// </summary>
        private Settings.RWDemoSettings GetSettings()
        {
            RwDemoDataMode temp;
            Settings.RWDemoSettings currentSettings = new Settings.RWDemoSettings();

            currentSettings.SavedMode = CurrentMode;
            currentSettings.ListOfControlInfo.AddRange(ControlFunctions.GetControlInfoList(panelScroll.Children, out temp));
            if(m_DatasetParams != null)
            {
                currentSettings.LastLoadedConfigFileName = m_DatasetParams.LastLoadedFile;
                currentSettings.LastSelectedDataset = m_DatasetParams.DatasetPointer;
                currentSettings.LastLoadedDatasetFileName = m_DatasetParams.LastLoadedDatasetFile;
                currentSettings.Datasets.AddRange(m_DatasetParams.DatasetList);
            }
            
            return currentSettings;
        }


        ///////////////////////////////////////////////////
        // EVENT - TRIGGERED - FUNCTIONS
        /////////////////////////////////////////////////// 

        void InterfaceControl_ReaderInformationChanged(object sender, ReaderInformationEventArgs e)
        {
            // Acts only on ReaderState.Ready while detection is not yet complete. It queues four
            // commands, and their results come back to InterfaceControl_CommandResultChanged under
            // the same names. Any exception is written to the trace instead of being rethrown.
            try
            {
                microsensys.DevTools.Tracer.WriteLine(e.readerState.ToString());
                if (e.readerState == ReaderState.Ready)
                {
                    if (!m_ReaderInfo.DetectionCompleted)
                    {
                        m_ReaderInfo.SetReaderIdInfo(e, (int)m_IntControl.ConnectionSettings.InterfaceType);

                        List<microsensys.DevTools.Communication.InterfaceControl.Command> commands;

                        commands = new List<microsensys.DevTools.Communication.InterfaceControl.Command>();
                        commands.Add(new microsensys.DevTools.Communication.InterfaceControl.Command(
                            "get HW Information",
                            m_IntControl.getv4Command(0x10, microsensys.DevTools.Communication.Protocols.iIDv4.Reader_CMDs.GetHardwareInformation, new byte[] { microsensys.DevTools.Communication.Protocols.iIDv4.StdParams.GET_byte, 0 }),
                            null,
                            new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true)));
                        commands.Add(new microsensys.DevTools.Communication.InterfaceControl.Command(
                            "get Reader Mode",
                            m_IntControl.get3000Command(0xE3, new byte[] { 0x00, 0x00, 0x1E, 0x01 }),
                            null,
                            new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true)));
                        commands.Add(new microsensys.DevTools.Communication.InterfaceControl.Command(
                            "get Antenna Info",
                            m_IntControl.getv4Command(0x10, microsensys.DevTools.Communication.Protocols.iIDv4.Reader_CMDs.SelectAntenna, microsensys.DevTools.Communication.Protocols.iIDv4.StdParams.GET),
                            null,
                            new microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling(true, true)));
                        // Marker command with no payload. Its successful result reaches the
                        // "reader Detected" case, where CheckReaderInformation decides whether
                        // detection is complete.
                        commands.Add(new microsensys.DevTools.Communication.InterfaceControl.Command("reader Detected"));

                        microsensys.DevTools.Tracer.WriteLine(String.Format("Reader ID: {0}", e.readerIDAsInteger));
                        microsensys.DevTools.Tracer.WriteLine("Reader detect commands added");
                        m_IntControl.StartSendingCommands(commands);
                    }

                }
            }
            catch (Exception yy)
            {
                microsensys.DevTools.Tracer.WriteLine(yy.ToString());
                microsensys.DevTools.Tracer.WriteLine(yy.StackTrace);
            }
        }

        void InterfaceControl_CommandResultChanged(object sender, CommandResultEventArgs e)
        {
            // Handles every command result. Successful results are dispatched by exact
            // operation-name string, so these names must match the names used when the commands
            // were built. Next come the pico-TAG result tracking, the user-stop check and the
            // error handling. Exceptions are written to the trace.
            try
            {
                microsensys.DevTools.Tracer.WriteCMD_Result((byte)e.Result, e.OperationName);
                if (e.Result == 0x00)
                {
                    switch (e.OperationName)
                    {
                        case ("reading Reader-ID"):
                            // Returns early, so this result skips the pico-TAG, stop and error
                            // handling further down.
                            return;
                        case ("get HW Information"):
                            if (e.Data != null) m_ReaderInfo.SetHardwareInfo(e.Data.ToArray());
                            break;
                        case ("get Reader Mode"):
                            // Reads e.Data[0], so the command must return at least one byte. The
                            // same holds for the antenna case below.
                            m_ReaderInfo.ModeByte = e.Data[0];
                            break;
                        case ("get Antenna Info"):
                            m_ReaderInfo.NumberOfSupportedAntenna = e.Data[0];
                            break;
                        case ("Stop Script"):
                            m_ReaderInfo.ModeByte = 0x00;
                            break;
                        case ("reader Detected"):
                            microsensys.DevTools.Tracer.WriteLine("Reader Detect Procedure completed");
                            microsensys.DevTools.Tracer.WriteLine(m_ReaderInfo.ToString());
                            // On failure the method returns before DetectionCompleted is set, so a
                            // later Ready event would queue the detection batch again.
                            if (!CheckReaderInformation())
                            {
                                return;
                            }
                            m_ReaderInfo.DetectionCompleted = true;
                            break;
                        case ("search for 64Bit RO transponder"):
                        case ("search for ISO15693 transponder"):
                        case ("search for ICODE transponder"):
                        case ("search for iID-D transponder"):
                        case ("search for iID-G transponder"):
                        case ("search for iID-L transponder"):
                        case ("search for LEGIC transponder"):
                        case ("search for ISO14443-B transponder"):
                        case ("search for ISO14443-A transponder"):
                        case ("search for inside contactless pico-TAG transponder"):
                            m_failCounter = 0;
                            TransponderFound_HF(e);
                            break;

                        case ("search for UHF transponder"):
                        case ("search for UHF transponder IND0906"):
                        case ("search for UHF transponder extended"):
                            m_failCounter = 0;
                            TransponderFound_UHF(e);
                            break;
                        case ("reading NTAG Version"):
                            UpdateNtagMemLength(e.Data.ToArray());
                            break;
                        default:
                            // Every other successful result advances the progress bar to index +
                            // 1. Antenna-select results return without calling an operation
                            // handler.
                            UI_UpdateProgressBar(e.index + 1, Int32.MinValue);

                            if (e.OperationName.IndexOf("select IND 0906 Antenna_") >= 0)
                                return;
                            switch (m_threadOperation)
                            {
                                case ReaderOperations.READING_TAG:
                                    ReadOperation(e);
                                    break;
                                case ReaderOperations.WRITING_TAG:
                                    WriteOperation(e);
                                    break;
                                case ReaderOperations.READING_TO_COMPARE:
                                    ReadToCompareOperation(e);
                                    break;
                                case ReaderOperations.LOCKING:
                                    LockOperation(e);
                                    break;
                                default:
                                    break;
                            }
                            break;
                    }
                }

                //picotag specific
                if ((e.OperationName.CompareTo("reading iID-G block 16") == 0) || (e.OperationName.CompareTo("reading PicoTAG block 8") == 0))
                {
                    m_PicoTagParams.LastResult = e.Result;
                }

                if ((e.OperationName.CompareTo("reading offset bytes") == 0)
                     || (e.OperationName.CompareTo("reading bytes to complete block") == 0)
                     || (e.OperationName.CompareTo("writing iID-G block 16") == 0)
                     || (e.OperationName.CompareTo("writing PicoTAG block 8") == 0)
                     || (e.OperationName.CompareTo("writing last block needed") == 0))
                {
                    m_PicoTagParams.LastResult = e.Result;
                }

                // A user stop takes priority over any result code. It resets the pico-TAG state,
                // clears the flag and completes the process.
                if (m_stoppedByUser == true)
                {
                    microsensys.DevTools.Tracer.WriteLine("Stopped by user");
                    m_PicoTagParams.Reset();
                    m_stoppedByUser = false;
                    ProcessCompleted();
                }
                else
                {
                    switch (e.Result)
                    {
                        case (byte)ErrorCodeInterface.NoAnswerReceived:
                            {
                                // The counter is checked before it is incremented. Starting from
                                // 0, the message appears on the 22nd consecutive NoAnswerReceived
                                // result during READING_TAG, when the counter equals 21.
                                if (m_threadOperation == ReaderOperations.READING_TAG)
                                {
                                    if (m_failCounter > 20)
                                    {
                                        microsensys.DevTools.Tracer.WriteLine("TAG not found");
                                        this.Dispatcher.Invoke(new Action(() => { MessageBox.Show(WindowOwner, "TAG not found"); }));
                                        SetRunningControlsIdle();
                                        ProcessCompleted();
                                    }
                                }
                                m_failCounter++;
                                break;
                            }

                        case (byte)ErrorCodeInterface.OperationCanceled:
                            m_PicoTagParams.Reset();
                            // A cancellation named "STOPPED" is not reported. Any other name puts
                            // the controls back to idle, completes the process and shows the
                            // operation name with ERROR.
                            if (!(e.OperationName.CompareTo("STOPPED") == 0))
                            {
                                SetRunningControlsIdle();
                                ProcessCompleted();
                                this.Dispatcher.Invoke(new Action(() => { MessageBox.Show(WindowOwner, e.OperationName + " -> ERROR"); }));
                            }
                            break;

                        case 0x00:
                            break;

                        default:
                            // For any other non-zero code during READING_TAG, a counter above 20
                            // cancels the running operation. The counter then increments either
                            // way.
                            if (m_threadOperation == ReaderOperations.READING_TAG)
                            {
                                if (m_failCounter > 20)
                                {
                                    m_IntControl.CancelOperation();
                                }
                            }
                            m_failCounter++;
                            break;

                    }
                }
            }
            catch (Exception yy)
            {
                microsensys.DevTools.Tracer.WriteLine(yy.ToString());
                microsensys.DevTools.Tracer.WriteLine(yy.StackTrace);
            }
        }

    }
}
