/*
 * Describes one block read or write covering a single byte range. SetProcedureParameters must be
 * called first. It puts the chosen controls into a ControlsHandler, which gives each a ControlInfo
 * with an offset and derives From as the lowest offset and Length as the sum of the field lengths.
 * GetContentBytes joins the field bytes for a write, and SetContentBytes splits bytes that were
 * read back into the controls in list order. SetOperationCompleted sets the controls idle, and the
 * lock list records which fields were locked.
 */
using microsensys.DevTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Control_RWdemo.SecondaryControls;

namespace Control_RWdemo.HelperClasses
{
    internal class OperationParameters_Block
    {
        #region Vars
        /// <summary>
        /// Set by ControlFunctions when this block set is the one chosen; Reset clears it.
        /// </summary>
        internal bool IsActive;

        internal int From;
        internal int Length;
        internal RWOperations OperationType;

        ControlsHandler Controls;

        internal bool[] ControlLockedList;
        #endregion

        #region Constructor
        public OperationParameters_Block()
        {
            this.Reset();
        }
        #endregion

        #region Methods
        #region Reset
        public void Reset()
        {
            this.IsActive = false;
            // -1 marks that no range has been worked out yet.
            this.From = -1;
            this.Length = -1;
            this.OperationType = RWOperations.NULL;
            // An existing handler is cleared rather than replaced, so it keeps its single list
            // across operations.
            if (this.Controls != null)
            {
                this.Controls.Reset();
            }
            else
            {
                this.Controls = new ControlsHandler();
            }
            this.ControlLockedList = new bool[0];
        }
        #endregion
        #region SetProcedureParameters
        /// <summary>
        /// Any earlier state is dropped first, so this set always describes only the controls
        /// passed in.
        /// </summary>
        public void SetProcedureParameters(RWOperations _operation, UserControl[] _controls)
        {
            this.Reset();
            this.OperationType = _operation;

            this.From = Int32.MaxValue;
            this.Length = 0;
            
            this.Controls.SetControlList(_operation, _controls);
            // This overwrites the starting values above. For hex fields at 0–3 and 4–7, From is 0
            // and Length is 8. With no controls, From stays Int32.MaxValue and Length is 0.
            this.Controls.GetFromAndLength(out this.From, out this.Length);

            // There is one lock flag per field, all starting as false.
            this.ControlLockedList = new bool[Controls.GetControlCount()];

            // When the length is zero, the controls are set back to idle, and ControlFunctions
            // treats this set as unusable.
            if (this.Length == 0)
            {
                //Controls input data not valid
                Controls.SetIdle();
            }
        }
        public void SetControlsIdle()
        {
            this.Controls.SetIdle();
        }
        public byte[] GetContentBytes()
        {
            return this.Controls.GetContentBytes();
        }
        public void SetContentBytes(byte[] _data)
        {
            this.Controls.SetContentBytes(_data);
        }
        #endregion

        #region SetOperationCompleted
        public void SetOperationCompleted()
        {
            this.SetControlsIdle();
        }
        #endregion
        #region GetLockedControls
        /// <summary>
        /// Returns the array itself, so changes the caller makes to it show up here as well.
        /// </summary>
        public bool[] GetLockedControls()
        {
            return this.ControlLockedList;
        }
        #endregion
        #region SetLocked
        /// <summary>
        /// Marks every field as locked; no flag is set per field.
        /// </summary>
        public void SetLocked()
        {
            for (int i = 0; i < this.ControlLockedList.Length; i++)
            {
                this.ControlLockedList[i] = true;
            }
        }
        #endregion

        internal ControlInfo[] GetControlsInfo()
        {
            return this.Controls.GetControlInfo();
        }
        #endregion

        #region Class ControlsHandler
        /// <summary>
        /// Builds a ControlInfo for each control and keeps a link to it. The order of the list is
        /// the order the bytes are joined and split in.
        /// </summary>
        internal class ControlsHandler
        {
            #region Vars
            public List<ControlInfo> ControlInfoList;
            #endregion

            #region Constructor
            public ControlsHandler()
            {
                this.ControlInfoList = new List<ControlInfo>();
            }
            #endregion

