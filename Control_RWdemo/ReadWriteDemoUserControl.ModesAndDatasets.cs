/*
 * Switches the field controls in panelScroll between the BASIC, ADVANCED and RAW modes, restores
 * the idle UI, and copies dataset contents into the field controls. A slider change calls
 * ChangeControls, which reads the current fields and their mode from the panel. It checks whether
 * those fields fit the new mode and asks the user before fields would be dropped. It then rebuilds
 * the panel, and the slider handler stores the mode and the edit-list button state. UI helpers run
 * their work through the Dispatcher so they can be called from non-UI threads. Dataset helpers
 * write one dataset's strings into the field controls by position, and only when the counts match.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SharedClasses;
using System.Xml.Serialization;
using Control_RWdemo.SecondaryControls;
using Control_RWdemo.SecondaryWindows;
using Control_RWdemo.HelperClasses;
using Control_RWdemo.Settings;

namespace Control_RWdemo
{
    public partial class ReadWriteDemoUserControl 
    {
        /// <summary>
        /// Handler signature that carries only the sender, with no event arguments.
        /// </summary>
        public delegate void ForceRemoveEventHandler(object sender);

        /// <summary>
        /// Dispatcher.Invoke runs the body synchronously on the UI thread, so the UI is idle when
        /// this returns. Each check compares before assigning, so unchanged controls are not
        /// touched. button_EditControlList and button_SettingsMask are not forced on: they go back
        /// to the bool stored in their Tag.
        /// </summary>
        private void UI_SetProcessIdle()
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                // Tag must hold a boxed bool here; the unboxing cast throws if Tag is null or
                // holds another type.
                if (this.button_EditControlList.IsEnabled != (bool)this.button_EditControlList.Tag)
                {
                    this.button_EditControlList.IsEnabled = (bool)this.button_EditControlList.Tag;
                }
                if (this.button_Clear.IsEnabled != true)
                {
                    this.button_Clear.IsEnabled = true;
                }
                if (this.button_Help.IsEnabled != true)
                {
                    this.button_Help.IsEnabled = true;
                }
                if (this.button_LoadConfigFile.IsEnabled != true)
                {
                    this.button_LoadConfigFile.IsEnabled = true;
                }
                if (this.button_SaveConfigFile.IsEnabled != true)
                {
                    this.button_SaveConfigFile.IsEnabled = true;
                }
                if (this.toggleButton_Lock.IsEnabled != true)
                {
                    this.toggleButton_Lock.IsEnabled = true;
                }
                if (this.slider_Mode.IsEnabled != true)
                {
                    this.slider_Mode.IsEnabled = true;
                }
                if (this.button_Read.IsEnabled != true)
                {
                    this.button_Read.IsEnabled = true;
                }
                if (this.button_Write.IsEnabled != true)
                {
                    this.button_Write.IsEnabled = true;
                }
                if (this.panelScroll.IsEnabled != true)
                {
                    this.panelScroll.IsEnabled = true;
                }
                if (this.progressBar1.IsIndeterminate == true)
                {
                    this.progressBar1.IsIndeterminate = false;
                }
                // The progress value always goes back to 0, whatever the previous operation left.
                this.progressBar1.Value = 0;
                if (this.button_SettingsMask.IsEnabled != (bool)this.button_SettingsMask.Tag)
                {
                    this.button_SettingsMask.IsEnabled = (bool)this.button_SettingsMask.Tag;
                }
                // This overrides the enabling above. With at least one dataset loaded, Read and
                // the field panel stay disabled; a null or empty list leaves them enabled.
                if (this.m_DatasetParams.DatasetList != null && this.m_DatasetParams.DatasetList.Count > 0)
                {
                    this.button_Read.IsEnabled = false;
                    this.panelScroll.IsEnabled = false;
                }
            }));
        }

        /// <summary>
        /// A negative done count is ignored. The Int32.MinValue default means "keep the current
        /// total": only a positive total sets Maximum and switches off the indeterminate state. For
        /// example, (0, 5) sets Maximum 5 and Value 0; a later (3) sets Value 3 and keeps Maximum
        /// 5.
        /// </summary>
        private void UI_UpdateProgressBar(int _numOpsDone, int _numOpsToPerform = Int32.MinValue)
        {
            if (_numOpsDone >= 0)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (_numOpsToPerform > 0)
                    {
                        this.progressBar1.Maximum = _numOpsToPerform;
                        this.progressBar1.IsIndeterminate = false;
                    }
                    this.progressBar1.Value = _numOpsDone;
                }));
            }
        }
        #region FUNCTIONS DIRECTLY RELATED TO Controls

        /// <summary>
        /// Returns false only when the user cancels the loss warning; the panel is then left
        /// untouched. In every other case it returns true. The first switch only validates the
        /// existing fields, and the second clears and rebuilds the panel.
        /// </summary>
        private bool ChangeControls(HelperClasses.RwDemoDataMode _newMode)
        {
            // The previous mode is read back from the controls in the panel, not from
            // m_CurrentMode.
            HelperClasses.ControlInfo[] previousCI = HelperClasses.ControlFunctions.GetControlInfoList(this.panelScroll.Children, out HelperClasses.RwDemoDataMode previousMode);

            // Selecting the mode already shown changes nothing and still returns true.
            if (previousMode != _newMode)
            {
                // RWFrom is the offset where the next field must start: fields are expected to be
                // contiguous from 0.
                Int32 RWFrom = 0;
                bool shownWARNING = false;
                switch (_newMode)
                {
                    case RwDemoDataMode.BASIC:  //We go into BASIC mode
                        // BASIC keeps a field only if it starts exactly where the previous one
                        // ended and is data_string_ASCII. For example, (0,4 ASCII),(4,2 ASCII)
                        // passes. (0,4 ASCII),(5,2 ASCII) fails at the second field, because 5 !=
                        // 4.
                        for (int i = 0; i < previousCI.Length; i++)
                        {
                            if (shownWARNING == true) break;

                            if (previousCI[i].RWFrom != RWFrom)
                            {
                                shownWARNING = true;
                                break;
                            }

                            if (shownWARNING == false)
                            {
                                switch (previousCI[i].DataType)
                                {
                                    case DataTypeEnum.data_string_ASCII:
                                        RWFrom += previousCI[i].RWLength;
                                        break;
                                    default:
                                        shownWARNING = true;
                                        break;
                                }
                            }
                        }
                        // The && short-circuits, so the message appears only when a field would be
                        // lost. Choosing OK goes on to the rebuild and drops those fields.
                        if (shownWARNING && ShowWarningModeConvertNotPossible_Cancel(previousMode, _newMode))
                        {
                            return false;
                        }
                        break;
                    case RwDemoDataMode.ADVANCED:   //We go into ADVANCED mode
                        // ADVANCED accepts any type except NONE, but still needs contiguous fields
                        // starting at 0.
                        for (int i = 0; i < previousCI.Length; i++)
                        {
                            if (shownWARNING == true) break;

                            if (previousCI[i].RWFrom != RWFrom)
                            {
                                shownWARNING = true;
                                break;
                            }

                            if (shownWARNING == false)
                            {
                                // RWFrom still advances here, but the loop stops at the next
                                // iteration because the flag is set.
                                if (previousCI[i].DataType == DataTypeEnum.NONE)
                                {
                                    shownWARNING = true;
                                }
                                RWFrom += previousCI[i].RWLength;
                            }
                        }
                        if (shownWARNING && ShowWarningModeConvertNotPossible_Cancel(previousMode, _newMode))
                        {
                            return false;
                        }
                        break;
                    // RAW needs no check: every field is carried over unchanged in the rebuild.
                    case RwDemoDataMode.RAW:    //We go into raw mode

                        break;
                    default:
                        break;
                }

                //Let's rebuild the interface controls acording to the new mode
                this.panelScroll.Children.Clear();
                // The offset is reset because the rebuild pass repeats the same contiguity walk.
                RWFrom = 0;
                switch (_newMode)
                {
                    case RwDemoDataMode.BASIC:  //We go into BASIC mode (only put back data_string_ASCII types, cut everything else)
                        // Fields are copied in order until the first gap or non-ASCII field. That
                        // field and every later one are dropped, even later fields that would
                        // qualify on their own.
                        for (int i = 0; i < previousCI.Length; i++)
                        {
                            if (previousCI[i].RWFrom != RWFrom) break;
                            if (previousCI[i].DataType != DataTypeEnum.data_string_ASCII) break;
                            this.AddNewControl(_newMode, previousCI[i]);
                            RWFrom += previousCI[i].RWLength;
                        }
                        // If nothing survived, BASIC gets a single default field of length 8, so
                        // the panel is never empty after a BASIC rebuild.
                        if (this.panelScroll.Children.Count == 0)
                        {
                            AddNewControl(_newMode, new ControlInfo() { RWLength = 8 });
                        }
                        break;
                    case RwDemoDataMode.ADVANCED:   //We go into ADVANCED mode (only put back DataTypeEnums, cut everything else)
                        // Uses the same truncation as BASIC, stopping at the first gap or NONE
                        // field. No default field is added, so the panel can end up empty.
                        for (int i = 0; i < previousCI.Length; i++)
                        {
                            if (previousCI[i].RWFrom != RWFrom) break;
                            if (previousCI[i].DataType == DataTypeEnum.NONE) break;
                            this.AddNewControl(_newMode, previousCI[i]);
                            RWFrom += previousCI[i].RWLength;
                        }
                        break;
                    case RwDemoDataMode.RAW:    //We go into raw mode
                        // Every previous field is re-added regardless of offsets or type.
                        for (int i = 0; i < previousCI.Length; i++)
                        {
                            this.AddNewControl(_newMode, previousCI[i]);
                        }
                        break;
                    default:
                        break;
                }
            }

            return true;
        }

        #endregion

        #region GUI FUNCTIONS

        /// <summary>
        /// Returns true only when the user picks Cancel. The modes are mapped to the display names
        /// used in the message, and a mode outside the three leaves its name empty. Invoke is
        /// synchronous, so result is assigned before it is returned.
        /// </summary>
        private bool ShowWarningModeConvertNotPossible_Cancel(RwDemoDataMode _previousMode, RwDemoDataMode _newMode)
        {
            bool result = false;
            string oldModeName = "";
            string newModeName = "";

            switch (_previousMode)
            {
                case RwDemoDataMode.ADVANCED:
                    oldModeName = "Data types";
                    break;
                case RwDemoDataMode.BASIC:
                    oldModeName = "TEXT";
                    break;
                case RwDemoDataMode.RAW:
                    oldModeName = "HEX";
                    break;
            }
            switch (_newMode)
            {
                case RwDemoDataMode.ADVANCED:
                    newModeName = "Data types";
                    break;
                case RwDemoDataMode.BASIC:
                    newModeName = "TEXT";
                    break;
                case RwDemoDataMode.RAW:
                    newModeName = "HEX";
                    break;
            }
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                result = System.Windows.MessageBox.Show(
                    WindowOwner,
                    "Changing from mode \"" + oldModeName + "\" to mode \"" + newModeName + "\" is not possible. " +
                    "It will cause a loss of some/all of the defined fields.",
                    "Selected mode not compatible",
                    MessageBoxButton.OKCancel) == MessageBoxResult.Cancel;
            }));

            return result;
        }

        #endregion

        #region Drag & Drop Handling

        private void PanelScroll_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void PanelScroll_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void PanelScroll_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }

        private void PanelScroll_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            
        }

        private void PanelScroll_Drop(object sender, System.Windows.DragEventArgs e)
        {
            
        }

        private void PanelScroll_DragOver(object sender, System.Windows.DragEventArgs e)
        {

        }

        #endregion

        #region Dataset Management Controls

        /// <summary>
        /// Always empties the dataset list, forgets the dataset file name and hides the dataset
        /// controls. The config file name and its label are cleared only when asked.
        /// </summary>
        private void ResetDatasetInfo(bool _resetConfigFileName = false)
        {
            if (_resetConfigFileName)
            {
                this.m_DatasetParams.LastLoadedFile = "";
                this.grid_ConfigFileName.Visibility = Visibility.Collapsed;
            }
            this.m_DatasetParams.DatasetList.Clear();
            this.m_DatasetParams.LastLoadedDatasetFile = "";
            HideDatasetsControls();
        }

        /// <summary>
        /// The pointer is advanced first, and CurrentDataset is read after that increment. Both
        /// steps run together on the UI thread.
        /// </summary>
        private void LoadNextDataset()
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                this.m_DatasetParams.DatasetPointer++;
                LoadDatasetContentsToControls(this.m_DatasetParams.CurrentDataset);
            }));
        }

        /// <summary>
        /// Does nothing unless DatasetsPresent. It looks up the first dataset whose DatasetNumber
        /// equals the argument; if there is none, the controls keep their content. Entry i goes to
        /// panel child i, and children of other types are skipped.
        /// </summary>
        private void LoadDatasetContentsToControls(uint _selectedDataset)
        {
            if (this.m_DatasetParams.DatasetsPresent)
            {
                InitToolDataset selectedSet = null;
                selectedSet = this.m_DatasetParams.DatasetList.Find((InitToolDataset set) =>
                {
                    return set.DatasetNumber == _selectedDataset;
                });
                if (selectedSet != null)
                {
                    // A count mismatch rejects the whole dataset, so no field is partly filled.
                    if (selectedSet.ContentList.Count != this.panelScroll.Children.Count) return;
                    for (int i = 0; i < this.panelScroll.Children.Count; i++)
                    {
                        if (this.panelScroll.Children[i] is DataControl_Hex)
                        {
                            (this.panelScroll.Children[i] as DataControl_Hex).ContentString = selectedSet.ContentList[i];
                        }
                        if (this.panelScroll.Children[i] is DataControl_Text)
                        {
                            (this.panelScroll.Children[i] as DataControl_Text).ContentString = selectedSet.ContentList[i];
                        }
                        if (this.panelScroll.Children[i] is DataControl_Types)
                        {
                            (this.panelScroll.Children[i] as DataControl_Types).ContentString = selectedSet.ContentList[i];
                        }
                    }
                }



            }
        }

        /// <summary>
        /// Same copying as the number-based overload, but it takes the dataset directly and skips
        /// the DatasetsPresent check. A null dataset is ignored.
        /// </summary>
        private void LoadDatasetContentsToControls(InitToolDataset _dataset)
        {
            if (_dataset != null)
            {
                if (_dataset.ContentList.Count != this.panelScroll.Children.Count) return;
                for (int i = 0; i < this.panelScroll.Children.Count; i++)
                {
                    if (this.panelScroll.Children[i] is DataControl_Hex)
                    {
                        (this.panelScroll.Children[i] as DataControl_Hex).ContentString = _dataset.ContentList[i];
                    }
                    if (this.panelScroll.Children[i] is DataControl_Text)
                    {
                        (this.panelScroll.Children[i] as DataControl_Text).ContentString = _dataset.ContentList[i];
                    }
                    if (this.panelScroll.Children[i] is DataControl_Types)
                    {
                        (this.panelScroll.Children[i] as DataControl_Types).ContentString = _dataset.ContentList[i];
                    }
                }
            }
        }

        /// <summary>
        /// The dataset panel and the dataset file name label are always hidden together;
        /// ShowDatasetsControls shows the same pair.
        /// </summary>
        private void HideDatasetsControls()
        {
            this.panel_DatasetControls.Visibility = Visibility.Collapsed;
            this.grid_DatasetFileName.Visibility = Visibility.Collapsed;
        }

        private void ShowDatasetsControls()
        {
            this.panel_DatasetControls.Visibility = Visibility.Visible;
            this.grid_DatasetFileName.Visibility = Visibility.Visible;
        }

        #endregion

        #region Slider functions

        /// <summary>
        /// Slider values 0, 1 and 2 map to BASIC, ADVANCED and RAW, and any other value falls back
        /// to BASIC. After a cancel, the slider is set back to its old value. That raises this
        /// handler again with the panel's current mode, so ChangeControls returns true without
        /// rebuilding.
        /// </summary>
        private void Slider_Mode_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            HelperClasses.RwDemoDataMode newMode = HelperClasses.RwDemoDataMode.BASIC;

            switch (e.NewValue)
            {
                case 0d:
                    newMode = HelperClasses.RwDemoDataMode.BASIC;
                    break;
                case 1d:
                    newMode = HelperClasses.RwDemoDataMode.ADVANCED;
                    break;
                case 2d:
                    newMode = HelperClasses.RwDemoDataMode.RAW;
                    break;
                default:
                    break;
            }

            if (ChangeControls(newMode))
            {
                this.m_CurrentMode = newMode;
                // In BASIC the edit-list button is enabled only when the panel is empty. After a
                // BASIC rebuild at least one field exists, so the button ends disabled. The Tag
                // copy lets UI_SetProcessIdle restore the same state later.
                if (this.m_CurrentMode == HelperClasses.RwDemoDataMode.BASIC)
                {
                    if (this.panelScroll.Children.Count > 0)
                    {
                        this.button_EditControlList.Tag = false;
                        this.button_EditControlList.IsEnabled = false;
                    }
                    else
                    {
                        this.button_EditControlList.Tag = true;
                        this.button_EditControlList.IsEnabled = true;
                    }
                }
                else
                {
                    this.button_EditControlList.Tag = true;
                    this.button_EditControlList.IsEnabled = true;
                }
            }
            else
            {
                this.slider_Mode.Value = e.OldValue;
            }
        }
        #endregion
    }
}
