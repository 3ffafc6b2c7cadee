/*
 * Builds the reader command lists for tag search and tag reads, and closes out finished
 * operations. StartSearchingForTAG picks commands by interface type, reader features, protocol and
 * the enabled tag-system mask bits, then passes the list to m_IntControl. StartReadOperation sends
 * a tag's read commands and sizes the progress bar to match. OperationCompleted ends a block
 * operation or a per-control operation; the per-control kind may start another search for its next
 * control first. m_threadOperation records the current phase: SEARCHING_TAG, READING_TAG or NONE.
 */
using microsensys.DevTools;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;
using SharedClasses;
using SharedControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using microsensys.DevTools.Communication.Protocols;
using microsensys.DevTools.Communication.Protocols.iIDv4;
using Control_RWdemo.HelperClasses;
using Control_RWdemo.Commands;

namespace Control_RWdemo
{
    public partial class ReadWriteDemoUserControl
    {
        /// <summary>
        /// The block and per-control cases are checked independently, so both run if both are
        /// active. Each case logs first, then advances the dataset after a write, then resets the
        /// UI, and finally beeps and shows a message. _showMemLocked only changes the message text,
        /// and only when _showDataWritten is set.
        /// </summary>
        private void OperationCompleted(bool _showDataWritten = false, bool _showMemLocked = false)
        {
            Tracer.WriteLine("OperationCompleted");

            if (m_OperationBlock.IsActive)
            {
                m_OperationBlock.SetOperationCompleted();

                Tracer.WriteLine("\tSave Log file if INITtool");
                LogResult(m_currentLoggingInfo, m_OperationBlock.GetControlsInfo(), m_OperationBlock.GetLockedControls());

                // A null logging info skips the dataset step. The operation type must be exactly
                // "WRITE".
                if (m_currentLoggingInfo != null && m_currentLoggingInfo.OperationType == "WRITE")
                {
                    // The next dataset is loaded before ProcessCompleted, so the idle UI reflects
                    // the new dataset state.
                    LoadNextDataset();
                }
                ProcessCompleted();

                if (m_beepEnabled)
                {
                    // Any exception from playing the sound is swallowed so the completion still
                    // finishes.
                    try
                    {
                        System.Media.SystemSounds.Beep.Play();
                    }
                    catch { }
                }

                if (_showDataWritten)
                {
                    if (_showMemLocked)
                    {
                        // Dispatcher.Invoke blocks the calling thread until the user dismisses the
                        // message.
                        Dispatcher.Invoke(() => { MessageBox.Show(WindowOwner, "DATA written to TAG & block locked successsfully"); });
                    }
                    else
                    {
                        Dispatcher.Invoke(() => { MessageBox.Show(WindowOwner, "DATA written to TAG successfully"); });
                    }
                }
            }


            if (m_OperationIndividual.IsActive)
            {
                m_OperationIndividual.SetOperationCompleted();

                // When another control remains, a fresh tag search starts for it, and no logging,
                // UI reset or message happens yet. These steps run only after the last control.
                if (m_OperationIndividual.GetNextOperationParameters(out int _from, out int _length, out byte[] _data))
                {
                    Tracer.WriteLine("\tStarting next control");
                    StartSearchingForTAG();
                }
                else
                {
                    Tracer.WriteLine("\tSave Log file if INITtool");
                    LogResult(m_currentLoggingInfo, m_OperationIndividual.GetControlsInfo(), m_OperationIndividual.GetLockedControls());

                    if (m_currentLoggingInfo != null && m_currentLoggingInfo.OperationType == "WRITE")
                    {
                        LoadNextDataset();
                    }
                    ProcessCompleted();

                    if (m_beepEnabled)
                    {
                        try
                        {
                            System.Media.SystemSounds.Beep.Play();
                        }
                        catch { }
                    }

                    if (_showDataWritten)
                    {
                        if (_showMemLocked)
                        {
                            Dispatcher.Invoke(() => { MessageBox.Show(WindowOwner, "DATA written to TAG & block locked successsfully"); });
                        }
                        else
                        {
                            Dispatcher.Invoke(() => { MessageBox.Show(WindowOwner, "DATA written to TAG successsful"); });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The flag is set before the interface operation is cancelled, and the running controls
        /// are then set idle. ProcessCompleted is not called here, so m_threadOperation and the
        /// buttons are left unchanged.
        /// </summary>
        private void PerformUserStop()
        {
            m_stoppedByUser = true;

            m_IntControl.CancelOperation();

            SetRunningControlsIdle();
        }

        /// <summary>
        /// Each operation kind is idled only if it is active.
        /// </summary>
        private void SetRunningControlsIdle()
        {
            if (m_OperationBlock.IsActive)
                m_OperationBlock.SetControlsIdle();

            if (m_OperationIndividual.IsActive)
                m_OperationIndividual.SetControlIdle();
        }

        /// <summary>
        /// Returns the phase to NONE and restores the idle button and progress state on the UI
        /// thread.
        /// </summary>
        private void ProcessCompleted()
        {
            Tracer.WriteLine("ProcessCompleted");
            m_threadOperation = ReaderOperations.NONE;            

            UI_SetProcessIdle();

            Tracer.WriteLine("Next Dataset selected if INITTool");
        }

        /// <summary>
        /// Resets the fail counter and the temporary bytes before a new search. The reader-ID
        /// command is added first, then the scan commands, and a REPEAT_ALL entry is added last.
        /// </summary>
        private void StartSearchingForTAG()
        {
            m_threadOperation = ReaderOperations.SEARCHING_TAG;
            Tracer.WriteLine("ThreadOperation = SEARCHING_TAG");
            m_failCounter = 0;

            m_localTempBytes.Clear();

            List<Command> _commandList = new List<Command>();
            // UHF interfaces get EPC scans; every other interface type goes to the protocol switch
            // below.
            if (m_IntControl.ConnectionSettings.InterfaceType == (short)(interfaceTypes.type_uhf))
            {
                if (m_ReaderInfo.HasMultipleAntenna)
                {
                    if (m_IntControl.ConnectionSettings.IsPCanReader || m_IntControl.ConnectionSettings.IsTcpReader || m_IntControl.ConnectionSettings.IsUdpReader)
                    {
                        // Networked or PCAN multi-antenna readers get the low byte of
                        // RemotePCanAddr forced to 0xFF, with the upper 24 bits kept. For example,
                        // 0x00001203 becomes 0x000012FF; an address already ending in 0xFF is left
                        // as is. The change is written back into the connection settings.
                        if ((m_IntControl.ConnectionSettings.RemotePCanAddr & 0xFF) != 0xFF)
                            m_IntControl.ConnectionSettings.RemotePCanAddr = (m_IntControl.ConnectionSettings.RemotePCanAddr & 0xFFFFFF00) + 0xFF;
                    }
                }
                _commandList.Add(new Command("reading Reader-ID", m_IntControl.getv4Command(0x10, Reader_CMDs.GetReaderInformation, StdParams.GET)));

                // The scan wait time is the reader's longest EPC read, raised to at least 500 ms.
                // For example, 300 gives 500, while 800 stays 800.
                int operationTime_ms = m_ReaderInfo.GetMaxReadEpcDuration_ms();
                if (operationTime_ms < 500)
                    operationTime_ms = 500;

                // The scan type only changes the ReadEPCCode parameters and whether an
                // antenna-select command comes first. Standard never selects an antenna.
                switch (m_ReaderInfo.SupportedUhfScan)
                {
                    case UHFScanType.Standard:
                        {
                            _commandList.Add(new Command("search for UHF transponder", m_IntControl.getv4Command(0x30, UHF_CMDs.ReadEPCCode, StdParams.GET),
                                new CommandInfo.MaxWaitTime(operationTime_ms), new CommandInfo.ErrorHandling(false, true)));
                        }
                        break;
                    case UHFScanType.IND0906:
                        {
                            // Antenna selection is added only for multi-antenna readers that are
                            // not PCAN, TCP or UDP. Readers reporting 8 or more antennas get one
                            // extra trailing parameter byte.
                            if (m_ReaderInfo.HasMultipleAntenna && !m_IntControl.ConnectionSettings.IsPCanReader && !m_IntControl.ConnectionSettings.IsTcpReader && !m_IntControl.ConnectionSettings.IsUdpReader)
                            {
                                if (m_ReaderInfo.NumberOfSupportedAntenna >= 8)
                                {
                                    _commandList.Add(new Command("select IND 0906 Antenna_", m_IntControl.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, 0xFF, 1 })));
                                }
                                else
                                {
                                    _commandList.Add(new Command("select IND 0906 Antenna_", m_IntControl.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, 0xFF })));
                                }
                            }
                            _commandList.Add(new Command("search for UHF transponder IND0906", m_IntControl.getv4Command(0x30, UHF_CMDs.ReadEPCCode, new byte[] { 9, 01 }),
                                new CommandInfo.MaxWaitTime(operationTime_ms), new CommandInfo.ErrorHandling(false, true)));
                        }
                        break;
                    case UHFScanType.Extended:
                    // Unknown scan types are built exactly like Extended.
                    default:
                        {
                            if (m_ReaderInfo.HasMultipleAntenna && !m_IntControl.ConnectionSettings.IsPCanReader && !m_IntControl.ConnectionSettings.IsTcpReader && !m_IntControl.ConnectionSettings.IsUdpReader)
                            {
                                if (m_ReaderInfo.NumberOfSupportedAntenna >= 8)
                                {
                                    _commandList.Add(new Command("select IND 0906 Antenna_", m_IntControl.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, 0xFF, 1 })));
                                }
                                else
                                {
                                    _commandList.Add(new Command("select IND 0906 Antenna_", m_IntControl.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, 0xFF })));
                                }
                            }
                            _commandList.Add(new Command("search for UHF transponder extended", m_IntControl.getv4Command(0x30, UHF_CMDs.ReadEPCCode, new byte[] { 0x09, 0x01, 0x01 }),
                                new CommandInfo.MaxWaitTime(operationTime_ms), new CommandInfo.ErrorHandling(false, true)));
                        }
                        break;
                }

            }
            else
            {
                // Protocol 3000 uses get3000Command and iIDBUS uses v4 commands. Any other
                // protocol adds no commands here, so only REPEAT_ALL is sent.
                switch (m_IntControl.ConnectionSettings.ProtocolType)
                {
                    case Protocol_Types.ProtocolType_3000:
                        _commandList.Add(new Command("reading Reader-ID", m_IntControl.get3000Command(0xF6, null)));
                        // The ISO15693 scan is added when either the plain bit or the
                        // anticollision bit is set; ISO14443-B below is handled the same way. Each
                        // set mask bit adds one scan, in this fixed order.
                        if ((m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_ISO15693) != 0 || (m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_ISO15696Antiollision) != 0)
                            _commandList.Add(new Command("search for ISO15693 transponder", m_IntControl.get3000Command(ScanCommandBytes.getISO15693_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));

                        if ((m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_ISO14443B) != 0 || (m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_ISO14443Antiollision) != 0)
                            _commandList.Add(new Command("search for ISO14443-B transponder", m_IntControl.get3000Command(ScanCommandBytes.getISO14443B_CMD, new byte[] { 0x00 }), null, new CommandInfo.ErrorHandling(false, true)));

                        if ((m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_iIDL) != 0)
                            _commandList.Add(new Command("search for iID-L transponder", m_IntControl.get3000Command(ScanCommandBytes.getIIDL_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));

                        if ((m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_iIDG) != 0)
                            _commandList.Add(new Command("search for iID-G transponder", m_IntControl.get3000Command(ScanCommandBytes.getIIDG_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));

                        if ((m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_ICODE) != 0)
                            _commandList.Add(new Command("search for ICODE transponder", m_IntControl.get3000Command(ScanCommandBytes.getICODE_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));

                        if ((m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_PICOTAG) != 0)
                            _commandList.Add(new Command("search for inside contactless pico-TAG transponder", m_IntControl.get3000Command(ScanCommandBytes.getPicoTAG_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));

                        if ((m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_iIDD) != 0)
                            _commandList.Add(new Command("search for iID-D transponder", m_IntControl.get3000Command(ScanCommandBytes.getIIDD_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));

                        if ((m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_LEGIC) != 0)
                            _commandList.Add(new Command("search for LEGIC transponder", m_IntControl.get3000Command(ScanCommandBytes.getLEGIC_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));

                        if ((m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_ISO14443A) != 0)
                        {
                            _commandList.Add(new Command("search for ISO14443-A transponder", m_IntControl.get3000Command(ScanCommandBytes.getISO14443A_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        }

                        break;
                    case Protocol_Types.ProtocolType_iIDBUS:
                        _commandList.Add(new Command("reading Reader-ID", m_IntControl.getv4Command(0x10, Reader_CMDs.GetReaderInformation, StdParams.GET)));

                        // On iIDBUS only five tag systems have a scan; other mask bits add
                        // nothing.
                        if ((m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_ISO15693) != 0)
                            _commandList.Add(new Command("search for ISO15693 transponder", m_IntControl.getv4Command(0x50, ScanCommandBytes.getHF_ISO15693_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));

                        if ((m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_ISO14443A) != 0)
                            _commandList.Add(new Command("search for ISO14443-A transponder", m_IntControl.getv4Command(0x50, ScanCommandBytes.getHF_ISO14443A_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));

                        if ((m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_ISO14443B) != 0)
                            _commandList.Add(new Command("search for ISO14443-B transponder", m_IntControl.getv4Command(0x50, ScanCommandBytes.getHF_ISO14443B_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));

                        if ((m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_iIDG) != 0)
                            _commandList.Add(new Command("search for iID-G transponder", m_IntControl.getv4Command(0x50, ScanCommandBytes.getHF_iIDG_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));

                        if ((m_IntControl.ConnectionSettings.TagSystem & MaskValues.Mask_LEGIC) != 0)
                            _commandList.Add(new Command("search for LEGIC transponder", m_IntControl.getv4Command(0x70, ScanCommandBytes.getLEGIC_UID_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));
                        break;
                }
            }

            _commandList.Add(new Command("REPEAT_ALL"));
            // The whole list is handed over at once.
            m_IntControl.StartSendingCommands(_commandList);
            Tracer.WriteLine("StartSendingCommands searching procedure");
        }

        /// <summary>
        /// The read commands come from GetReadOperationCommands. The progress bar is set to 0 of N,
        /// where N is the number of commands; for example, 4 commands give Maximum 4. An empty list
        /// leaves Maximum as it was. The antenna defaults to 0xFF.
        /// </summary>
        private void StartReadOperation(string _operationName, byte[] _uid, string _tagID, int _from, int _length, byte _antenna = 0xFF)
        {
            List<Command> _commandList = new List<Command>();

            _commandList.AddRange(GetReadOperationCommands(_operationName, _uid, _tagID, _from, _length, _antenna));

            m_threadOperation = ReaderOperations.READING_TAG;
            Tracer.WriteLine("ThreadOperation = READING_TAG");
            UI_UpdateProgressBar(0, _commandList.Count);

            m_IntControl.StartSendingCommands(_commandList);
        }
    }
}
