/*
 * Turns a sequence of on-screen data controls into an ordered list of tag memory ranges and steps
 * through that list one field at a time. SetProcedureParameters builds ControlInfo entries through
 * the nested ControlsHandler and sizes a matching array of lock flags. The caller then sets
 * IsActive and loops: GetNextOperationParameters gives the range of the current field,
 * SetContentBytes hands read bytes back, SetCurrentLocked marks a lock, and SetOperationCompleted
 * advances until it returns true. One pointer inside ControlsHandler is the shared cursor for all
 * these calls. GetControlsInfo and GetLockedControls later hand the collected fields and flags to
 * logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Control_RWdemo.SecondaryControls;

namespace Control_RWdemo.HelperClasses
{
    internal class OperationParameters_Individual
    {
        #region ### P R O P E R T I E S ###

        /// <summary>
        /// Gate for GetNextOperationParameters. Reset and SetProcedureParameters both leave it
        /// false, so the caller must set it to true after configuring; otherwise every request
        /// returns false with a zero range and null bytes.
        /// </summary>
        internal bool IsActive;

        /// <summary>
        /// Stays NULL until SetProcedureParameters runs. It is passed to the handler, which uses it
        /// to choose the SetRunning argument and whether skip fields get length 0.
        /// </summary>
        internal RWOperations OperationType = RWOperations.NULL;

        #endregion ### E N D - P R O P E R T I E S ###

        /// <summary>
        /// Created on the first Reset and reused afterwards; it holds the field list and the
        /// cursor.
        /// </summary>
        private ControlsHandler Controls;

        /// <summary>
        /// One flag per entry of the handler's field list, in the same order, so index i belongs to
        /// the i-th ControlInfo. It is replaced by a new array and never resized.
        /// </summary>
        internal bool[] ControlLockedList;

        #region ### C T R U C T O R S ###

        public OperationParameters_Individual()
        {
            this.Reset();
        }

        #endregion ### E N D - C O N S T R U C T O R S ###

        public void Reset()
        {
            this.IsActive = false;
            this.OperationType = RWOperations.NULL;

            // Controls is null only during the constructor's call. Later resets clear the existing
            // handler, which also sets its cursor back to zero.
            if (this.Controls != null)
            {
                this.Controls.Reset();
            }
            else
            {
                this.Controls = new ControlsHandler();
            }
            // An empty array, so GetLockedControls returns a zero-length array until a procedure
            // is set.
            this.ControlLockedList = new bool[0];
        }

        public void SetProcedureParameters(RWOperations _operation, UserControl[] _controls, ControlFilterOption _filterOption)
        {
            // Resets first, so the fields, cursor and lock flags of a previous run are dropped;
            // this also clears IsActive.
            this.Reset();

            this.OperationType = _operation;
            this.Controls.SetControlList(_controls, _operation, _filterOption);
            // Sized after the list is built, so filtered-out controls get no slot. For example, 5
            // controls of which 2 are running, under RUNNING, give a 2-element array.
            this.ControlLockedList = new bool[Controls.GetControlCount()];
        }

        public void SetControlIdle()
        {
            this.Controls.SetControlIdle();
        }

        /// <summary>
        /// Reports the range and bytes of the field under the cursor without moving it; only
        /// SetOperationCompleted advances the cursor.
        /// </summary>
        public bool GetNextOperationParameters(out int _from, out int _length, out byte[] _toWrite)
        {
            if (!this.IsActive)
            {
                _from = 0;
                _length = 0;
                _toWrite = null;
                return false;
            }

            return this.Controls.GetNextOperationParameters(this.OperationType, out _from, out _length, out _toWrite);
        }

        /// <summary>
        /// Stores bytes read from the tag into the current control. The return value is the
        /// handler's end-of-list check, not a success flag.
        /// </summary>
        public bool SetContentBytes(byte[] _contentBytes)
        {
            return this.Controls.SetContentBytes(_contentBytes);
        }

        /// <summary>
        /// Idles the current control and moves the cursor to the next field; returns true once
        /// every field has been handled.
        /// </summary>
        public bool SetOperationCompleted()
        {
            return this.Controls.SetOperationCompleted();
        }

        /// <summary>
        /// Must run before SetOperationCompleted for that field. After the last field the pointer
        /// equals the array length, and this indexing throws IndexOutOfRangeException.
        /// </summary>
        public void SetCurrentLocked()
        {
            this.ControlLockedList[this.Controls.CurrentControlPointer] = true;
        }


        internal ControlInfo[] GetControlsInfo()
        {
            return this.Controls.GetControlsInfo();
        }

        /// <summary>
        /// Returns the field itself, so later SetCurrentLocked calls show up in an array that was
        /// already handed out.
        /// </summary>
        public bool[] GetLockedControls()
        {
            return this.ControlLockedList;
        }

        /// <summary>
        /// Owns the ordered ControlInfo list and the cursor m_ControlPointer that all per-field
        /// calls act on.
        /// </summary>
        internal class ControlsHandler
        {
            public List<ControlInfo> ControlInfoList;
            /// <summary>
            /// Index of the field being processed. It is 0 after Reset, incremented only in
            /// SetOperationCompleted, and equal to the list count once the run is finished.
            /// </summary>
            private int m_ControlPointer;

            public int CurrentControlPointer
            {
                get
                {
                    return this.m_ControlPointer;
                }
            }

            public ControlsHandler()
            {
                this.ControlInfoList = new List<ControlInfo>();
            }

            internal void Reset()
            {
                this.m_ControlPointer = 0;
                this.ControlInfoList.Clear();
            }


            /// <summary>
            /// Rebuilds the list from the controls in the given order, and that order becomes the
            /// operation order. Hex controls keep their own RWFrom. Text and types controls are
            /// laid out back to back from byte 0 using the running offset. With RUNNING, only
            /// controls whose IsRunning is set are added, but the offset still advances for every
            /// text and types control, so a selected field keeps the address it has in the full
            /// layout.
            /// </summary>
            public void SetControlList(UserControl[] _controls, RWOperations _operationType, ControlFilterOption _filterOption = ControlFilterOption.NONE)
            {
                Reset();

                List<DataControl_Hex> hexControls = new List<DataControl_Hex>();
                List<DataControl_Text> textControls = new List<DataControl_Text>();
                List<DataControl_Types> typesControls = new List<DataControl_Types>();
                // Running start byte for text and types controls; hex controls neither use nor
                // advance it.
                int currentReadByte = 0;



                foreach (UserControl c in _controls)
                {
                    //  hex control mapped ???
                    if (c is DataControl_Hex)
                    {
                        if (_filterOption != ControlFilterOption.NONE)
                        {
                            if (_filterOption == ControlFilterOption.RUNNING)
                            {
                                if ((c as DataControl_Hex).IsRunning)
                                {

                                    this.ControlInfoList.Add(new ControlInfo()
                                    {
                                        Contents = (c as DataControl_Hex).ContentString,
                                        ContentBytes = (c as DataControl_Hex).ContentBytes,
                                        DataType = (c as DataControl_Hex).DataType_ToChangeViews,
                                        IsFixedField = (c as DataControl_Hex).IsFixedField,
                                        OperationTitle = (c as DataControl_Hex).Title,
                                        RWFrom = (c as DataControl_Hex).RWFrom,
                                        RWLength = (c as DataControl_Hex).RWLength,
                                        ControlObject = (c as DataControl_Hex)
                                    });
                                }
                            }
                        }
                        else
                        {
                            this.ControlInfoList.Add(new ControlInfo()
                            {
                                Contents = (c as DataControl_Hex).ContentString,
                                ContentBytes = (c as DataControl_Hex).ContentBytes,
                                DataType = (c as DataControl_Hex).DataType_ToChangeViews,
                                IsFixedField = (c as DataControl_Hex).IsFixedField,
                                OperationTitle = (c as DataControl_Hex).Title,
                                RWFrom = (c as DataControl_Hex).RWFrom,
                                RWLength = (c as DataControl_Hex).RWLength,
                                ControlObject = (c as DataControl_Hex)
                            });

                        }
                    }

                    //  text control mapped ???
                    if (c is DataControl_Text)
                    {
                        // Text fields are always recorded as data_string_ASCII, whatever the
                        // control itself holds.
                        if (_filterOption != ControlFilterOption.NONE)
                        {
                            if (_filterOption == ControlFilterOption.RUNNING)
                            {
                                if ((c as DataControl_Text).IsRunning)
                                {

                                    this.ControlInfoList.Add(new ControlInfo()
                                    {
                                        Contents = (c as DataControl_Text).ContentString,
                                        ContentBytes = (c as DataControl_Text).ContentBytes,
                                        DataType = DataTypeEnum.data_string_ASCII,
                                        IsFixedField = (c as DataControl_Text).IsFixedField,
                                        OperationTitle = (c as DataControl_Text).Title,
                                        RWFrom = currentReadByte,
                                        RWLength = (c as DataControl_Text).RWLength,
                                        ControlObject = (c as DataControl_Text)
                                    });
                                }
                            }
                        }
                        else
                        {
                            this.ControlInfoList.Add(new ControlInfo()
                            {
                                Contents = (c as DataControl_Text).ContentString,
                                ContentBytes = (c as DataControl_Text).ContentBytes,
                                DataType = DataTypeEnum.data_string_ASCII,
                                IsFixedField = (c as DataControl_Text).IsFixedField,
                                OperationTitle = (c as DataControl_Text).Title,
                                RWFrom = currentReadByte,
                                RWLength = (c as DataControl_Text).RWLength,
                                ControlObject = (c as DataControl_Text)
                            });
                        }

                        // Advances even when the control was filtered out. Example: text lengths
                        // 8, 4 and 6, with only the third running, give one entry with RWFrom 12
                        // and RWLength 6.
                        currentReadByte += (c as DataControl_Text).RWLength;
                    }

                    //  types control mapped ???
                    if (c is DataControl_Types)
                    {
                        if (_filterOption != ControlFilterOption.NONE)
                        {
                            if (_filterOption == ControlFilterOption.RUNNING)
                            {
                                if ((c as DataControl_Types).IsRunning)
                                {
                                    this.ControlInfoList.Add(new ControlInfo()
                                    {
                                        Contents = (c as DataControl_Types).ContentString,
                                        ContentBytes = (c as DataControl_Types).ContentBytes,
                                        DataType = (c as DataControl_Types).DataType,
                                        IsFixedField = (c as DataControl_Types).IsFixedField,
                                        OperationTitle = (c as DataControl_Types).Title,
                                        RWFrom = currentReadByte,
                                        RWLength = (c as DataControl_Types).RWLength,
                                        ControlObject = (c as DataControl_Types)
                                    });
                                    // For writes, a skip field keeps its place in the layout but
                                    // gets length 0, so nothing is written there; the offset still
                                    // advances by the control's full RWLength. Example: types
                                    // lengths 4, 2 (skip) and 3 give ranges 0/4, 4/0 and 6/3 for
                                    // WRITE, and 0/4, 4/2 and 6/3 for READ.
                                    if ((_operationType == RWOperations.WRITE) || (_operationType == RWOperations.WRITE_AND_LOCK))
                                    {
                                        if ((c as DataControl_Types).DataType == DataTypeEnum.data_skip)
                                        {
                                            this.ControlInfoList[ControlInfoList.Count - 1].RWLength = 0;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.ControlInfoList.Add(new ControlInfo()
                            {
                                Contents = (c as DataControl_Types).ContentString,
                                ContentBytes = (c as DataControl_Types).ContentBytes,
                                DataType = (c as DataControl_Types).DataType,
                                IsFixedField = (c as DataControl_Types).IsFixedField,
                                OperationTitle = (c as DataControl_Types).Title,
                                RWFrom = currentReadByte,
                                RWLength = (c as DataControl_Types).RWLength,
                                ControlObject = (c as DataControl_Types)
                            });
                            if ((_operationType == RWOperations.WRITE) || (_operationType == RWOperations.WRITE_AND_LOCK))
                            {
                                if ((c as DataControl_Types).DataType == DataTypeEnum.data_skip)
                                {
                                    this.ControlInfoList[ControlInfoList.Count - 1].RWLength = 0;
                                }
                            }
                        }
                        currentReadByte += (c as DataControl_Types).RWLength;
                    }
                }

                if (hexControls.Count > 0)
                {
                    if ((textControls.Count > 0) ||
                        (typesControls.Count > 0))
                    {
                        throw new ArgumentException("Different control types contained!!");
                    }
                }
                if (textControls.Count > 0)
                {
                    if ((hexControls.Count > 0) ||
                        (typesControls.Count > 0))
                    {
                        throw new ArgumentException("Different control types contained!!");
                    }
                }
                if (typesControls.Count > 0)
                {
                    if ((hexControls.Count > 0) ||
                        (textControls.Count > 0))
                    {
                        throw new ArgumentException("Different control types contained!!");
                    }
                }
            }

            /// <summary>
            /// Puts the control under the cursor into its running state; returns false when the
            /// list is empty or the cursor has passed the end.
            /// </summary>
            internal bool SetControlRunning(bool _clearDataTextBox)
            {
                if ((this.ControlInfoList.Count > 0) && (this.m_ControlPointer >= 0) && (this.m_ControlPointer < this.ControlInfoList.Count))
                {
                    this.ControlInfoList[this.m_ControlPointer].ControlObject.SetRunning(_clearDataTextBox);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Does nothing when there is no current field, for example after the cursor has passed
            /// the last one.
            /// </summary>
            internal void SetControlIdle()
            {
                if ((this.ControlInfoList.Count > 0) && (this.m_ControlPointer >= 0) && (this.m_ControlPointer < this.ControlInfoList.Count))
                {
                    this.ControlInfoList[this.m_ControlPointer].ControlObject.SetIdle();
                }
            }

            /// <summary>
            /// The outputs are zeroed first, so the early false returns leave 0, 0 and null. When
            /// SetRunning throws, the range has already been filled in even though the method
            /// returns false.
            /// </summary>
            internal bool GetNextOperationParameters(RWOperations _operationType, out int _from, out int _length, out byte[] _toWrite)
            {
                _toWrite = null;
                _from = 0;
                _length = 0;

                if (ControlInfoList.Count <= 0)
                {
                    return false;
                }

                if ((this.m_ControlPointer >= 0) && (this.m_ControlPointer < this.ControlInfoList.Count))
                {
                    _from = ControlInfoList[this.m_ControlPointer].RWFrom;
                    _length = ControlInfoList[this.m_ControlPointer].RWLength;
                }
                else
                {
                    return false;
                }

                if ((this.ControlInfoList.Count > 0) && (this.m_ControlPointer >= 0) && (this.m_ControlPointer < this.ControlInfoList.Count))
                {
                    try
                    {
                        // Only READ passes true as _clearDataTextBox; WRITE, WRITE_AND_LOCK and
                        // LOCK pass false.
                        bool running =  _operationType == RWOperations.READ ? true : false;

                        this.ControlInfoList[this.m_ControlPointer].ControlObject.SetRunning(running);

                        // Returns the ContentBytes recorded in ControlInfo when the list was
                        // built, for every operation type, READ included. SetContentBytes updates
                        // the control, not this entry.
                        _toWrite = this.ControlInfoList[this.m_ControlPointer].ContentBytes;
                        return true;
                    }
                    catch (Exception)
                    {
                        // If SetRunning fails, the control is put back to idle and a second
                        // failure is swallowed, so the method reports false instead of throwing.
                        try
                        {
                            ControlInfoList[this.m_ControlPointer].ControlObject.SetIdle();
                        }
                        catch (Exception)
                        { }
                    }
                }

                return false;
            }

            /// <summary>
            /// Writes into the control's ContentBytes and leaves ControlInfo.ContentBytes as it
            /// was. Since writing needs the cursor to be in range, the result is true only when
            /// called after the cursor has passed the last field.
            /// </summary>
            internal bool SetContentBytes(byte[] _contentBytes)
            {
                if (ControlInfoList.Count > 0)
                {
                    if ((this.m_ControlPointer >= 0) && (this.m_ControlPointer < this.ControlInfoList.Count))
                    {
                        this.ControlInfoList[this.m_ControlPointer].ControlObject.ContentBytes = _contentBytes;
                    }
                    return m_ControlPointer >= ControlInfoList.Count;
                }
                return false;
            }

            /// <summary>
            /// Example with 3 fields: the first two calls return false. The third call idles field
            /// 2, moves the cursor to 3 and returns true. Further calls return true without
            /// touching any control.
            /// </summary>
            internal bool SetOperationCompleted()
            {
                if (ControlInfoList.Count > 0)
                {
                    if ((this.m_ControlPointer >= 0) && (this.m_ControlPointer < this.ControlInfoList.Count))
                    {
                        this.ControlInfoList[this.m_ControlPointer].ControlObject.SetIdle();
                        m_ControlPointer++;
                    }
                    return m_ControlPointer >= ControlInfoList.Count;
                }
                return false;
            }


            /// <summary>
            /// A new array over the list's current entries; adding or removing fields later does
            /// not change it.
            /// </summary>
            internal ControlInfo[] GetControlsInfo()
            {
                return this.ControlInfoList.ToArray();
            }

            internal int GetControlCount()
            {
                return this.ControlInfoList.Count;
            }


        }
    }
}
