/*
 * Builds the command lists this control sends through m_IntControl, manages the read/write data
 * controls in panelScroll, and writes log files. StartLockOperation and PerformStopScript pass
 * their finished lists to m_IntControl.StartSendingCommands. The Read and Write button handlers of
 * each data control do not send commands themselves: when m_threadOperation is NONE they reset
 * m_OperationBlock and m_OperationIndividual, load the running controls into
 * m_OperationIndividual, lock the UI with UI_SetProcessRunning and then call StartSearchingForTAG.
 * GetEPCCode picks one UHF tag out of a search response, asking the user in a dialog when several
 * were found. LogResult writes an XML and a CSV file for non-READ operations, but only when
 * m_IsInitTool is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using microsensys.DevTools;
using microsensys.DevTools.Converter;
using microsensys.DevTools.DataStructures;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;
using static microsensys.DevTools.Communication.InterfaceControl.CommandInfo;
using microsensys.DevTools.Communication.Protocols;
using Control_RWdemo.HelperClasses;
using Control_RWdemo.Commands;
using Control_RWdemo.SecondaryControls;
using Control_RWdemo.SecondaryWindows;
using Control_RWdemo.Help;
using Control_RWdemo.Settings;
using SharedClasses;

namespace Control_RWdemo
{
    public partial class ReadWriteDemoUserControl
    {
        /// <summary>
        /// Builds and starts the lock commands for the found TAG
        /// </summary>
        /// <param name="_tagID">string representing the _UID array</param>
        /// <param name="_bytesToLock">
        /// null -> standard lock function, covering all bytes according to the _from and _length parameters
        /// custom lock function if the bool[] is given - this is usually obtained from the TAG lock settings
        /// </param>
        private void StartLockOperation(string _opName, byte[] _UID, string _tagID, int _from, int _length, bool[] _bytesToLock = null, byte _antenna = 255)
        {
            // The UID is traced as hex bytes separated by spaces; the _opName value is logged
            // under the "TagFound" label.
            Tracer.WriteLine(string.Format("StartLock. TagFound: {0}, ID: {1}, From: {2}, Length: {3}", _opName, HEXString.FromByteArray(_UID, " "), _from, _length));

            // Temporary bytes and pico-TAG parameters from an earlier operation are cleared before
            // the new command list is built.
            m_localTempBytes.Clear();
            byte singleBlockLength = 0;
            byte tagOffset = 0;         //always add this offset from the incoming _from byte before sending - e.g. for ISO15693 TAGs, first block is block 0

            m_PicoTagParams.Reset();

            // Only the standard lock branch further down assigns and uses this value; the custom
            // branch works from _bytesToLock instead.
            int searchEndBlockTotal;

            //create the Commands for the operation
            List<Command> cmdListToBeSent = new List<Command>();

            // Only the ISO15693 case assigns this flag. Every other case returns early, so it
            // always has a value when the protocol switch below sends it with the set-option-flag
            // command.
            byte flag;

            //Prepare search command and specific parameters
            switch (_opName)
            {
                // The only supported path. The usual search and read commands are queued first, so
                // the tag is found before any lock command runs.
                case "search for ISO15693 transponder":
                    //add the standard search commands to the cmdListToBeSent list
                    cmdListToBeSent.AddRange(GetReadOperationCommands(_opName, _UID, _tagID, _from, _length, _antenna));

                    //determine ISO option flag
                    flag = TagType.getTAGISOTypeFlag(_UID);

                    // The flag chooses the block size in bytes and the block number added to every
                    // computed block index. These two values drive all block arithmetic below.
                    switch (flag)
                    {
                        // Blocks are 8 bytes. The offset is 0 when TagType.is_iIDF accepts the UID
                        // and 0x0D otherwise.
                        case 0x81:
                            singleBlockLength = 0x08;
                            if (TagType.is_iIDF(_UID))
                            {
                                tagOffset = 0x00;
                            }
                            else
                            {
                                tagOffset = 0x0D;
                            }
                            break;
                        // Blocks are 8 bytes. Byte position 0 maps to block 3.
                        case 0xA0:
                            singleBlockLength = 0x08;
                            tagOffset = 0x03;
                            break;
                        // Any other flag value falls back to 4-byte blocks and no offset.
                        default:
                            //this is an ISO15693 specifiction where custom commands can be issued - not applicable in the iID® lock functionality
                            singleBlockLength = 0x04;   //unknown, just to make sure we have some valid length
                            tagOffset = 0x00;
                            break;
                    }

                    break;

                // The two named cases fall through to default together with every unknown
                // operation name.
                case "search for iID-G transponder":
                case "search for inside contactless pico-TAG transponder":
                default:
                    //not supported
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        // Dispatcher.Invoke is used because the message box must be created on the
                        // UI thread.
                        MessageBox.Show(WindowOwner, "Lock functionality is not supported for this type of TAG", "Lock Not supported!", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }));

                    Tracer.WriteLine("Lock not supported");

                    //stop here...
                    cmdListToBeSent.Add(new Command("lock is not possible with this TAG"));
                    // The list holds only a title-only command. It is still sent with LOCKING set,
                    // so the operation goes through the normal command-sending flow instead of
                    // being abandoned here.
                    m_threadOperation = ReaderOperations.LOCKING;
                    m_IntControl.StartSendingCommands(cmdListToBeSent);
                    return;
            }

            //*******************************************************************************************************************
            //SEARCH COMMANDS ARE BUILT - NOW ADD THE ACTUAL LOCK COMMANDS
            //*******************************************************************************************************************

            List<byte> listLockBlocks = new List<byte>();

            // Custom lock: a block is locked if at least one of its bytes is flagged true in
            // _bytesToLock. Worked case with 8-byte blocks, tagOffset 3 and _from 10: two false
            // entries are put in front (10 % 8 = 2), so flag index 3 lands at position 5. The list
            // is padded to 8 entries, and the first block number is 10 / 8 + 3 = 4. Block 4 is
            // therefore locked.
            if (_bytesToLock != null)
            {
                //blocks to be locked must be calculated according to the _bytesToLock array
                List<bool> temp = new List<bool>();
                // Leading false entries line the flag array up with block boundaries when _from
                // falls inside a block.
                for (int j = 0; j < _from % singleBlockLength; j++)
                {
                    temp.Insert(0, false);
                }

                temp.AddRange(_bytesToLock);

                // Padding to a multiple of 8 also gives a multiple of each block length used here
                // (8 or 4). Every GetRange call below therefore reads a full block.
                while (temp.Count % 8 != 0)
                {
                    temp.Add(false);
                }

                // The cast to byte wraps if the block number goes above 255.
                byte startedBlock = (byte)(_from / singleBlockLength + tagOffset);
                while (temp.Count > 0)
                {
                    // The break only stops checking the current block after its first flagged
                    // byte, so each block is added at most once.
                    foreach (bool b in temp.GetRange(0, singleBlockLength).ToArray())
                    {
                        if (b)
                        {
                            listLockBlocks.Add(startedBlock);
                            break;
                        }
                    }
                    // The block counter advances even for blocks that have no flagged bytes, so
                    // numbering stays in step with the flag array.
                    startedBlock++;
                    temp.RemoveRange(0, singleBlockLength);

                
                }

            }
            else
            {
                //standard lock - block numbers are calculated based on the send
                int startBlock = _from / singleBlockLength;
                // The byte offset inside the first block is stored in m_Offset for later use, for
                // example 2 when _from is 10 and blocks are 8 bytes.
                m_Offset.BlockByteOffset = (_from % singleBlockLength);

                // This is the index of the block holding the last byte. With _from 10, _length 12
                // and 8-byte blocks it is 21 / 8 = 2. Adding tagOffset 3 gives blocks 4 to 5
                // inclusive.
                searchEndBlockTotal = (_from + _length - 1) / singleBlockLength;

                //set the offset to read the correct block to start (e.g. in ISO15693 block 0 is the first one)
                startBlock += tagOffset;

                searchEndBlockTotal += tagOffset;

                // Every block from the first to the last touched block is locked, including partly
                // covered ones. A _length of 0 or less can leave the range empty or reduce it to
                // the first block.
                for (int i = startBlock; i <= searchEndBlockTotal; i++)
                {
                    listLockBlocks.Add((byte)i);
                }
            }




            // The same lock sequence is encoded for two reader protocols: one option-flag command,
            // then one lock command per block. For any other protocol type no lock commands are
            // added, and only the search commands and the final marker are sent.
            switch (m_IntControl.ConnectionSettings.ProtocolType)
            {
                case Protocol_Types.ProtocolType_3000:

                    //Option flag should be always set, in case the user first unlocks and then locks. Since unlock is not available for the moment, the set option can be removed...
                    cmdListToBeSent.Add(new Command("setting ISO15693 Option Flag", m_IntControl.get3000Command(LockCommandBytes.ISO15693_SetOptionFlag_CMD, new byte[] { flag })));

                    // Blocks are sent in list order: ascending for the standard path, and in
                    // flag-array order for the custom path.
                    foreach (byte b in listLockBlocks)
                    {
                        cmdListToBeSent.Add(new Command("locking ISO15693 block", m_IntControl.get3000Command(LockCommandBytes.ISO15693_LockBlock_CMD, new byte[] { b })));
                    }
                    break;

                // iIDBUS commands are built with getv4Command using the 0x50 command group. Each
                // parameter array starts with StdParams.SET_byte.
                case Protocol_Types.ProtocolType_iIDBUS:

                    //Option flag should be always set, in case the user first unlocks and then locks. Since unlock is not available for the moment, the set option can be removed...
                    cmdListToBeSent.Add(new Command("setting ISO15693 Option Flag", m_IntControl.getv4Command(0x50, LockCommandBytes.v4_ISO15693_SetOptionFlag_CMDs, new byte[] { microsensys.DevTools.Communication.Protocols.iIDv4.StdParams.SET_byte, flag })));

                    foreach (byte b in listLockBlocks)
                    {
                        cmdListToBeSent.Add(new Command("locking ISO15693 block", m_IntControl.getv4Command(0x50, LockCommandBytes.v4_ISO15693_LockBlock_CMDs, new byte[] { microsensys.DevTools.Communication.Protocols.iIDv4.StdParams.SET_byte, b })));
                    }
                    break;
            }

            // The list ends with a title-only command named "lock completed".
            cmdListToBeSent.Add(new Command("lock completed"));

            // After locking, the operation state becomes READING_TO_COMPARE, not LOCKING, unlike
            // the unsupported-tag path above.
            m_threadOperation = ReaderOperations.READING_TO_COMPARE;

            // The progress bar range is set to the full count of commands, search commands
            // included, before sending starts.
            UI_UpdateProgressBar(0, cmdListToBeSent.Count);
            m_IntControl.StartSendingCommands(cmdListToBeSent);

            return;
        }

        /// <summary>
        /// Sends a fixed three-step sequence using iIDv4 reader commands in group 0x10: set
        /// StopScript, query the selected antenna, then a title-only "reader Detected" command. All
        /// three steps pass the same ErrorHandling(true, true) settings, and m_threadOperation is
        /// not changed here.
        /// </summary>
        void PerformStopScript()
        {
            //do stop script!
            List<Command> cmds = new List<Command>();

            cmds.Add(new Command("Stop Script", m_IntControl.getv4Command(0x10, microsensys.DevTools.Communication.Protocols.iIDv4.Reader_CMDs.StopScript, microsensys.DevTools.Communication.Protocols.iIDv4.StdParams.SET), null, new ErrorHandling(true, true)));
            cmds.Add(new Command("get Antenna Info", m_IntControl.getv4Command(0x10, microsensys.DevTools.Communication.Protocols.iIDv4.Reader_CMDs.SelectAntenna, microsensys.DevTools.Communication.Protocols.iIDv4.StdParams.GET), null, new ErrorHandling(true, true)));
            cmds.Add(new Command("reader Detected"));

            m_IntControl.StartSendingCommands(cmds);
        }


        /// <summary>
        /// Re-creates a data control from a saved ControlInfo for the given mode. A null
        /// ControlInfo adds nothing. An unknown mode also adds nothing.
        /// </summary>
        void AddNewControl(RwDemoDataMode _mode, ControlInfo _controlInfo)
        {
            switch (_mode)
            {
                case RwDemoDataMode.BASIC:
                    if (_controlInfo != null)
                    {
                        var control = AddNewControl_Text(_controlInfo.OperationTitle, _controlInfo.RWLength);
                        // The saved bytes are applied after construction, because the factory
                        // method only takes the title and length.
                        control.ContentBytes = _controlInfo.ContentBytes;
                    }
                    break;
                case RwDemoDataMode.ADVANCED:
                    if (_controlInfo != null)
                    {
                        DataControl_Types control = AddNewControl_Types(_controlInfo.OperationTitle, _controlInfo.DataType, _controlInfo.RWLength);
                        control.ContentBytes = _controlInfo.ContentBytes;


                        // In advanced mode, if the text rendered from the loaded bytes begins with
                        // the \x03 control character, the field is shown empty.
                        if (control.ContentString.StartsWith("\x03"))
                        {
                            control.ContentString = "";
                        }
                    }
                    break;
                case RwDemoDataMode.RAW:
                    if (_controlInfo != null)
                    {
                        DataControl_Hex control = AddNewControl_Hex(_controlInfo.OperationTitle, _controlInfo.RWFrom, _controlInfo.RWLength, _controlInfo.DataType);
                        control.ContentBytes = _controlInfo.ContentBytes;

                        // A data_skip field in raw mode is marked as fixed, so its range is kept
                        // when it is shown.
                        if (_controlInfo.DataType == DataTypeEnum.data_skip)
                            control.IsFixedField = true;
                    }
                    break;
            }
        }


        /// <summary>
        /// Creates a hex data control, wires its read, write and remove events to this class, and
        /// places it in panelScroll. The default position int.MaxValue always means append.
        /// </summary>
        DataControl_Hex AddNewControl_Hex(string _operationTitle, int _from, int _length, DataTypeEnum _dataType, int _position = int.MaxValue)
        {
            var control = new DataControl_Hex(_operationTitle, _from, _length)
            {
                DataType_ToChangeViews = _dataType
            };
            control.StartReadButtonPressed += DataControl_Hex_StartReadButtonPressed;
            control.StartWriteButtonPressed += DataControl_Hex_StartWriteButtonPressed;
            control.RemoveButton_AddClickHandler(DataControl_RemoveButtonPressed);

            // A position equal to the current child count also inserts at the end. Larger values
            // fall through to Add.
            if (_position <= panelScroll.Children.Count)
            {
                panelScroll.Children.Insert(_position, control);
            }
            else
            {
                panelScroll.Children.Add(control);
            }

            // Scrolls the panel so the new control is visible.
            control.BringIntoView();

            return control;
        }

        /// <summary>
        /// Same placement rules as AddNewControl_Hex. The text control also receives
        /// m_CharReplaceSettings, and its length is fixed but its start position is not given here.
        /// </summary>
        DataControl_Text AddNewControl_Text(string _operationTitle, int _length, int _position = int.MaxValue)
        {
            var control = new DataControl_Text(_operationTitle, _length, m_CharReplaceSettings);
            control.StartReadButtonPressed += DataControl_Text_StartReadButtonPressed;
            control.StartWriteButtonPressed += DataControl_Text_StartWriteButtonPressed;
            control.RemoveButton_AddClickHandler(DataControl_RemoveButtonPressed);

            if (_position <= panelScroll.Children.Count)
            {
                panelScroll.Children.Insert(_position, control);
            }
            else
            {
                panelScroll.Children.Add(control);
            }

            control.BringIntoView();

            return control;
        }

        /// <summary>
        /// Same placement rules as AddNewControl_Hex. The typed control gets both its data type and
        /// the character replacement settings.
        /// </summary>
        DataControl_Types AddNewControl_Types(string _operationTitle, DataTypeEnum _dataType, int _length, int _position = int.MaxValue)
        {
            var control = new DataControl_Types(_operationTitle, _dataType, _length, m_CharReplaceSettings);
            control.StartReadButtonPressed += DataControl_Type_StartReadButtonPressed;
            control.StartWriteButtonPressed += DataControl_Type_StartWriteButtonPressed;
            control.RemoveButton_AddClickHandler(DataControl_RemoveButtonPressed);


            if (_position <= panelScroll.Children.Count)
            {
                panelScroll.Children.Insert(_position, control);
            }
            else
            {
                panelScroll.Children.Add(control);
            }


            control.BringIntoView();

            return control;
        }

        #region event handling

        /// <summary>
        /// The six read/write handlers below differ only in the sender type they cast to and in
        /// whether READ or WRITE is passed to m_OperationIndividual. A sender of a different type
        /// gives null from the cast, and the resulting exception is caught and traced at the end.
        /// </summary>
        void DataControl_Type_StartReadButtonPressed(object sender)
        {
            try
            {
                // If the control reports that it is not running, the press counts as a stop for
                // the whole process, whatever operation is active.
                if (!(sender as DataControl_Types).IsRunning)
                {
                    Tracer.WriteLine("DataControl_Hex Stop pressed");

                    //if any of the other user controls is either reading or writing, directly stop...
                    PerformUserStop();
                }
                else
                {
                    // A start request is ignored without any message while another reader
                    // operation is in progress.
                    if (m_threadOperation == ReaderOperations.NONE)
                    {
                        Tracer.WriteLine("DataControl_Hex Play pressed");

                        //preset the bool to make sure no traces from previous started operation are left 
                        m_stoppedByUser = false;

                        //Prepare Block[0] and Block[1] operation parameters
                        m_OperationBlock.Reset();
                        m_OperationIndividual.Reset();

                        // Only controls whose state matches ControlFilterOption.RUNNING are
                        // collected from the panel, so only those take part in this individual
                        // operation.
                        m_OperationIndividual.SetProcedureParameters(RWOperations.READ, ControlFunctions.GetControls(panelScroll.Children), ControlFilterOption.RUNNING);
                        m_OperationIndividual.IsActive = true;

                        //preset the bool to make sure no traces from previous started operation are left 
                        m_stoppedByUser = false;

                        // The UI is locked before the tag search starts, so no other button can
                        // start a second operation in the meantime.
                        UI_SetProcessRunning();
                        StartSearchingForTAG();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        void DataControl_Type_StartWriteButtonPressed(object sender)
        {
            try
            {
                if (!(sender as DataControl_Types).IsRunning)
                {
                    Tracer.WriteLine("DataControl_Hex Stop pressed");

                    //if any of the other user controls is either reading or writing, directly stop...
                    PerformUserStop();
                }
                else
                {
                    if (m_threadOperation == ReaderOperations.NONE)
                    {
                        Tracer.WriteLine("DataControl_Hex Play pressed");

                        //preset the bool to make sure no traces from previous started operation are left 
                        m_stoppedByUser = false;

                        //Prepare Block[0] and Block[1] operation parameters
                        m_OperationBlock.Reset();
                        m_OperationIndividual.Reset();

                        // Write counterpart of the typed-control read handler; only
                        // RWOperations.WRITE differs.
                        m_OperationIndividual.SetProcedureParameters(RWOperations.WRITE, ControlFunctions.GetControls(panelScroll.Children), ControlFilterOption.RUNNING);
                        m_OperationIndividual.IsActive = true;

                        //preset the bool to make sure no traces from previous started operation are left 
                        m_stoppedByUser = false;

                        UI_SetProcessRunning();
                        StartSearchingForTAG();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }


        /// <summary>
        /// Read handler for text controls, following the same rules as the typed-control handler.
        /// </summary>
        void DataControl_Text_StartReadButtonPressed(object sender)
        {
            try
            {
                if (!(sender as DataControl_Text).IsRunning)
                {
                    Tracer.WriteLine("DataControl_Hex Stop pressed");

                    //if any of the other user controls is either reading or writing, directly stop...
                    PerformUserStop();
                }
                else
                {
                    if (m_threadOperation == ReaderOperations.NONE)
                    {
                        Tracer.WriteLine("DataControl_Hex Play pressed");

                        //preset the bool to make sure no traces from previous started operation are left 
                        m_stoppedByUser = false;

                        //Prepare Block[0] and Block[1] operation parameters
                        m_OperationBlock.Reset();
                        m_OperationIndividual.Reset();

                        m_OperationIndividual.SetProcedureParameters(RWOperations.READ, ControlFunctions.GetControls(panelScroll.Children), ControlFilterOption.RUNNING);
                        m_OperationIndividual.IsActive = true;

                        //preset the bool to make sure no traces from previous started operation are left 
                        m_stoppedByUser = false;

                        UI_SetProcessRunning();
                        StartSearchingForTAG();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Write handler for text controls.
        /// </summary>
        void DataControl_Text_StartWriteButtonPressed(object sender)
        {
            try
            {
                if (!(sender as DataControl_Text).IsRunning)
                {
                    Tracer.WriteLine("DataControl_Hex Stop pressed");

                    //if any of the other user controls is either reading or writing, directly stop...
                    PerformUserStop();
                }
                else
                {
                    if (m_threadOperation == ReaderOperations.NONE)
                    {
                        Tracer.WriteLine("DataControl_Hex Play pressed");

                        //preset the bool to make sure no traces from previous started operation are left 
                        m_stoppedByUser = false;

                        //Prepare Block[0] and Block[1] operation parameters
                        m_OperationBlock.Reset();
                        m_OperationIndividual.Reset();

                        m_OperationIndividual.SetProcedureParameters(RWOperations.WRITE, ControlFunctions.GetControls(panelScroll.Children), ControlFilterOption.RUNNING);
                        m_OperationIndividual.IsActive = true;

                        //preset the bool to make sure no traces from previous started operation are left 
                        m_stoppedByUser = false;

                        UI_SetProcessRunning();
                        StartSearchingForTAG();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }


        /// <summary>
        /// Read handler for hex controls.
        /// </summary>
        void DataControl_Hex_StartReadButtonPressed(object sender)
        {
            try
            {
                if (!(sender as DataControl_Hex).IsRunning)
                {
                    Tracer.WriteLine("DataControl_Hex Stop pressed");

                    //if any of the other user controls is either reading or writing, directly stop...
                    PerformUserStop();
                }
                else
                {
                    if (m_threadOperation == ReaderOperations.NONE)
                    {
                        Tracer.WriteLine("DataControl_Hex Play pressed");

                        //preset the bool to make sure no traces from previous started operation are left 
                        m_stoppedByUser = false;

                        //Prepare Block[0] and Block[1] operation parameters
                        m_OperationBlock.Reset();
                        m_OperationIndividual.Reset();

                        m_OperationIndividual.SetProcedureParameters(RWOperations.READ, ControlFunctions.GetControls(panelScroll.Children), ControlFilterOption.RUNNING);
                        m_OperationIndividual.IsActive = true;

                        //preset the bool to make sure no traces from previous started operation are left 
                        m_stoppedByUser = false;

                        UI_SetProcessRunning();
                        StartSearchingForTAG();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }


        /// <summary>
        /// Write handler for hex controls.
        /// </summary>
        void DataControl_Hex_StartWriteButtonPressed(object sender)
        {
            try
            {
                if (!(sender as DataControl_Hex).IsRunning)
                {
                    Tracer.WriteLine("DataControl_Hex Stop pressed");

                    //if any of the other user controls is either reading or writing, directly stop...
                    PerformUserStop();
                }
                else
                {
                    if (m_threadOperation == ReaderOperations.NONE)
                    {
                        Tracer.WriteLine("DataControl_Hex Play pressed");

                        //preset the bool to make sure no traces from previous started operation are left 
                        m_stoppedByUser = false;

                        //Prepare Block[0] and Block[1] operation parameters
                        m_OperationBlock.Reset();
                        m_OperationIndividual.Reset();

                        m_OperationIndividual.SetProcedureParameters(RWOperations.WRITE, ControlFunctions.GetControls(panelScroll.Children), ControlFilterOption.RUNNING);
                        m_OperationIndividual.IsActive = true;

                        //preset the bool to make sure no traces from previous started operation are left 
                        m_stoppedByUser = false;

                        UI_SetProcessRunning();
                        StartSearchingForTAG();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs after a data control's remove button is clicked. In INIT tool mode the dataset
        /// information is reset. The UI is then returned to idle.
        /// </summary>
        void DataControl_RemoveButtonPressed(object sender, RoutedEventArgs e)
        {
            try
            {
                Tracer.WriteLine("Remove RWControl pressed");

                if (m_IsInitTool)
                {
                    ResetDatasetInfo(true);
                }

                //update "edit list" UI according to the items to be removed
                if (panelScroll.Children.Count == 0)
                {
                    // When the panel has no children left, the edit-list button's Tag is set to
                    // true.
                    button_EditControlList.Tag = true;
                }

                UI_SetProcessIdle();

            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        #endregion



        #region private methods


        /// <summary>
        /// Extracts the UII bytes of one tag from a search response, and also returns its display
        /// string and antenna through the out parameters. If the user cancels the selection dialog,
        /// the method returns an empty list, an empty ID and int.MaxValue as the antenna.
        /// </summary>
        List<byte> GetEPCCode(byte[] _epcArray, string _opName, out string _tagIDstr, out int _selectedAntenna)
        {
            int antennaNumber;
            string tagId;

            // The out values are preset so every path returns defined results, including a
            // cancelled dialog.
            _tagIDstr = "";
            _selectedAntenna = int.MaxValue;

            List<byte> UIIBytes = new List<byte>();

            //if more than one EPC, pops up the dialog to select which tag you want to use the operation...
            if (_epcArray[0] > 1)
            {
                // The first byte of the response is read as the number of tags found. Any value
                // above 1 opens the selection dialog.
                Tracer.WriteLine("More than one EPC found -> Select EPC to be used to read/write");

                //preset to max value to avoid misselections
                antennaNumber = int.MaxValue;
                tagId = "";

                // Dispatcher.Invoke blocks until the modal dialog closes. The locals it sets are
                // therefore final when they are copied to the out parameters below.
                this.Dispatcher.Invoke((Action)(() =>
                    {
                        EpcSelectWindow w;

                        switch (_opName)
                        {
                            case "search for UHF transponder extended":
                                // The two boolean flags depend on the operation name; the antenna
                                // option follows m_ReaderInfo.HasMultipleAntenna.
                                w = new EpcSelectWindow(_epcArray, true, true, m_ReaderInfo.HasMultipleAntenna);
                                break;

                            case "search for UHF transponder IND0906":
                                w = new EpcSelectWindow(_epcArray, true, false, m_ReaderInfo.HasMultipleAntenna);
                                break;
                                
                                
                            case "search for UHF transponder":
                            default:
                                w = new EpcSelectWindow(_epcArray, false, false, m_ReaderInfo.HasMultipleAntenna);
                                antennaNumber = int.MaxValue;
                                break;
                        }

                        if (WindowOwner != null)
                        {
                            w.Owner = WindowOwner;
                        }


                        Tracer.WriteLine("Show EPCSelect dialog");
                        w.ShowDialog();


                        // Only a confirmed dialog fills the result. Otherwise the preset empty
                        // values stay.
                        if (w.DialogResult.Value)
                        {
                            UIIBytes.AddRange(w.SelectedUII);
                            tagId = w.SelectedUIIstr;
                            antennaNumber = w.AntennaToSelect;
                        }
                    }));

                _selectedAntenna = antennaNumber;
                _tagIDstr = tagId;
            }
            else
            {
                //Remove Num_EPCs and DSFID from the beginning
                List<byte> temporaryList = new List<byte>();
                // The response is copied so that removing bytes from it does not change the
                // caller's array.
                temporaryList.AddRange(_epcArray);

                switch (_opName)
                {
                    // Expected layout after the count byte: antenna, a nonzero byte, length L,
                    // then L UII bytes. Example: [1, 2, 5, 4, AA, BB, CC, DD] gives antenna 2 and
                    // UII AA BB CC DD. If the byte after the antenna is zero, it is dropped and
                    // the next byte is read as a new antenna.
                    case "search for UHF transponder extended":
                        //In this case we are sure that it will be UII, so simply remove antenna number and length
                        _selectedAntenna = 1;
                        // Drops the tag count byte.
                        temporaryList.RemoveAt(0);

                        while (temporaryList.Count > 0)
                        {
                            //no mask, get size and tag id
                            _selectedAntenna = temporaryList[0];
                            temporaryList.RemoveAt(0);
                            if (temporaryList[0] > 0)
                            {
                                temporaryList.RemoveAt(0);
                                // GetRange starts at 1 because index 0 still holds the length
                                // byte. UHF_TagUII then provides both the text form and the UII
                                // bytes.
                                UHF_TagUII tag = new UHF_TagUII(temporaryList.GetRange(1, temporaryList[0]).ToArray());
                                _tagIDstr = tag.GetDefaultTextRepresentation();
                                UIIBytes.AddRange(tag.GetUIIBytes());
                                break;
                            }
                            else
                            {
                                temporaryList.RemoveAt(0);
                            }
                        }
                        break;

                    // Same byte layout as the extended case, but the UII bytes are used as-is and
                    // the ID is their plain hex string.
                    case "search for UHF transponder IND0906":
                        //In this case we are sure that it will be UII, so simply remove antenna number and length
                        _selectedAntenna = 1;
                        temporaryList.RemoveAt(0);

                        while (temporaryList.Count > 0)
                        {
                            //no mask, get size and tag id
                            _selectedAntenna = temporaryList[0];
                            temporaryList.RemoveAt(0);
                            if (temporaryList[0] > 0)
                            {
                                temporaryList.RemoveAt(0);
                                UIIBytes.AddRange(temporaryList.GetRange(1, temporaryList[0]));
                                _tagIDstr = HEXString.FromByteArray(UIIBytes.ToArray());
                                break;
                            }
                            else
                            {
                                temporaryList.RemoveAt(0);
                            }
                        }
                        break;

                    case "search for UHF transponder":
                    // Single-tag default: the first two bytes are removed, and everything after
                    // them is the UII. The antenna is reported as int.MaxValue.
                    default:
                        _selectedAntenna = int.MaxValue;

                        //epcs available -> remove num epcs and dsfid according to mode
                        temporaryList.RemoveAt(0);
                        temporaryList.RemoveAt(0);
                        UIIBytes.AddRange(temporaryList.ToArray());
                        _tagIDstr = HEXString.FromByteArray(UIIBytes.ToArray());
                        break;
                }
            }

            return UIIBytes;
        }

        /// <summary>
        /// Logs a finished operation, only in INIT tool mode and only when _logInfo is not null.
        /// The timestamp and field information are written into _logInfo before the operation type
        /// is checked, so a READ still changes the object and then returns without writing a file.
        /// </summary>
        private void LogResult(XmlLoggingInfo _logInfo, ControlInfo[] _controlInfoList, bool[] _locked = null)
        {
            if (m_IsInitTool)
            {
                try
                {
                    if (_logInfo != null)
                    {
                        _logInfo.Timestamp = DateTime.Now;
                        
                        _logInfo.SetFieldInfo(_controlInfoList, _locked);
                        
                        string datasetFilesFolder;
                        string saveFileName;
                        switch (_logInfo.OperationType)
                        {
                            case "READ":
                                return;

                            case "WRITE":
                            default:
                                // With a datasets file name, files go into a date folder under
                                // that name, and the file name starts with the dataset number.
                                // Without one, the date folder sits directly under the documents
                                // folder.
                                if(!string.IsNullOrEmpty(_logInfo.DatasetsFileName))
                                {
                                    datasetFilesFolder = _logInfo.DatasetsFileName + "\\" + _logInfo.Timestamp.ToString("yyyy_MM_dd") + "\\";
                                    // Spaces are removed from the transponder ID. For example,
                                    // dataset 7 with ID "E0 04 01" gives a file name of the form
                                    // "7 - E00401 - yyyy_MM_dd__HH_mm_ss.xml".
                                    saveFileName = string.Format("{0} - {1} - {2}.xml", _logInfo.DatasetNumber, _logInfo.TransponderID.Replace(" ", ""), _logInfo.Timestamp.ToString("yyyy_MM_dd__HH_mm_ss"));
                                }
                                else
                                {
                                    datasetFilesFolder = _logInfo.Timestamp.ToString("yyyy_MM_dd") + "\\";
                                    saveFileName = string.Format("{0} - {1}.xml", _logInfo.TransponderID.Replace(" ", ""), _logInfo.Timestamp.ToString("yyyy_MM_dd__HH_mm_ss"));
                                }
                                
                                break;
                        }

                        // The relative folder is added to the user's INIT tool documents folder. A
                        // datasets name that is already an absolute path is still just appended.
                        string fullPath = microsensys.DevTools.Folder.SpecialFolders.getMicrosensysDocumentsFolder("iID® INITtool") + datasetFilesFolder;

                        //create day folder
                        if (!Folder.Exists(fullPath))
                        {
                            Folder.Create(fullPath);
                        }

                        //save xml file
                        if (!microsensys.DevTools.Serializer.XML.SaveToXML<XmlLoggingInfo>(fullPath + saveFileName, _logInfo))
                        {
                            Tracer.WriteLine("XML logging file could not be saved");
                        }

                        // The CSV file uses the same name as the XML file with the other
                        // extension.
                        saveFileName = saveFileName.Replace(".xml", ".csv");
                        // Columns are separated with the current culture's list separator, so the
                        // file opens as columns in spreadsheet tools that use the same locale.
                        string listSep = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;



                        // FileMode.Create overwrites an existing file with the same name, for
                        // example a second write within the same second.
                        using (StreamWriter sr = new StreamWriter(new FileStream(fullPath + saveFileName, FileMode.Create), Encoding.UTF8))
                        {
                            sr.AutoFlush = true;
                            sr.WriteLine("*******************************************************");
                            sr.WriteLine("INITtool ver.: " + _logInfo.INITtoolVersion + " logging file");
                            sr.WriteLine("*******************************************************");
                            sr.WriteLine("");
                            sr.WriteLine("");
                            sr.WriteLine("Timestamp" + listSep + _logInfo.Timestamp.ToString("yyyy-MM-dd HH:mm:ss"));
                            sr.WriteLine("Reader ID" + listSep + _logInfo.ReaderID.ToString());
                            sr.WriteLine("System Mask" + listSep + _logInfo.SystemMask.ToString());
                            sr.WriteLine("Operation Type" + listSep + _logInfo.OperationType);
                            sr.WriteLine("");
                            sr.WriteLine("Transponder ID" + listSep + _logInfo.TransponderID);
                            sr.WriteLine("TagType" + listSep + _logInfo.TagType);
                            sr.WriteLine("");
                            sr.WriteLine("Configuration file name" + listSep + _logInfo.ConfigFileName);
                            sr.WriteLine("Datasets file name" + listSep + _logInfo.DatasetsFileName);
                            sr.WriteLine("Dataset Number" + listSep + _logInfo.DatasetNumber.ToString());
                            string contents = "";
                            // Dataset contents are joined into a single row. The loop leaves a
                            // trailing separator, and one character is cut from the end to remove
                            // it.
                            if (_logInfo.DatasetContents != null)
                            {
                                foreach (string s in _logInfo.DatasetContents)
                                {
                                    contents += s + listSep;
                                }
                                if (contents.EndsWith(listSep))
                                {
                                    contents = contents.Substring(0, contents.Length - 1);
                                }
                            }
                            sr.WriteLine("Dataset Contents" + listSep + contents);
                            sr.WriteLine("");
                            sr.WriteLine("Written data:");
                            // Each row starts with a separator, so the first column stays empty
                            // and the data begins in the second column.
                            sr.WriteLine(string.Format("{0}From{0}Length{0}Type{0}Description{0}Contents{0}Hex", listSep));

                            // A null or empty WrittenContent list leaves only the header row in
                            // the written-data section.
                            if (_logInfo.WrittenContent != null && _logInfo.WrittenContent.Count > 0)
                            {
                                foreach (FieldInfo__ fi in _logInfo.WrittenContent)
                                {
                                    sr.WriteLine(string.Format("{0}{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}", listSep, fi.FromPosition, fi.Length, fi.DataType, fi.Description, fi.Content, fi.HexRepresentation));
                                }
                            }
                            sr.Flush();
                        }
                    }

                }
                catch (Exception ex)
                {
                    Tracer.WriteLine(ex.ToString());
                    Tracer.WriteLine(ex.StackTrace);
                }
            }
        }

        #endregion



        #region Help methods

        /// <summary>
        /// Show the Help window
        /// </summary>
        public void ShowHelp()
        {
            // Create new help window if doesn't existed or its closed
            if (m_helpWindow == null || m_helpWindow.IsClosed)
            {
                // The window opens for CurrentMode and is shown non-modally, owned by WindowOwner.
                m_helpWindow = new WindowHelp(CurrentMode);
                m_helpWindow.Owner = WindowOwner;
                m_helpWindow.Show();
            }
        }

        private void Button_Help_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Help button pressed");
            ShowHelp();
        }

        #endregion

        /// <summary>
        /// Puts the UI into the running state: disables the editing, config, mode, read and write
        /// controls and the data panel, starts the indeterminate progress animation, and clears the
        /// last-tag display. Dispatcher.Invoke allows callers on other threads to use it.
        /// </summary>
        void UI_SetProcessRunning()
        {
            // Each property is written only when it still differs from the target value, so
            // calling this again while already running changes nothing.
            this.Dispatcher.Invoke((Action)(() =>
                {
                    if (button_EditControlList.IsEnabled)
                    {
                        button_EditControlList.IsEnabled = false;
                    }
                    if (button_Clear.IsEnabled)
                    {
                        button_Clear.IsEnabled = false;
                    }
                    if (button_SettingsMask.IsEnabled)
                    {
                        button_SettingsMask.IsEnabled = false;
                    }
                    if (button_Help.IsEnabled)
                    {
                        button_Help.IsEnabled = false;
                    }
                    if (button_LoadConfigFile.IsEnabled)
                    {
                        button_LoadConfigFile.IsEnabled = false;
                    }
                    if (button_SaveConfigFile.IsEnabled)
                    {
                        button_SaveConfigFile.IsEnabled = false;
                    }
                    if (toggleButton_Lock.IsEnabled)
                    {
                        toggleButton_Lock.IsEnabled = false;
                    }
                    if (slider_Mode.IsEnabled)
                    {
                        slider_Mode.IsEnabled = false;
                    }
                    if (button_Read.IsEnabled)
                    {
                        button_Read.IsEnabled = false;
                    }
                    if (button_Write.IsEnabled)
                    {
                        button_Write.IsEnabled = false;
                    }
                    if (panelScroll.IsEnabled)
                    {
                        panelScroll.IsEnabled = false;
                    }
                    if (!progressBar1.IsIndeterminate)
                    {
                        progressBar1.IsIndeterminate = true;
                    }

                    //reset the last tag id
                    textBlock_LastTag_MemBytes.Text = "";
                    textBlock_LastTag_Type.Text = "";
                    textBlock_LastTag_UID.Text = "";

                }));
        }
    }
}
