/*
 * Handles the editing, loading, saving and dataset navigation controls of the read/write demo,
 * plus the reader checks and the completion callbacks of tag operations. The edit handler
 * snapshots the data controls in panelScroll, shows an edit dialog, and then reconciles the panel
 * with the returned list by position. Loading a config or dataset file replaces m_DatasetParams
 * and refreshes the controls, and the dataset buttons move DatasetPointer and reload the selected
 * dataset. The read, compare, write and lock callbacks act on whichever of m_OperationBlock or
 * m_OperationIndividual is active, then hand off to OperationCompleted or start a follow-up
 * search. UI changes from callbacks and reader checks go through Dispatcher.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using microsensys.DevTools;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;
using System.Windows;
using System.Windows.Controls;
using Control_RWdemo.HelperClasses;
using SharedClasses;
using Control_RWdemo.SecondaryWindows;
using SharedControls.HelperWindows;
using SharedControls.MaskControls;

namespace Control_RWdemo
{
    /// <summary>
    /// Interaction logic for ReadWriteDemoUserControl.xaml
    /// </summary>
    public partial class ReadWriteDemoUserControl : UserControl
    {
        #region ***** [UI Events] *****

        /// <summary>
        /// What this does depends on CurrentMode. BASIC only seeds one 8-byte control when the
        /// panel is empty. ADVANCED and RAW snapshot every panel child as a ControlInfo, show the
        /// matching edit dialog, and on OK rebuild the panel from the dialog's list. Any exception
        /// is only traced, so a failure partway through leaves the panel as far as it got.
        /// </summary>
        private void Button_EditControlList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<ControlInfo> list_currentInfo = new List<ControlInfo>();

                // ADVANCED controls get consecutive start offsets from the running sum of lengths,
                // so lengths 4, 8 and 2 yield RWFrom values 0, 4 and 12.
                int offsetTo = 0;
                switch (CurrentMode)
                {
                    case RwDemoDataMode.BASIC:
                        {
                            //insert first control!
                            if (panelScroll.Children.Count == 0)
                            {
                                // The Tag is set to false once a control exists, mirroring
                                // Button_Clear_Click, which sets it to true after emptying the
                                // panel.
                                AddNewControl(RwDemoDataMode.BASIC, new ControlInfo() { RWLength = 8 });
                                button_EditControlList.Tag = false;
                            }

                            UI_SetProcessIdle();
                            break;
                        }

                    case RwDemoDataMode.ADVANCED:
                        {
                            // The foreach casts each child to DataControl_Types, so the panel must
                            // hold only that type in this mode. Otherwise the cast throws before
                            // the dialog opens and the outer catch traces it.
                            foreach (SecondaryControls.DataControl_Types _type_control in panelScroll.Children)
                            {
                                list_currentInfo.Add(new ControlInfo()
                                {
                                    Contents = _type_control.ContentString,
                                    ContentBytes = _type_control.ContentBytes,
                                    DataType = _type_control.DataType,
                                    IsFixedField = _type_control.IsFixedField,
                                    OperationTitle = _type_control.Title,
                                    RWFrom = offsetTo,
                                    RWLength = _type_control.RWLength
                                });
                                offsetTo += _type_control.RWLength;
                            }

                            EditListWindow_Types editWindow = new EditListWindow_Types { Owner = WindowOwner };
                            editWindow.SetCurrentControlsInfo(list_currentInfo.ToArray());

                            Tracer.WriteLine("Show Edit Controls Dialog");

                            editWindow.ShowDialog();
                            // Cancel leaves the panel untouched. On OK the stored dataset data is
                            // discarded first, because its field layout is tied to the controls
                            // being changed.
                            if (editWindow.DialogResult.Value)
                            {
                                //delete datasets data
                                ResetDatasetInfo(true);

                                UI_SetProcessIdle();

                                SecondaryControls.EditListControl_Types[] newControlsList = editWindow.GetControls();
                                // Entries are applied by position. A new entry is inserted at
                                // index i, and an existing one overwrites the child currently at
                                // index i. For example, panel [A, B] with returned [A', new, B']
                                // updates A, inserts the new control at 1, which shifts B to 2,
                                // and then updates B.
                                for (var i = 0; i < newControlsList.Length; i++)
                                {
                                    if (newControlsList[i].IsNew)
                                    {
                                        AddNewControl_Types(newControlsList[i].OperationTitle, newControlsList[i].DataType, newControlsList[i].DataLength, i);
                                        Tracer.WriteLine("Control inserted");
                                    }
                                    else
                                    {
                                        SecondaryControls.DataControl_Types editControl = panelScroll.Children[i] as SecondaryControls.DataControl_Types;
                                        editControl.Title = newControlsList[i].OperationTitle;
                                        editControl.RWLength = newControlsList[i].DataLength;
                                        editControl.DataType = newControlsList[i].DataType;
                                        // Type or length may have changed, so the control
                                        // re-evaluates its error display against its current
                                        // contents.
                                        editControl.UpdateUiError();
                                        Tracer.WriteLine("Control info updated");
                                    }
                                }

                                //remove rest or controls
                                while (panelScroll.Children.Count > newControlsList.Length)
                                {
                                    panelScroll.Children.Remove(panelScroll.Children[panelScroll.Children.Count - 1]);
                                }
                            }
                            break;
                        }

                    // RAW mode keeps each hex control's own RWFrom instead of accumulating
                    // offsets. The view type comes from DataType_ToChangeViews.
                    case RwDemoDataMode.RAW:
                        {
                            foreach (SecondaryControls.DataControl_Hex _hex_control in panelScroll.Children)
                            {
                                list_currentInfo.Add(new ControlInfo()
                                {
                                    Contents = _hex_control.ContentString,
                                    ContentBytes = _hex_control.ContentBytes,
                                    DataType = _hex_control.DataType_ToChangeViews,
                                    IsFixedField = _hex_control.IsFixedField,
                                    OperationTitle = _hex_control.Title,
                                    RWFrom = _hex_control.RWFrom,
                                    RWLength = _hex_control.RWLength
                                });
                            }

                            EditListWindow_Hex editWindow = new EditListWindow_Hex { Owner = WindowOwner };
                            editWindow.SetCurrentControlsInfo(list_currentInfo.ToArray());

                            Tracer.WriteLine("Show Edit Controls Dialog");

                            editWindow.ShowDialog();
                            if (editWindow.DialogResult.Value)
                            {
                                //delete datasets data
                                ResetDatasetInfo(true);

                                UI_SetProcessIdle();

                                SecondaryControls.EditListControl_Hex[] controlList = editWindow.GetControls();
                                for (var i = 0; i < controlList.Length; i++)
                                {
                                    if (controlList[i].IsNew)
                                    {
                                        // Newly added hex controls always start as data_fill,
                                        // whatever type the dialog entry carries. Only existing
                                        // controls take the dialog's DataType below.
                                        AddNewControl_Hex(controlList[i].OperationTitle, controlList[i].From, controlList[i].Length, DataTypeEnum.data_fill, i);
                                        Tracer.WriteLine("Control inserted");
                                    }
                                    else
                                    {
                                        SecondaryControls.DataControl_Hex dataControl_ex =
                                            panelScroll.Children[i] as SecondaryControls.DataControl_Hex;
                                        dataControl_ex.Title = controlList[i].OperationTitle;
                                        dataControl_ex.RWFrom = controlList[i].From;
                                        dataControl_ex.RWLength = controlList[i].Length;
                                        dataControl_ex.RWTo = controlList[i].To;
                                        dataControl_ex.DataType_ToChangeViews = controlList[i].DataType;
                                        // A data_skip control is marked as a fixed field, and any
                                        // other type clears the flag.
                                        dataControl_ex.IsFixedField = (dataControl_ex.DataType_ToChangeViews == DataTypeEnum.data_skip);
                                        Tracer.WriteLine("Control info updated");
                                    }
                                }

                                //remove rest or controls
                                while (panelScroll.Children.Count > controlList.Length)
                                {
                                    panelScroll.Children.Remove(panelScroll.Children[panelScroll.Children.Count - 1]);
                                }
                            }
                            break;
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
        /// Empties the panel, flags the list as empty through the Tag, and discards dataset info.
        /// The config-file load path also calls this with null arguments before applying the loaded
        /// file.
        /// </summary>
        private void Button_Clear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                panelScroll.Children.Clear();

                button_EditControlList.Tag = true;
                
                ResetDatasetInfo(true);

                UI_SetProcessIdle();

                Tracer.WriteLine("All controls deleted");
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Opens the tag-system mask dialog, but returns at once for a UHF interface.
        /// </summary>
        private void Button_SettingsMask_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Tracer.WriteLine("Settings [Mask] button pressed");

                if (m_IntControl.ConnectionSettings.InterfaceType == (short)(interfaceTypes.type_uhf))
                {
                    return;
                }

                try
                {
                    // While a read or write loop runs, its button Tag reads "Stop", and invoking
                    // the click handler again pauses it before the dialog opens. The surrounding
                    // empty catch absorbs a null or non-string Tag.
                    if (((string)button_Read.Tag).CompareTo("Stop") == 0)
                    {
                        Button_Read_Click(null, null);
                        Tracer.WriteLine("Procedure paused from Settings button");
                    }
                }
                catch { }

                try
                {
                    if (((string)button_Write.Tag).CompareTo("Stop") == 0)
                    {
                        Button_Write_Click(null, null);
                        Tracer.WriteLine("Procedure paused from Settings button");
                    }
                }
                catch { }


                // The supported mask list is set only for protocol types pt_3000 and pt_raw; other
                // protocols leave the window's default. The selected mask replaces TagSystem only
                // on OK, but the current value is traced in hex either way.
                MaskWindow newMaskWindow = new MaskWindow(m_IntControl.ConnectionSettings.InterfaceType, m_IntControl.ConnectionSettings.TagSystem) { Owner = WindowOwner };
                if (m_IntControl.ConnectionSettings.ProtocolType == (short)(protocolType.pt_3000))
                {
                    newMaskWindow.SetSupportedMask(m_currentlySupportedMask_3000);
                }
                if (m_IntControl.ConnectionSettings.ProtocolType == (short)(protocolType.pt_raw))
                {
                    newMaskWindow.SetSupportedMask(m_currentlySupportedMask_v4);
                }

                Tracer.WriteLine("Supported Mask set");
                Tracer.WriteLine("Show dialog");
                newMaskWindow.ShowDialog();
                if (newMaskWindow.DialogResult.Value)
                {
                    m_IntControl.ConnectionSettings.TagSystem = newMaskWindow.SelectedMask;
                }
                Tracer.WriteLine(String.Format("Selected Mask: {0:X}", m_IntControl.ConnectionSettings.TagSystem));
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Outside INIT tool mode only an info dialog appears. Otherwise the user first chooses
        /// between loading a config file (XML) and a dataset file (CSV).
        /// </summary>
        private void Button_LoadConfigFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Tracer.WriteLine("Load File Button pressed");

                if (!m_IsInitTool)
                {
                    InitToolInfoWindow infoWindow = new InitToolInfoWindow { Owner = WindowOwner, Description = InitToolDescription };
                    Tracer.WriteLine("TEXTdemo -> Show INITTool Info dialog");
                    infoWindow.ShowDialog();
                }
                else
                {
                    LoadFileTypeSelectWindow loadFileSelectWindow = new LoadFileTypeSelectWindow() { Owner = WindowOwner };
                    loadFileSelectWindow.SetConfigButtonControls(new SecondaryControls.DataControl_Hex("Example1", 0,4), new SecondaryControls.DataControl_Hex("Example2", 4,4));
                    
                    Tracer.WriteLine("Show LoadFileType dialog");
                    
                    // A cancelled type selection returns without touching any state.
                    if (!loadFileSelectWindow.ShowDialog().Value)
                    {
                        return;
                    }

                    if (loadFileSelectWindow.IsConfigFile) //config file::
                    {
                        try
                        {
                            Tracer.WriteLine("Config File selected");
                            var openFileDialog = new Microsoft.Win32.OpenFileDialog
                            {
                                Filter = "ConfigFiles (*.xml)|*.xml",
                                Multiselect = false,
                                InitialDirectory = Folder.SpecialFolders.Personal,
                                CheckPathExists = true
                            };

                            Tracer.WriteLine("Show Open Config File Dialog");

                            if (openFileDialog.ShowDialog().Value)
                            {
                                Tracer.WriteLine("OK Pressed");

                                string filenamepath = openFileDialog.FileName;

                                // The panel and dataset info are cleared before the file is
                                // parsed. A file that then fails to load leaves an empty panel
                                // behind.
                                Button_Clear_Click(null, null);

                                Settings.RWDemoSettings settings;
                                // LoadFromXML reports success through its return value, and
                                // settings is only used when it returned true.
                                if (microsensys.DevTools.Serializer.XML.LoadFromXML(filenamepath, out settings))
                                {
                                    Tracer.WriteLine("Config file successfully load");

                                    m_DatasetParams.LastLoadedFile = openFileDialog.SafeFileName;

                                    m_DatasetParams.DatasetList = settings.Datasets;
                                    // The pointer starts at 1, the same first value used after
                                    // loading a dataset file.
                                    m_DatasetParams.DatasetPointer = 1;

                                    //get datasets:
                                    if (m_DatasetParams.DatasetsPresent)
                                    {
                                        Tracer.WriteLine("Datasets included in Config File!");
                                        ShowDatasetsControls();
                                        // The total label is shown as "/ N" next to the editable
                                        // current-dataset box.
                                        label_TotalDatasets.Text = string.Format("/ {0}", m_DatasetParams.DatasetList.Count);
                                    }
                                    else
                                    {
                                        HideDatasetsControls();
                                    }

                                    // The file name is stored on the settings object before
                                    // ReadSettings receives it.
                                    settings.LastLoadedConfigFileName = openFileDialog.SafeFileName;
                                    ReadSettings(settings);
                                }
                                else
                                {
                                    // The panel was already cleared above, so after this message
                                    // the control stays empty.
                                    MessageBox.Show(WindowOwner, "Config file could not be loaded", "Load error", MessageBoxButton.OK, MessageBoxImage.Error);
                                    Tracer.WriteLine("Config file could not be load");
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception in the config path shows a generic error and aborts.
                            // The outer catch is not reached.
                            MessageBox.Show(WindowOwner, "Error loading Config File");
                            Tracer.WriteLine(ex.ToString());
                            Tracer.WriteLine(ex.StackTrace);
                            return;
                        }
                    }
                    else
                    {
                        try
                        {
                            Tracer.WriteLine("Dataset file selected");
                            var openFileDialog = new Microsoft.Win32.OpenFileDialog
                            {
                                Filter = "Dataset Files (*.csv)|*.csv",
                                Multiselect = false,
                                InitialDirectory = Folder.SpecialFolders.Personal,
                                CheckPathExists = true
                            };

                            Tracer.WriteLine("Show Open Dataset File Dialog");

                            if (openFileDialog.ShowDialog().Value)
                            {
                                Tracer.WriteLine("OK Pressed");

                                // The old list and file name are cleared and the dataset controls
                                // hidden before reading. A failure below therefore leaves the
                                // dataset controls hidden.
                                m_DatasetParams.DatasetList.Clear();
                                m_DatasetParams.LastLoadedDatasetFile = "";

                                HideDatasetsControls();
                                m_DatasetParams.DatasetList = InitToolDataset.GetDatasetsFromFile(openFileDialog.FileName);
                                // Null or empty results are thrown into the local catch, which
                                // shows the error and resets the list.
                                if (m_DatasetParams.DatasetList == null)
                                {
                                    throw new Exception("DatasetList is null after reading file");
                                }

                                if (m_DatasetParams.DatasetList.Count <= 0)
                                {
                                    throw new Exception("DatasetList is empty after reading file");
                                }

                                // Only the first dataset's field count is compared with the number
                                // of controls. With more fields, the user picks columns and the
                                // list is filtered to them. For example, a 6-column file with 4
                                // controls goes to the selection window with 4 as the target
                                // count. With fewer fields, or a cancelled selection, loading
                                // fails.
                                if (m_DatasetParams.DatasetList[0].ContentList.Count != panelScroll.Children.Count)
                                {
                                    Tracer.WriteLine("Current config file and dataset file are not compatible");
                                    Tracer.WriteLine(string.Format("Datasets: {0}, Controls: {1}", m_DatasetParams.DatasetList[0].ContentList.Count, panelScroll.Children.Count));

                                    if (m_DatasetParams.DatasetList[0].ContentList.Count > panelScroll.Children.Count)
                                    {
                                        SelectDatasetContentsWindow selectDatasetContentsWindow = new SelectDatasetContentsWindow(m_DatasetParams.DatasetList, panelScroll.Children.Count) { Owner = WindowOwner };
                                        if (!selectDatasetContentsWindow.ShowDialog().Value)
                                        {
                                            throw new Exception("Number of fields in Dataset is different of number of controls in SW");
                                        }
                                        else
                                        {
                                            m_DatasetParams.DatasetList = InitToolDataset.GetFilteredDatasets(m_DatasetParams.DatasetList, selectDatasetContentsWindow.SelectedColumnIndexes);
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception("Number of fields in Dataset is different of number of controls in SW");
                                    }
                                }
                                // The pointer restarts at 1 and the first dataset is pushed into
                                // the controls right away.
                                m_DatasetParams.DatasetPointer = 1;

                                ShowDatasetsControls();
                                label_TotalDatasets.Text = string.Format("/ {0}", m_DatasetParams.DatasetList.Count);
                                LoadDatasetContentsToControls(m_DatasetParams.DatasetPointer);

                                m_DatasetParams.LastLoadedDatasetFile = openFileDialog.SafeFileName;
                                textBlock_DatasetFile.Text = openFileDialog.SafeFileName;

                                UI_SetProcessIdle();

                                Tracer.WriteLine("Datasets load");

                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(WindowOwner, "Error loading Dataset File");
                            // The list is replaced with an empty one rather than left null. The
                            // next dataset load calls Clear on it first.
                            m_DatasetParams.DatasetList = new List<InitToolDataset>();

                            Tracer.WriteLine(ex.ToString());
                            Tracer.WriteLine(ex.StackTrace);
                            return;
                        }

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
        /// Serializes the current state from GetSettings to a chosen XML file. Only on success are
        /// the file name recorded and the config-file label shown. A failed save is traced but not
        /// reported to the user.
        /// </summary>
        private void Button_SaveConfigFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Tracer.WriteLine("Save Config File Button pressed");

                if (!m_IsInitTool)
                {
                    InitToolInfoWindow infoWindow = new InitToolInfoWindow { Owner = WindowOwner, Description = InitToolDescription };
                    Tracer.WriteLine("TEXTdemo -> Show INITTool Info Dialog");
                    infoWindow.ShowDialog();
                }
                else
                {
                    Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog
                    {
                        Filter = "ConfigFiles (*.xml)|*.xml",
                        InitialDirectory = Folder.SpecialFolders.Personal,
                        CheckPathExists = true,
                        OverwritePrompt = true
                    };

                    Tracer.WriteLine("Show SaveFile Dialog");

                    if (saveFileDialog.ShowDialog().Value)
                    {
                        Tracer.WriteLine("OK Pressed");

                        string filenamepath = saveFileDialog.FileName;
                        Settings.RWDemoSettings settings = GetSettings();

                        if (microsensys.DevTools.Serializer.XML.SaveToXML(filenamepath, settings))
                        {
                            m_DatasetParams.LastLoadedFile = saveFileDialog.SafeFileName;
                            textBlock_ConfigFile.Text = saveFileDialog.SafeFileName;
                            grid_ConfigFileName.Visibility = Visibility.Visible;

                            Tracer.WriteLine("Config File saved");
                        }
                        else
                        {
                            Tracer.WriteLine("ERROR! Config File could not be saved. Location: " + filenamepath);
                            return;
                        }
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
        /// Lock is only offered in INIT tool mode and not for UHF interfaces; both refusals reset
        /// IsChecked to false. Checking it requires confirming a permanent-lock warning. Yes shows
        /// the lock background, No unchecks it and marks the event handled. Unchecking hides the
        /// background. The sender is assumed to be a ToggleButton.
        /// </summary>
        private void ToggleButton_Lock_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Tracer.WriteLine("Lock ToggleButton pressed");

                if (m_IsInitTool)
                {
                    Tracer.WriteLine("INITTool");

                    if (m_IntControl.ConnectionSettings.InterfaceType == (short)(interfaceTypes.type_uhf))
                    {
                        Tracer.WriteLine("UHF selected! --> Not supported. Disable LOCK again");
                        MessageBox.Show(WindowOwner, "LOCK functionality is not currently supported for UHF readers");
                        (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked = false;
                    }
                    else
                    {
                        if ((sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked.Value)
                        {
                            Tracer.WriteLine("Show warning MessageBox");
                            if (MessageBox.Show(WindowOwner, "LOCK function enabled!\n\nIf LOCK function is enabled, the selected memory blocks will be permanently locked after write. Do you wish to proceed?",
                                "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                            {
                                Tracer.WriteLine("NO selected --> disable LOCK again");

                                e.Handled = true;
                                (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked = false;
                            }
                            else
                            {
                                colorBackground_Lock.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            colorBackground_Lock.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked = false;
                    InitToolInfoWindow infoWindow = new InitToolInfoWindow { Owner = WindowOwner, Description = InitToolDescription };
                    Tracer.WriteLine("TEXTdemo -> Show INITTool Info Dialog");
                    infoWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        private void Button_NextDataset_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Next Dataset button pressed");
            
            // The pointer is stepped without a bounds check here; LoadDatasetContentsToControls
            // receives the new value as is.
            m_DatasetParams.DatasetPointer += 1;
            LoadDatasetContentsToControls(m_DatasetParams.DatasetPointer);
        }
        private void Button_PrevDataset_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Previous Dataset button pressed");
            
            m_DatasetParams.DatasetPointer -= 1;
            LoadDatasetContentsToControls(m_DatasetParams.DatasetPointer);
        }

        private void TextBox_currentDataset_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // The whole input text must occur as a substring of the digit-and-backspace string.
            // Single digits pass, as do runs such as "12" or "345". "13" or any letter is blocked
            // by marking the event handled.
            if ("0123456789\b".IndexOf(e.Text) < 0)
            {
                e.Handled = true;
            }
        }

        private void TextBox_currentDataset_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                uint datasetNumber;
                // Only Enter commits the value. Text that does not parse as uint, such as an empty
                // box, is ignored. Any parsed number, including 0, is assigned directly.
                if (uint.TryParse(textBox_currentDataset.Text, out datasetNumber))
                {
                    m_DatasetParams.DatasetPointer = datasetNumber;
                    LoadDatasetContentsToControls(m_DatasetParams.DatasetPointer);
                }
            }
        }

        #endregion

        #region ***** [INITTool related] *****
        
        /// <summary>
        /// Returns true only when the reader is not in SPC mode and its frequency is usable, or no
        /// connection settings are stored. UI work runs through Dispatcher.Invoke, so the method
        /// can be called off the UI thread.
        /// </summary>
        public bool CheckReaderInformation()
        {
            if (m_ReaderInfo.IsSpcMode)
            {
                //SPC Mode
                Dispatcher.Invoke(delegate
                {
                    string appName = "iID® DEMOsoft";
                    if (m_IsInitTool)
                    {
                        appName = AppName;
                    }

                    // In SPC mode the user chooses to continue or leave. No cancels the operation,
                    // then either exits the process in INIT tool mode or asks the host to remove
                    // this control via ForceRemove. Yes stops the running script.
                    if (MessageBox.Show(WindowOwner, string.Format("Reader is configured in SPC Mode.\nIf the script is running, do you wish to temporary stop the script execution and continue using the {0}?", appName), "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    {
                        Tracer.WriteLine("Reader is configured in SPC mode. Unload control");
                        m_IntControl.CancelOperation();
                        if (m_IsInitTool)
                        {
                            Environment.Exit(0);
                        }
                        else
                        {
                            try
                            {
                                ForceRemove?.Invoke(this);
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        Tracer.WriteLine("Reader is configured in SPC mode. Stop Script");
                        PerformStopScript();
                    }

                    // This return only leaves the dispatched delegate; the method itself returns
                    // false below in both choices.
                    return;

                });
                return false;
            }
            else
            {
                //no SPC Mode --> check if frequency is supported
                if (!m_ReaderInfo.IsFrequencyOk)
                {
                    //frequency no compatible!
                    if (ReaderConnectionSettings.ExistReaderConnectionSettings())
                    {
                        Tracer.WriteLine("Configured frequency is not supported by Reader. Unload control");
                        m_IntControl.CancelOperation();
                        Dispatcher.Invoke(delegate
                        {
                            MessageBox.Show(WindowOwner, "Selected Frequency is not supported.\nPlease check reader iID®CONNECTIONtool parameters", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                        if (m_IsInitTool)
                        {
                            Environment.Exit(0);
                        }
                        else
                        {
                            try
                            {
                                ForceRemove?.Invoke(this);
                            }
                            catch { }
                        }
                        return false;
                    }
                    else
                    {
                        //no directly connected --> check supported interfaces
                        m_IntControl.ConnectionSettings.InterfaceType = (short)m_ReaderInfo.GetFirstSupportedInterfaceType();
                    }
                }

                //all checks ok
                Dispatcher.Invoke(delegate
                {
                    // The reader ID is shown and also kept in the Tag. The detecting window is
                    // closed and dropped, and the thread operation is reset to NONE before the UI
                    // returns to idle.
                    textBlock_ReaderID.Text = string.Format("{0}", m_ReaderInfo.IdNumber);
                    textBlock_ReaderID.Tag = m_ReaderInfo.IdNumber;

                    if (m_detectingWindow != null)
                    {
                        m_detectingWindow.Close();
                        m_detectingWindow = null;
                    }

                    m_threadOperation = ReaderOperations.NONE;
                    UI_SetProcessIdle();

                });
                return true;
            }
        }

        /// <summary>
        /// Maps the search operation name to a tag-type label and, where the code knows it, a
        /// memory size. An unmatched name leaves an empty type and "- unknown -".
        /// </summary>
        private void UpdateLastTagInfoFound(CommandResultEventArgs e, string _tagIdStr)
        {
            string tagType = "";
            string memSizeStr = "- unknown -";

            switch (e.OperationName)
            {
                case "search for ISO15693 transponder":
                    {
                        tagType = "ISO 15693";
                        int memsize;
                        // For ISO15693 the chip name and memory size come from the response bytes.
                        // A size of 0 or less keeps "- unknown -".
                        string chipName = TagType.getISO15693_ChipName(e.Data.ToArray(), out memsize);

                        if (!String.IsNullOrEmpty(chipName))
                        {
                            tagType += " (" + chipName + ")";
                        }

                        if (memsize > 0)
                            memSizeStr = string.Format("{0}", memsize);

                        break;
                    }
                case "search for iID-L transponder":
                    tagType = "iID®-L";
                    break;
                case "search for iID-G transponder":
                    tagType = "iID®-G";
                    memSizeStr = string.Format("{0}", 2000);
                    break;
                case "search for iID-D transponder":
                    tagType = "iID®-D";
                    break;
                case "search for 64Bit RO transponder":
                    tagType = "64bit RO";
                    break;
                case "search for ICODE transponder":
                    tagType = "ICODE";
                    memSizeStr = string.Format("{0}", 4 * 3);
                    break;
                case "search for LEGIC transponder":
                    tagType = "LEGIC";
                    break;
                case "search for inside contactless pico-TAG transponder":
                    tagType = "PicoTag";
                    // 0x07E8 prints as 2024, so the label reads "2024/4048".
                    memSizeStr = string.Format("{0}/{1}", 0x07E8, (0x07E8*2));
                    break;

                case "search for ISO14443-A transponder":
                    tagType = "ISO 14443-A";
                    break;
                case "search for ISO14443-B transponder":
                    tagType = "ISO 14443-B";
                    break;

                case "search for UHF transponder":
                case "search for UHF transponder IND0906":
                case "search for UHF transponder extended":
                    tagType = "ISO 18000-6C";
                    break;
            }

            // Labels are set on the UI thread. UpdateNtagMemLength later appends to the type label
            // and overwrites the memory label, so it must run after this method.
            Dispatcher.Invoke(new Action(() =>
                    {
                        textBlock_LastTag_UID.Text = _tagIdStr;
                        textBlock_LastTag_Type.Text = tagType;
                        textBlock_LastTag_MemBytes.Text = memSizeStr;
                    }));

            if (m_IsInitTool)
            {
                // Logging info is created only in INIT tool mode, from version, reader ID, tag
                // system, UID and type. UpdateNtagMemLength extends its TagType later.
                m_currentLoggingInfo = new XmlLoggingInfo(StringVersion, m_ReaderInfo.IdNumber, m_IntControl.ConnectionSettings.TagSystem, _tagIdStr, tagType);
            }
        }
        /// <summary>
        /// Reads byte 2 as the vendor code and byte 6 as the size code, so the array needs at least
        /// 7 bytes or indexing throws. For example, vendor 0x02 with size 0x11 appends " (NTAG215)"
        /// and sets 126 * 4 = 504 bytes. An unmatched pair appends nothing but still resets the
        /// memory label to "- unknown -".
        /// </summary>
        private void UpdateNtagMemLength(byte[] _ntagGetVersionBytes)
        {
            string tagType = "";
            string memSizeStr = "- unknown -";

            byte vendorId = _ntagGetVersionBytes[2];
            byte memorySize;
            switch (vendorId)
            {
                case 0x01:
                    memorySize = _ntagGetVersionBytes[6];
                    switch (memorySize)
                    {
                        case 0x0B: //210
                            tagType = " (NTAG210)";
                            memSizeStr = string.Format("{0}", 12 * 4);
                            break;

                        case 0x0E: //212
                            tagType = " (NTAG212)";
                            memSizeStr = string.Format("{0}", 32 * 4);
                            break;
                    }
                    break;
                case 0x02:
                    memorySize = _ntagGetVersionBytes[6];
                    switch (memorySize)
                    {
                        case 0x0F: //213
                            tagType = " (NTAG213)";
                            memSizeStr = string.Format("{0}", 36 * 4);
                            break;

                        case 0x11: //215
                            tagType = " (NTAG215)";
                            memSizeStr = string.Format("{0}", 126 * 4);
                            break;

                        case 0x13: //216
                            tagType = " (NTAG216)";
                            memSizeStr = string.Format("{0}", 222 * 4);
                            break;
                    }
                    break;
                case 0x04: //NXP
                    memorySize = _ntagGetVersionBytes[6];
                    switch (memorySize)
                    {
                        case 0x0F: //213
                            tagType = " (NTAG213)";
                            memSizeStr = string.Format("{0}", 36 * 4);
                            break;

                        case 0x13: //216
                            tagType = " (NTAG216)";
                            memSizeStr = string.Format("{0}", 222 * 4);
                            break;
                    }
                    break;
                case 0x05: //infineon
                    memorySize = _ntagGetVersionBytes[6];
                    switch (memorySize)
                    {
                        case 0x13:
                            tagType = " (NTAG)";
                            memSizeStr = string.Format("{0}", 222 * 4);
                            break;

                        case 0x15:
                            tagType = " (NTAG)";
                            memSizeStr = string.Format("{0}", 222 * 4 * 2);
                            break;
                    }
                    break;
            }


            Dispatcher.Invoke(new Action(() =>
            {
                // The suffix is appended to the label already set, e.g. "ISO 14443-A" becomes "ISO
                // 14443-A (NTAG213)".
                textBlock_LastTag_Type.Text += tagType;
                textBlock_LastTag_MemBytes.Text = memSizeStr;
            }));

            // The null check covers the case where no tag was logged yet; logging info exists only
            // after UpdateLastTagInfoFound ran in INIT tool mode.
            if (m_IsInitTool && m_currentLoggingInfo != null)
            {
                m_currentLoggingInfo.TagType += tagType;
            }
        }
        #endregion

        #region ***** [Callbacks] *****

        /// <summary>
        /// Removes the first BlockByteOffset bytes before passing the rest to the active operation.
        /// For example, an offset of 2 on 10 read bytes leaves 8. If the offset exceeds the count,
        /// RemoveRange throws and only a trace line follows. Either way the temporary bytes are
        /// cleared and the operation is completed as a non-write.
        /// </summary>
        private void ReadOperationCompleted(List<byte> _data)
        {
            Tracer.WriteLine("ReadOperationCompleted");

            try
            {
                if (m_OperationBlock.IsActive)
                {
                    _data.RemoveRange(0, m_Offset.BlockByteOffset);
                    Dispatcher.Invoke(new Action(() => m_OperationBlock.SetContentBytes(_data.ToArray())));
                }

                if (m_OperationIndividual.IsActive)
                {
                    _data.RemoveRange(0, m_Offset.BlockByteOffset);
                    Dispatcher.Invoke(() => m_OperationIndividual.SetContentBytes(_data.ToArray()));
                }
            }
            catch
            {
                Tracer.WriteLine("Exception updating content Bytes");
            }

            m_localTempBytes.Clear();
            OperationCompleted(false, false);
        }
        /// <summary>
        /// Checks data read back before locking. The expected bytes are the block operation's whole
        /// content, or the individual operation's next write data. Only the expected length is
        /// compared, so reading 8 bytes to check 4 looks at the first 4. A shorter read fails at
        /// once. With neither operation active, the result is true.
        /// </summary>
        private bool ReadToCompareOperationCompleted(byte[] _data)
        {
            Tracer.WriteLine("ReadToCompareOperationCompleted");

            bool dataCorrect = true;
            byte[] dataToTest = null;

            if (m_OperationBlock.IsActive)
            {
                dataToTest = m_OperationBlock.GetContentBytes();
            }

            if (m_OperationIndividual.IsActive)
            {
                m_OperationIndividual.GetNextOperationParameters(out _, out _, out dataToTest);
            }

            if (dataToTest != null)
            {
                if (_data.Length < dataToTest.Length)
                {
                    dataCorrect = false;
                }

                if (dataCorrect)
                {
                    for (int i = 0; i < dataToTest.Length; i++)
                    {
                        if (_data[i] != dataToTest[i])
                        {
                            dataCorrect = false;
                            break;
                        }
                    }
                }
            }

            if (!dataCorrect)
            {
                Dispatcher.Invoke(new Action(() => MessageBox.Show(WindowOwner, "Write procedure is not successfully completed.\nThe data in the transponder is different at the desired to lock.\nPlease try again", "Write procedure failed", MessageBoxButton.OK, MessageBoxImage.Error)));
                Tracer.WriteLine("Compare failed!");
                // A mismatch shows an error and stops the procedure, and false tells the caller
                // not to go on to lock.
                PerformUserStop();
            }

            return dataCorrect;
        }

        /// <summary>
        /// Without lock, a write finishes the operation as a write. With lock enabled, a block
        /// WRITE_AND_LOCK is turned into LOCK and a new tag search starts, so completion comes
        /// later from LockCompleted. An active individual operation completes directly here.
        /// </summary>
        private void WriteCompleted()
        {
            Tracer.WriteLine("WriteCompleted");

            if (!IsLockEnable)
            {
                OperationCompleted(true, false);
                return;
            }

            if (m_OperationBlock.IsActive)
            {
                if (m_OperationBlock.OperationType == RWOperations.WRITE_AND_LOCK)
                {
                    m_OperationBlock.OperationType = RWOperations.LOCK;
                    StartSearchingForTAG();
                }
            }

            if (m_OperationIndividual.IsActive)
            {
                OperationCompleted(true, false);
            }
        }
        /// <summary>
        /// Only the block operation records its locked state. Completion is always reported as a
        /// locked write.
        /// </summary>
        private void LockCompleted()
        {
            Tracer.WriteLine("LockCompleted");

            if (m_OperationBlock.IsActive)
            {
                m_OperationBlock.SetLocked();
            }

            OperationCompleted(true, true);
        }

        #endregion
    }
}
