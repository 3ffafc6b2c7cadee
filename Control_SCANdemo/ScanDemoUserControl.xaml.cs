/*
 * SCAN demo: connects to the reader as the other demos do, then searches continuously for every
 * transponder family the reader supports, with the search commands of the Read/Write demo. Each
 * transponder found is listed once with its UID (or EPC), its type and how often it was seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using Control_RWdemo.Commands;
using microsensys.DevTools;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Communication.Protocols;
using microsensys.DevTools.Communication.Protocols.iIDv4;
using microsensys.DevTools.Converter;
using microsensys.DevTools.DataStructures;
using SharedClasses;

namespace Control_SCANdemo
{
    /// <summary>
    /// Interaction logic for ScanDemoUserControl.xaml
    /// </summary>
    public partial class ScanDemoUserControl : UserControl
    {
        #region Variables

        /// <summary>
        /// Set to true only at the end of UserControl_Unloaded. It is volatile so that a thread
        /// other than the UI thread reads the latest value without locking.
        /// </summary>
        public volatile bool IsDisposed = false;

        /// <summary>
        /// This window owns the message boxes and the detecting window. The detecting window gets
        /// it as owner only when it is not null.
        /// </summary>
        public Window WindowOwner;

        /// <summary>
        /// This is optional. SetScanning checks it for null and ignores any exception from setting
        /// its state.
        /// </summary>
        public TaskbarItemInfo WindowTaskbarProgress;

        /// <summary>
        /// The handler receives this control as sender.
        /// </summary>
        public delegate void ForceRemoveEventHandler(object sender);
        /// <summary>
        /// Raised when the control cannot work: the port does not open, the user keeps an SPC
        /// script running, or saved settings name a frequency the reader lacks. Each call site
        /// swallows exceptions thrown by handlers. In the frequency case the event is raised on the
        /// thread that delivered the command result, not through the Dispatcher.
        /// </summary>
        public event ForceRemoveEventHandler ForceRemove;

        /// <summary>
        /// Instance access to the same text as StaticStringVersion, which can also be read without
        /// an instance.
        /// </summary>
        public string StringVersion
        {
            get
            {
                return StaticStringVersion;
            }
        }

        public static string StaticStringVersion
        {
            get
            {
                return "v1.1.7";
            }
        }

        /// <summary>
        /// Handed to Tracer.Initialize when the control loads. The doubled backslash is a C#
        /// escape, so the string holds a single backslash.
        /// </summary>
        private const string AppName = "iID® DEMOsoft 2020\\SCANdemo";

        /// <summary>
        /// A new instance is made on every InitializeConnection, so DetectionCompleted starts
        /// false. The detect queries fill it, and StartSearchingForTAG reads the antenna and UHF
        /// scan details from it.
        /// </summary>
        private ReaderInfo m_ReaderInfo;

        /// <summary>
        /// Owns the port and the communication thread. It is built in InitializeConnection.
        /// UserControl_Unloaded cancels it, disposes it and saves its settings, in that order.
        /// </summary>
        microsensys.DevTools.Communication.InterfaceControl.InterfaceControl m_IntControl;

        /// <summary>
        /// Shown once the port is open. CheckReaderInformation closes it and sets it to null when
        /// the reader is usable. UserControl_Unloaded closes it if it is still open.
        /// </summary>
        private SharedControls.HelperWindows.DetectingReaderWindow m_detectingWindow;

        /// <summary>
        /// Read and written on the UI thread only.
        /// </summary>
        private bool m_IsScanning;

        /// <summary>
        /// One row of the list: a transponder and how often it was found.
        /// </summary>
        public class FoundTransponder
        {
            /// <summary>
            /// This is the only key TransponderFound matches rows on. Matching is exact string
            /// equality, so the same transponder written in another text form would make a second
            /// row.
            /// </summary>
            public string UID { get; set; }
            public string Type { get; set; }
            /// <summary>
            /// Starts at 1 for a new row and grows by one each time the same UID is reported again.
            /// </summary>
            public int Count { get; set; }
        }

        #endregion

        /// <summary>
        /// Only the XAML is built here. The connection is opened later, in UserControl_Loaded.
        /// </summary>
        public ScanDemoUserControl()
        {
            InitializeComponent();
        }

        ///////////////////////////////////////////////////
        // WINDOW - EVENT-HANDLER
        /////////////////////////////////////////////////// 

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialized before any WriteLine, including those made inside InitializeConnection.
            Tracer.Initialize(AppName);
            Tracer.WriteLine("App version: " + StringVersion);
            Tracer.WriteLine("Loaded started");
            // This may return early after raising ForceRemove when the port does not open. The
            // trace line below is still written in that case.
            InitializeConnection();
            Tracer.WriteLine("Loaded");
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Cancelling first ends a running REPEAT_ALL search loop before the interface is
            // disposed.
            m_IntControl.CancelOperation();
            m_IntControl.Dispose();
            Tracer.WriteLine("InterfaceControl class disposed");

            // Saves the settings object whose InterfaceType and RemotePCanAddr
            // CheckReaderInformation and StartSearchingForTAG may have changed at runtime.
            m_IntControl.ConnectionSettings.Save();
            Tracer.WriteLine("ReaderConnection Settings saved");

            // The field is null once CheckReaderInformation has closed the window. IsClosed covers
            // a window that was closed some other way, so Close is not called twice.
            if ((m_detectingWindow != null) && (m_detectingWindow.IsClosed == false))
            {
                Tracer.WriteLine("Reader Detect Window still open -> CLOSE");
                m_detectingWindow.Close();
            }

            // Set before Tracer.Dispose so the final trace line is still written.
            IsDisposed = true;
            Tracer.WriteLine("Unloaded and \"disposed\"");
            Tracer.Dispose();
        }

        #region UI Events

        /// <summary>
        /// button_Start is enabled only after CheckReaderInformation accepts the reader. By then
        /// detection has already started a search and set m_IsScanning, so the first click stops
        /// the search.
        /// </summary>
        private void Button_Start_Click(object sender, RoutedEventArgs e)
        {
            if (m_IsScanning)
            {
                Tracer.WriteLine("Stop pressed");
                // Ends the REPEAT_ALL loop. The next Start builds a fresh command list from the
                // current settings.
                m_IntControl.CancelOperation();
            }
            else
            {
                Tracer.WriteLine("Start pressed");
                StartSearchingForTAG();
            }
            // The flip uses the value from before this click. For example, true cancels the search
            // and then sets false, and false starts the search and then sets true.
            SetScanning(!m_IsScanning);
        }

        private void Button_Clear_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Clear pressed");
            // Only the rows are removed. If a search is still running, the next find of a
            // transponder adds it back with Count 1.
            listView_Transponders.Items.Clear();
        }

        private void Button_Help_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Help button pressed");
            ShowHelp();
        }

        /// <summary>
        /// Start/Stop text, and the taskbar progress: indeterminate while scanning, none when stopped.
        /// </summary>
        private void SetScanning(bool _scanning)
        {
            // Every caller runs on the UI thread, either a button click or a Dispatcher.Invoke,
            // which keeps the rule stated on m_IsScanning.
            m_IsScanning = _scanning;
            button_Start.Content = _scanning ? "Stop" : "Start";
            // Exceptions from the taskbar are swallowed so the button text set above stays in
            // place.
            try { if (WindowTaskbarProgress != null) WindowTaskbarProgress.ProgressState = _scanning ? TaskbarItemProgressState.Indeterminate : TaskbarItemProgressState.None; } catch { }
        }

        #endregion

        #region Reader

        /// <summary>
        /// Steps: load the settings or use defaults, open the port, show the detecting window, then
        /// attach the events and start the communication thread. Detection itself runs from the
        /// event handlers below.
        /// </summary>
        private void InitializeConnection()
        {
            ReaderConnectionSettings tempReaderConnectionSettings;

            // Whether saved settings exist matters again in CheckReaderInformation. With saved
            // settings, a frequency mismatch removes the control. With the defaults set below, the
            // interface type is replaced instead.
            if (ReaderConnectionSettings.ExistReaderConnectionSettings())
            {
                tempReaderConnectionSettings = ReaderConnectionSettings.Load();
            }
            else
            {
                tempReaderConnectionSettings = new ReaderConnectionSettings() { InterfaceType = 1356, PortType = 4, ProtocolType = 3 };
            }
            m_ReaderInfo = new ReaderInfo();
            Tracer.WriteLine("ReaderConnection Settings loaded");

            m_IntControl = new microsensys.DevTools.Communication.InterfaceControl.InterfaceControl(tempReaderConnectionSettings);
            Tracer.WriteLine("InterfaceControl initialized");

            // On failure the handlers are never attached, the thread never starts and the
            // detecting window is never shown. Only the message and ForceRemove follow.
            if (!m_IntControl.OpenPort())
            {
                Tracer.WriteLine("OpenPort failed. Unload control");
                MessageBox.Show(WindowOwner, "Port could not be opened.\nPlease check reader iID®CONNECTIONtool parameters", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                try
                {
                    ForceRemove?.Invoke(this);
                }
                catch { }
                return;
            }

            // Shown before the thread starts so that it is visible for the whole detection.
            // CheckReaderInformation closes it.
            m_detectingWindow = new SharedControls.HelperWindows.DetectingReaderWindow();
            if (WindowOwner != null) m_detectingWindow.Owner = WindowOwner;
            m_detectingWindow.Show();

            // The handlers are attached before StartCommunicationThread, so they are in place
            // before the thread can raise its first event.
            m_IntControl.CommandResultChanged += InterfaceControl_CommandResultChanged;
            m_IntControl.ReaderInformationChanged += InterfaceControl_ReaderInformationChanged;
            m_IntControl.StartCommunicationThread(true);
            Tracer.WriteLine("InterfaceControl Communication Thread started");
        }

        /// <summary>
        /// Starts reader detection. On a Ready state it queues three queries and then a marker
        /// command, and the marker's result in CommandResultChanged runs CheckReaderInformation.
        /// DetectionCompleted becomes true only after that check passes, so until then every Ready
        /// event queues the sequence again.
        /// </summary>
        void InterfaceControl_ReaderInformationChanged(object sender, ReaderInformationEventArgs e)
        {
            try
            {
                Tracer.WriteLine(e.readerState.ToString());
                if (e.readerState == ReaderState.Ready && !m_ReaderInfo.DetectionCompleted)
                {
                    // Records the reader ID details together with the configured interface type
                    // before the queries run.
                    m_ReaderInfo.SetReaderIdInfo(e, m_IntControl.ConnectionSettings.InterfaceType);

                    List<Command> commands = new List<Command>();
                    commands.Add(new Command(ReaderCommandNames.GetHwInfo, m_IntControl.getv4Command(0x10, Reader_CMDs.GetHardwareInformation, new byte[] { StdParams.GET_byte, 0 }), null, new CommandInfo.ErrorHandling(true, true)));
                    commands.Add(new Command(ReaderCommandNames.GetReaderMode, m_IntControl.get3000Command(0xE3, new byte[] { 0x00, 0x00, 0x1E, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                    commands.Add(new Command(ReaderCommandNames.GetAntennaInfo, m_IntControl.getv4Command(0x10, Reader_CMDs.SelectAntenna, StdParams.GET), null, new CommandInfo.ErrorHandling(true, true)));
                    // The marker carries no command bytes and is queued after the three queries.
                    // Its result branch checks the values those queries stored.
                    commands.Add(new Command(ReaderCommandNames.ReaderDetectProcedureCompleted));

                    Tracer.WriteLine(String.Format("Reader ID: {0}", e.readerIDAsInteger));
                    Tracer.WriteLine("Reader detect commands added");
                    m_IntControl.StartSendingCommands(commands);
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Routes each command result. A result other than Success is traced and then dropped. A
        /// failed search round therefore lists nothing, and a failed detect query leaves its
        /// ReaderInfo field unchanged.
        /// </summary>
        void InterfaceControl_CommandResultChanged(object sender, CommandResultEventArgs e)
        {
            try
            {
                Tracer.WriteCMD_Result(e.Result, e.OperationName);
                if (e.Result != (byte)eCommandResult.Success)
                {
                    return;
                }
                switch (e.OperationName)
                {
                    case ReaderCommandNames.GetHwInfo:
                        // Only this branch checks Data for null. In the two branches below, an
                        // empty answer makes Data[0] throw, and the catch at the end logs it.
                        if (e.Data != null) m_ReaderInfo.SetHardwareInfo(e.Data.ToArray());
                        break;
                    case ReaderCommandNames.GetReaderMode:
                        m_ReaderInfo.ModeByte = e.Data[0];
                        break;
                    case ReaderCommandNames.GetAntennaInfo:
                        m_ReaderInfo.NumberOfSupportedAntenna = e.Data[0];
                        break;
                    // Success clears the mode read during detection. The second marker queued by
                    // CheckReaderInformation then checks the reader again after the script has
                    // stopped.
                    case ReaderCommandNames.StopScript:
                        m_ReaderInfo.ModeByte = 0x00;
                        break;
                    // False means either an SPC prompt that queued another marker or a removal of
                    // the control. In both cases no search starts here.
                    case ReaderCommandNames.ReaderDetectProcedureCompleted:
                        Tracer.WriteLine("Reader Detect Procedure completed");
                        Tracer.WriteLine(m_ReaderInfo.ToString());
                        if (!CheckReaderInformation())
                        {
                            return;
                        }
                        m_ReaderInfo.DetectionCompleted = true;
                        // This runs on the thread that raised the event, not on the UI thread.
                        // Only SetScanning is marshalled through the Dispatcher.
                        StartSearchingForTAG();
                        Dispatcher.Invoke(new Action(() => { SetScanning(true); }));
                        break;
                    // Each of these searches reports one transponder per result. The answer bytes
                    // are written as hex separated by spaces to form the UID.
                    case ScanCommandNames.ISO15693Search:
                    case ScanCommandNames.ICODESearch:
                    case ScanCommandNames.iIDDSearch:
                    case ScanCommandNames.iIDGSearch:
                    case ScanCommandNames.iIDLSearch:
                    case ScanCommandNames.LEGICSearch:
                    case ScanCommandNames.ISO14443BSearch:
                    case ScanCommandNames.ISO14443ASearch:
                    case ScanCommandNames.PicoTAGSearch:
                        TransponderFound(HEXString.FromByteArray(e.Data.ToArray(), " "), GetTagType(e));
                        break;
                    // A single UHF answer may hold several EPCs, and each one is reported
                    // separately.
                    case ScanCommandNames.EPCSearch:
                    case ScanCommandNames.EPCSearch_withAnt:
                    case ScanCommandNames.EPCSearch_withAntPC:
                        foreach (string epc in GetEPCList(e.Data.ToArray(), e.OperationName))
                        {
                            TransponderFound(epc, GetTagType(e));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// SPC mode (the user may stop the script) and frequency check, as the Read/Write demo does.
        /// Closes the detecting window and enables Start when the reader can be used.
        /// </summary>
        private bool CheckReaderInformation()
        {
            // Dispatcher.Invoke blocks until the user answers. With No, the operation is cancelled
            // and the control removed. With Yes, the stop-script command, an antenna query and a
            // new marker are queued, so this method runs again later. Both answers return false,
            // so the caller starts no search now.
            if (m_ReaderInfo.IsSpcMode)
            {
                Dispatcher.Invoke(delegate
                {
                    if (MessageBox.Show(WindowOwner, "Reader is configured in SPC Mode.\nIf the script is running, do you wish to temporary stop the script execution and continue using the iID® DEMOsoft?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    {
                        Tracer.WriteLine("Reader is configured in SPC mode. Unload control");
                        m_IntControl.CancelOperation();
                        try
                        {
                            ForceRemove?.Invoke(this);
                        }
                        catch { }
                    }
                    else
                    {
                        Tracer.WriteLine("Reader is configured in SPC mode. Stop Script");
                        List<Command> cmds = new List<Command>();
                        cmds.Add(new Command(ReaderCommandNames.StopScript, m_IntControl.getv4Command(0x10, Reader_CMDs.StopScript, StdParams.SET), null, new CommandInfo.ErrorHandling(true, true)));
                        cmds.Add(new Command(ReaderCommandNames.GetAntennaInfo, m_IntControl.getv4Command(0x10, Reader_CMDs.SelectAntenna, StdParams.GET), null, new CommandInfo.ErrorHandling(true, true)));
                        cmds.Add(new Command(ReaderCommandNames.ReaderDetectProcedureCompleted));
                        m_IntControl.StartSendingCommands(cmds);
                    }
                });
                return false;
            }
            // With saved settings, a frequency mismatch ends in a message and removal. With the
            // default settings, InterfaceType is switched to the first type the reader supports,
            // and checking goes on.
            if (!m_ReaderInfo.IsFrequencyOk)
            {
                if (ReaderConnectionSettings.ExistReaderConnectionSettings())
                {
                    Tracer.WriteLine("Configured frequency is not supported by Reader. Unload control");
                    m_IntControl.CancelOperation();
                    Dispatcher.Invoke(delegate
                    {
                        MessageBox.Show(WindowOwner, "Selected Frequency is not supported.\nPlease check reader iID®CONNECTIONtool parameters", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                    try
                    {
                        ForceRemove?.Invoke(this);
                    }
                    catch { }
                    return false;
                }
                //no directly connected --> check supported interfaces
                m_IntControl.ConnectionSettings.InterfaceType = (short)m_ReaderInfo.GetFirstSupportedInterfaceType();
            }

            // The Dispatcher is needed because this method runs on the event thread. Enabling
            // Start happens only on this successful path.
            Dispatcher.Invoke(delegate
            {
                if (m_detectingWindow != null)
                {
                    m_detectingWindow.Close();
                    m_detectingWindow = null;
                }
                button_Start.IsEnabled = true;
            });
            return true;
        }

        /// <summary>
        /// The search list of ReadWriteDemoUserControl.StartSearchingForTAG: every family enabled in
        /// the reader's settings, looped by REPEAT_ALL until CancelOperation.
        /// </summary>
        private void StartSearchingForTAG()
        {
            // Builds one round of commands: a reader ID read, then the search commands, then
            // REPEAT_ALL. It is called from the Start button on the UI thread and from the
            // detection result on the event thread.
            List<Command> _commandList = new List<Command>();
            if (m_IntControl.ConnectionSettings.InterfaceType == (short)(interfaceTypes.type_uhf))
            {
                // Only multi-antenna readers reached over PCan, TCP or UDP are affected. Their
                // RemotePCanAddr keeps its upper 24 bits, and its low byte is set to 0xFF. For
                // example, 0x00001203 becomes 0x00001200 + 0xFF = 0x000012FF. A value whose low
                // byte is already 0xFF is left as it is.
                if (m_ReaderInfo.HasMultipleAntenna)
                {
                    if (m_IntControl.ConnectionSettings.IsPCanReader || m_IntControl.ConnectionSettings.IsTcpReader || m_IntControl.ConnectionSettings.IsUdpReader)
                    {
                        if ((m_IntControl.ConnectionSettings.RemotePCanAddr & 0xFF) != 0xFF)
                            m_IntControl.ConnectionSettings.RemotePCanAddr = (m_IntControl.ConnectionSettings.RemotePCanAddr & 0xFFFFFF00) + 0xFF;
                    }
                }
                _commandList.Add(new Command(ReaderCommandNames.ReadReaderID, m_IntControl.getv4Command(0x10, Reader_CMDs.GetReaderInformation, StdParams.GET)));

                // The wait is never below 500 ms. For example, 300 becomes 500, while 800 stays
                // 800.
                int operationTime_ms = m_ReaderInfo.GetMaxReadEpcDuration_ms();
                if (operationTime_ms < 500)
                    operationTime_ms = 500;

                // An antenna selection is queued only for directly connected multi-antenna
                // readers, and only when the scan type is not Standard. With 8 or more antennas
                // one extra parameter byte is sent.
                bool selectAntenna = m_ReaderInfo.HasMultipleAntenna && !m_IntControl.ConnectionSettings.IsPCanReader && !m_IntControl.ConnectionSettings.IsTcpReader && !m_IntControl.ConnectionSettings.IsUdpReader;
                if (selectAntenna && m_ReaderInfo.SupportedUhfScan != UHFScanType.Standard)
                {
                    if (m_ReaderInfo.NumberOfSupportedAntenna >= 8)
                        _commandList.Add(new Command(ReaderCommandNames.SelectAntenna, m_IntControl.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, 0xFF, 1 })));
                    else
                        _commandList.Add(new Command(ReaderCommandNames.SelectAntenna, m_IntControl.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, 0xFF })));
                }
                // The command name chosen here later decides how GetEPCList parses the answer. Any
                // scan type not listed is handled as Extended.
                switch (m_ReaderInfo.SupportedUhfScan)
                {
                    case UHFScanType.Standard:
                        _commandList.Add(new Command(ScanCommandNames.EPCSearch, m_IntControl.getv4Command(0x30, ScanCommandBytes.getUHF_EPC_CMDs, StdParams.GET),
                            new CommandInfo.MaxWaitTime(operationTime_ms), new CommandInfo.ErrorHandling(false, true)));
                        break;
                    case UHFScanType.IND0906:
                        _commandList.Add(new Command(ScanCommandNames.EPCSearch_withAnt, m_IntControl.getv4Command(0x30, ScanCommandBytes.getUHF_EPC_CMDs, new byte[] { 9, 01 }),
                            new CommandInfo.MaxWaitTime(operationTime_ms), new CommandInfo.ErrorHandling(false, true)));
                        break;
                    case UHFScanType.Extended:
                    default:
                        _commandList.Add(new Command(ScanCommandNames.EPCSearch_withAntPC, m_IntControl.getv4Command(0x30, ScanCommandBytes.getUHF_EPC_CMDs, new byte[] { 0x09, 0x01, 0x01 }),
                            new CommandInfo.MaxWaitTime(operationTime_ms), new CommandInfo.ErrorHandling(false, true)));
                        break;
                }
            }
            else
            {
                // TagSystem is a bit mask, and each family whose bit is set gets one search
                // command in the round. For protocol 3000, ISO 15693 and ISO 14443-B are also
                // searched when only their anticollision bit is set. A protocol type not listed
                // adds no search, so the round holds only REPEAT_ALL.
                uint tagSystem = m_IntControl.ConnectionSettings.TagSystem;
                switch (m_IntControl.ConnectionSettings.ProtocolType)
                {
                    case Protocol_Types.ProtocolType_3000:
                        _commandList.Add(new Command(ReaderCommandNames.ReadReaderID, m_IntControl.get3000Command(0xF6, null)));
                        if ((tagSystem & MaskValues.Mask_ISO15693) != 0 || (tagSystem & MaskValues.Mask_ISO15696Antiollision) != 0)
                            _commandList.Add(new Command(ScanCommandNames.ISO15693Search, m_IntControl.get3000Command(ScanCommandBytes.getISO15693_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((tagSystem & MaskValues.Mask_ISO14443B) != 0 || (tagSystem & MaskValues.Mask_ISO14443Antiollision) != 0)
                            _commandList.Add(new Command(ScanCommandNames.ISO14443BSearch, m_IntControl.get3000Command(ScanCommandBytes.getISO14443B_CMD, new byte[] { 0x00 }), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((tagSystem & MaskValues.Mask_iIDL) != 0)
                            _commandList.Add(new Command(ScanCommandNames.iIDLSearch, m_IntControl.get3000Command(ScanCommandBytes.getIIDL_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((tagSystem & MaskValues.Mask_iIDG) != 0)
                            _commandList.Add(new Command(ScanCommandNames.iIDGSearch, m_IntControl.get3000Command(ScanCommandBytes.getIIDG_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((tagSystem & MaskValues.Mask_ICODE) != 0)
                            _commandList.Add(new Command(ScanCommandNames.ICODESearch, m_IntControl.get3000Command(ScanCommandBytes.getICODE_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((tagSystem & MaskValues.Mask_PICOTAG) != 0)
                            _commandList.Add(new Command(ScanCommandNames.PicoTAGSearch, m_IntControl.get3000Command(ScanCommandBytes.getPicoTAG_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((tagSystem & MaskValues.Mask_iIDD) != 0)
                            _commandList.Add(new Command(ScanCommandNames.iIDDSearch, m_IntControl.get3000Command(ScanCommandBytes.getIIDD_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((tagSystem & MaskValues.Mask_LEGIC) != 0)
                            _commandList.Add(new Command(ScanCommandNames.LEGICSearch, m_IntControl.get3000Command(ScanCommandBytes.getLEGIC_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((tagSystem & MaskValues.Mask_ISO14443A) != 0)
                            _commandList.Add(new Command(ScanCommandNames.ISO14443ASearch, m_IntControl.get3000Command(ScanCommandBytes.getISO14443A_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        break;
                    case Protocol_Types.ProtocolType_iIDBUS:
                        _commandList.Add(new Command(ReaderCommandNames.ReadReaderID, m_IntControl.getv4Command(0x10, Reader_CMDs.GetReaderInformation, StdParams.GET)));
                        if ((tagSystem & MaskValues.Mask_ISO15693) != 0)
                            _commandList.Add(new Command(ScanCommandNames.ISO15693Search, m_IntControl.getv4Command(0x50, ScanCommandBytes.getHF_ISO15693_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((tagSystem & MaskValues.Mask_ISO14443A) != 0)
                            _commandList.Add(new Command(ScanCommandNames.ISO14443ASearch, m_IntControl.getv4Command(0x50, ScanCommandBytes.getHF_ISO14443A_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((tagSystem & MaskValues.Mask_ISO14443B) != 0)
                            _commandList.Add(new Command(ScanCommandNames.ISO14443BSearch, m_IntControl.getv4Command(0x50, ScanCommandBytes.getHF_ISO14443B_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((tagSystem & MaskValues.Mask_iIDG) != 0)
                            _commandList.Add(new Command(ScanCommandNames.iIDGSearch, m_IntControl.getv4Command(0x50, ScanCommandBytes.getHF_iIDG_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((tagSystem & MaskValues.Mask_LEGIC) != 0)
                            _commandList.Add(new Command(ScanCommandNames.LEGICSearch, m_IntControl.getv4Command(0x70, ScanCommandBytes.getLEGIC_UID_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));
                        break;
                }
            }

            // Appended after every search in the list. Button_Start_Click and UserControl_Unloaded
            // end the loop through CancelOperation.
            _commandList.Add(new Command("REPEAT_ALL"));
            m_IntControl.StartSendingCommands(_commandList);
            Tracer.WriteLine("StartSendingCommands searching procedure");
        }

        #endregion

        #region Transponders found

        /// <summary>
        /// Adds the transponder to the list, or counts it again when its UID is listed already.
        /// </summary>
        private void TransponderFound(string _tagIdStr, string _tagType)
        {
            Tracer.WriteLine("TransponderFound: " + _tagIdStr);
            // Callers run on the communication thread. Invoke moves the list update to the UI
            // thread and waits for it to finish.
            Dispatcher.Invoke(new Action(() =>
            {
                // Rows are matched on UID alone with a linear scan. The same UID reported under
                // another family adds to the existing row and keeps the first type.
                FoundTransponder row = listView_Transponders.Items.OfType<FoundTransponder>().FirstOrDefault(t => t.UID == _tagIdStr);
                if (row == null)
                {
                    listView_Transponders.Items.Add(new FoundTransponder() { UID = _tagIdStr, Type = _tagType, Count = 1 });
                }
                else
                {
                    row.Count++;
                    // FoundTransponder raises no change notifications, so the new Count is shown
                    // only after the list is refreshed.
                    listView_Transponders.Items.Refresh();
                }
            }));
        }

        /// <summary>
        /// The family names of ReadWriteDemoUserControl.UpdateLastTagInfoFound.
        /// </summary>
        private string GetTagType(CommandResultEventArgs e)
        {
            switch (e.OperationName)
            {
                case ScanCommandNames.ISO15693Search:
                    {
                        int memsize;
                        // The chip name comes from the answer bytes, and the memory size output is
                        // not used here. An empty name gives plain "ISO 15693", and a name gives
                        // "ISO 15693 (name)".
                        string chipName = TagType.getISO15693_ChipName(e.Data.ToArray(), out memsize);
                        if (!String.IsNullOrEmpty(chipName))
                        {
                            return "ISO 15693 (" + chipName + ")";
                        }
                        return "ISO 15693";
                    }
                case ScanCommandNames.iIDLSearch:
                    return "iID®-L";
                case ScanCommandNames.iIDGSearch:
                    return "iID®-G";
                case ScanCommandNames.iIDDSearch:
                    return "iID®-D";
                case ScanCommandNames.ICODESearch:
                    return "ICODE";
                case ScanCommandNames.LEGICSearch:
                    return "LEGIC";
                case ScanCommandNames.PicoTAGSearch:
                    return "PicoTag";
                case ScanCommandNames.ISO14443ASearch:
                    return "ISO 14443-A";
                case ScanCommandNames.ISO14443BSearch:
                    return "ISO 14443-B";
                case ScanCommandNames.EPCSearch:
                case ScanCommandNames.EPCSearch_withAnt:
                case ScanCommandNames.EPCSearch_withAntPC:
                    return "ISO 18000-6C";
                // Operation names not listed above give an empty type.
                default:
                    return "";
            }
        }

        /// <summary>
        /// Every EPC of a UHF search answer, parsed as EpcSelectWindow does: without antenna, the
        /// count and then length + EPC bytes per transponder; with antenna, the first byte dropped
        /// and then groups of antenna number, count and length + bytes (PC + UII when extended).
        /// </summary>
        private List<string> GetEPCList(byte[] _answer, string _opName)
        {
            // The answer is copied into a list so that parsed bytes can be removed from the front.
            // For example, the Standard answer 02 03 11 22 33 02 44 55 gives count 2, then "11 22
            // 33" and "44 55". An answer shorter than its length bytes claim makes GetRange throw,
            // and the caller's catch then lists none of its EPCs.
            List<string> epcList = new List<string>();
            List<byte> answer = new List<byte>(_answer);
            int i, count;
            byte[] epc;
            if (_opName == ScanCommandNames.EPCSearch)
            {
                count = answer[0];
                answer.RemoveAt(0);
                for (i = 0; i < count; i++)
                {
                    epc = answer.GetRange(1, answer[0]).ToArray();
                    answer.RemoveRange(0, epc.Length + 1);
                    epcList.Add(HEXString.FromByteArray(epc, " "));
                }
                return epcList;
            }
            // Antenna example: xx 01 02 02 AA BB 01 CC. Dropping xx leaves antenna 01 with count
            // 02, which gives the entries "AA BB" and "CC". The list is then empty, so the loop
            // ends. A group with count 0 only removes its two header bytes.
            answer.RemoveAt(0);
            while (answer.Count > 0)
            {
                count = answer[1];
                answer.RemoveRange(0, 2);
                for (i = 0; i < count; i++)
                {
                    epc = answer.GetRange(1, answer[0]).ToArray();
                    answer.RemoveRange(0, epc.Length + 1);
                    // The extended form uses the UII text representation, not plain hex. Its UIDs
                    // therefore match rows only within the same form, and an EPC seen by two
                    // antennas is reported once per antenna.
                    if (_opName == ScanCommandNames.EPCSearch_withAntPC)
                        epcList.Add(new UHF_TagUII(epc).GetDefaultTextRepresentation());
                    else
                        epcList.Add(HEXString.FromByteArray(epc, " "));
                }
            }
            return epcList;
        }

        #endregion

        #region Help

        /// <summary>
        /// A short help text owned by WindowOwner.
        /// </summary>
        public void ShowHelp()
        {
            // Public, so a host can call it directly, and it is also reached from
            // Button_Help_Click. It blocks until the user closes the box.
            MessageBox.Show(WindowOwner, "The SCAN demo searches continuously for every transponder family the reader supports.\n\nEach transponder found is listed once with its UID (or EPC), its type and how often it was seen.\n\nStart/Stop starts or stops the search, Clear empties the list.", "Help", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        #endregion
    }
}