            #region Methods
            #region Reset
            internal void Reset()
            {
                this.ControlInfoList.Clear();
            }
            #endregion
            #region SetControlList
            /// <summary>
            /// Clears the list, then passes each control whether the operation is a READ and adds
            /// its ControlInfo.
            /// </summary>
            public void SetControlList(RWOperations _operationType, UserControl[] _controls)
            {
                this.Reset();
                var hexList = new List<DataControl_Hex>();
                var textList = new List<DataControl_Text>();
                var typesList = new List<DataControl_Types>();
                int totalBytesFromZero = 0;
                foreach (var x in _controls)
                {
                    if (x is DataControl_Hex)
                    {
                        (x as DataControl_Hex).SetRunning((_operationType == RWOperations.READ));
                        ControlInfoList.Add(new ControlInfo()
                        {                            
                            Contents = (x as DataControl_Hex).ContentString,
                            ContentBytes = (x as DataControl_Hex).ContentBytes,
                            DataType = (x as DataControl_Hex).DataType_ToChangeViews,
                            IsFixedField = (x as DataControl_Hex).IsFixedField,
                            OperationTitle = (x as DataControl_Hex).Title,
                            RWFrom = (x as DataControl_Hex).RWFrom,
                            RWLength = (x as DataControl_Hex).RWLength,
                            ControlObject = x as DataControl_Hex
                        });

                        
                    }

                    if (x is DataControl_Text)
                    {
                        (x as DataControl_Text).SetRunning((_operationType == RWOperations.READ));
                        // Text fields are placed back to back from byte 0 using the running total.
                        // For example, lengths 4 and 6 give offsets 0 and 4.
                        ControlInfoList.Add(new ControlInfo()
                        {                            
                            Contents = (x as DataControl_Text).ContentString,
                            ContentBytes = (x as DataControl_Text).ContentBytes,
                            DataType = DataTypeEnum.data_string_ASCII,
                            IsFixedField = (x as DataControl_Text).IsFixedField,
                            OperationTitle = (x as DataControl_Text).Title,
                            RWFrom = totalBytesFromZero,
                            RWLength = (x as DataControl_Text).RWLength,
                            ControlObject = x as DataControl_Text
                        });

                        totalBytesFromZero += (x as DataControl_Text).RWLength;
                    }

                    if (x is DataControl_Types)
                    {
                        (x as DataControl_Types).SetRunning((_operationType == RWOperations.READ));
                        // Typed fields are placed back to back in the same way, and all of them
                        // are given offsets, including data_skip fields.
                        ControlInfoList.Add(new ControlInfo()
                        {                            
                            Contents = (x as DataControl_Types).ContentString,
                            ContentBytes = (x as DataControl_Types).ContentBytes,
                            DataType = (x as DataControl_Types).DataType,
                            IsFixedField = (x as DataControl_Types).IsFixedField,
                            OperationTitle = (x as DataControl_Types).Title,
                            RWFrom = totalBytesFromZero,
                            RWLength = (x as DataControl_Types).RWLength,
                            ControlObject = x as DataControl_Types
                        });
                        totalBytesFromZero += (x as DataControl_Types).RWLength;
                    }
                }
                if (hexList.Count > 0)
                {
                    if (textList.Count > 0 || typesList.Count > 0)
                        throw new ArgumentException("Different control types contained!!");
                }
                if (textList.Count > 0)
                {
                    if (hexList.Count > 0 || typesList.Count > 0)
                        throw new ArgumentException("Different control types contained!!");
                }
                if (typesList.Count > 0)
                {
                    if (hexList.Count > 0 || textList.Count > 0)
                        throw new ArgumentException("Different control types contained!!");
                }
            }
            #endregion            
            #region GetFromAndLength
            /// <summary>
            /// From is the smallest RWFrom among the fields, and Length is the sum of all RWLength
            /// values. Length is not the span between the first and last byte, so for hex fields it
            /// equals the range only when they are gapless.
            /// </summary>
            internal void GetFromAndLength(out int _from, out int _length)
            {
                _from = Int32.MaxValue;
                _length = 0;

                if (ControlInfoList.Count > 0)
                {
                    foreach (var x in ControlInfoList)
                    {
                        if (x.RWFrom < _from)
                            _from = x.RWFrom;

                        _length += x.RWLength;
                    }
                }
            }
            #endregion
            #region SetIdle
            /// <summary>
            /// Reaches each live control through ControlObject; an empty list does nothing.
            /// </summary>
            internal void SetIdle()
            {
                if (this.ControlInfoList.Count > 0)
                {
                    foreach (var x in ControlInfoList)
                    {
                        x.ControlObject.SetIdle();
                    }
                }
            }
            #endregion
            #region GetContentBytes
            /// <summary>
            /// Get the control info contents as byte array
            /// </summary>
            internal byte[] GetContentBytes()
            {
                // The field bytes are joined in list order. For example, 2 bytes followed by 4
                // bytes give a 6-byte buffer.
                List<byte> bytes = new List<byte>();
                if (ControlInfoList.Count > 0)
                {
                    foreach(var x in ControlInfoList)
                    {
                        if (x.DataType == DataTypeEnum.data_string_ASCII)
                        {
                            bytes.AddRange(x.ContentBytes);
                        }
                        else
                        {
                            bytes.AddRange(x.ContentBytes);
                        }
                    }
                }

                return bytes.ToArray();
            }
            #endregion
            #region SetContentBytes
            /// <summary>
            /// Takes RWLength bytes from the front of the buffer for each field in list order. For
            /// example, 6 bytes with lengths 2 and 4 give the first field bytes 0–1 and the second
            /// bytes 2–5. Any extra bytes are ignored.
            /// </summary>
            internal void SetContentBytes(byte[] _data)
            {
                var dataToApplyToControls = new List<byte>();
                dataToApplyToControls.AddRange(_data);

                if (ControlInfoList.Count > 0)
                {
                    // If the buffer runs short, GetRange throws and the error is traced. Fields
                    // already filled keep their new bytes, and the rest stay unchanged.
                    try
                    {
                        for (int i = 0; i < ControlInfoList.Count; i++)
                        {
                            ControlInfoList[i].ControlObject.ContentBytes = dataToApplyToControls.GetRange(0, ControlInfoList[i].RWLength).ToArray();
                            dataToApplyToControls.RemoveRange(0, ControlInfoList[i].RWLength);
                        }
                    }
                    catch(Exception ee)
                    {
                        Tracer.WriteLine(ee.ToString());
                        Tracer.WriteLine(ee.StackTrace);
                    }                    
                }                
            }
            #endregion
            #region GetControlInfo
            /// <summary>
            /// Returns a new array, but it holds the same ControlInfo objects as the list.
            /// </summary>
            internal ControlInfo[] GetControlInfo()
            {
                return this.ControlInfoList.ToArray();
            }
            #endregion
            #region GetControlCount
            internal int GetControlCount()
            {
                return this.ControlInfoList.Count;
            }
            #endregion
            #endregion
        }
        #endregion
    }
}
