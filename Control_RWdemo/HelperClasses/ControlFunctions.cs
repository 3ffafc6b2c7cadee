/*
 * Turns the data-entry controls in a panel's UIElementCollection into settings for a read or
 * write. The first element decides which kind all of them are: hex, text or typed.
 * GetOperationParameters fills either a block parameter set or an individual parameter set and
 * marks the chosen one active. GetControlInfoList takes a ControlInfo snapshot of each control
 * with its byte offset, and GetControls returns the controls as a typed array. The per-kind helper
 * classes do the filtering and the range checks, and every method here assumes the collection
 * holds controls of only one kind.
 */
using microsensys.DevTools;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Control_RWdemo.HelperClasses
{
    internal class ControlFunctions
    {
        #region Methods

        #region GetOperationParameters
        /// <summary>
        /// Returns true when one of the two parameter sets has been filled and marked active for
        /// the collection. Returns false when the collection is empty or its first element is of no
        /// known kind. It also returns false when the text or typed fields give no usable byte
        /// range.
        /// </summary>
        internal static bool GetOperationParameters(RWOperations _operationType, UIElementCollection _collection, out OperationParameters_Block _blockParams, out OperationParameters_Individual _individualParams)
        {
            // Both out values start fresh, because their constructors call Reset. That means
            // neither is active on a false return, and the caller can check IsActive on each.
            _blockParams = new OperationParameters_Block();
            _individualParams = new OperationParameters_Individual();

            if (_collection.Count > 0)
            {
                #region Determination of _collection type
                if (_collection[0] is Control_RWdemo.SecondaryControls.DataControl_Hex)
                {
                    // Only hex controls are taken, in collection order. Because the first element
                    // is a hex control, the array always has at least one entry here.
                    var controlsHex = HexControlFunctions.GetControls(_collection);

                    if (controlsHex.Length > 0)
                    {
                        //check if the controls contain only one block to write
                        if (HexControlFunctions.CheckOneBlockOperation(controlsHex))
                        {
                            // Fields that follow each other with no gap are handled as one block.
                            // For example, fields covering 0–3 and 4–7 give one block of 8 bytes
                            // from byte 0, while fields covering 0–3 and 8–11 go to per-field
                            // operations instead.
                            _blockParams.SetProcedureParameters(_operationType, controlsHex);
                            _blockParams.IsActive = true;
                        }
                        else
                        {
                            _individualParams.SetProcedureParameters(_operationType, controlsHex, ControlFilterOption.NONE);
                            _individualParams.IsActive = true;
                        }
                        
                        // Any nonempty hex set counts as success, whichever parameter set was
                        // chosen.
                        return true;
                    }
                }

                if (_collection[0] is Control_RWdemo.SecondaryControls.DataControl_Text)
                {
                    // Text fields are given offsets counted up from 0, so From is 0 whenever a
                    // field exists. The check below therefore mainly rejects a total length of 0,
                    // in which case the controls have already been set idle and the method falls
                    // through to false.
                    _blockParams.SetProcedureParameters(_operationType, TextControlFunctions.GetControls(_collection));
                    if (_blockParams.From == 0 && _blockParams.Length > 0)
                    {
                        _blockParams.IsActive = true;
                        return true;
                    }
                }

                if (_collection[0] is Control_RWdemo.SecondaryControls.DataControl_Types)
                {                    
                    // A write or write-and-lock that contains a data_skip field goes to per-field
                    // parameters instead of one block. Reads always take the block path below.
                    if (_operationType == RWOperations.WRITE || _operationType == RWOperations.WRITE_AND_LOCK)
                    {
                        if (TypesControlFunctions.IsSkipControlPresent(_collection))
                        {
                            _individualParams.SetProcedureParameters(_operationType, TypesControlFunctions.GetControls(_collection), ControlFilterOption.NONE);
                            _individualParams.IsActive = true;
                            return true;
                        }
                    }
                    
                    // As with text, the offsets of typed fields are summed from 0. A block is used
                    // only when the fields add up to more than zero bytes.
                    _blockParams.SetProcedureParameters(_operationType, TypesControlFunctions.GetControls(_collection));
                    if (_blockParams.From == 0 && _blockParams.Length > 0)
                    {
                        _blockParams.IsActive = true;
                        return true;
                    }
                }
                #endregion
            }

            return false;
        }
        #endregion

        #region GetControlInfoList
        /// <summary>
        /// The data mode is taken from the first element and returned through _controlsType. Every
        /// element is then cast to that kind.
        /// </summary>
        internal static ControlInfo[] GetControlInfoList(UIElementCollection _collection, out RwDemoDataMode _controlsType)
        {
            List<ControlInfo> list = new List<ControlInfo>();

            // An empty collection reports BASIC and yields an empty array.
            _controlsType = RwDemoDataMode.BASIC;
            if (_collection.Count > 0)
            {
                #region Determination of _collection type
                if (_collection[0] is Control_RWdemo.SecondaryControls.DataControl_Hex)
                {
                    _controlsType = RwDemoDataMode.RAW;
                }
                if (_collection[0] is Control_RWdemo.SecondaryControls.DataControl_Text)
                {
                    _controlsType = RwDemoDataMode.BASIC;
                }
                if (_collection[0] is Control_RWdemo.SecondaryControls.DataControl_Types)
                {
                    _controlsType = RwDemoDataMode.ADVANCED;
                }
                #endregion
            }

            // This running offset gives text and typed fields back-to-back positions starting at
            // 0.
            int from = 0;

            switch(_controlsType)
            {
                case RwDemoDataMode.ADVANCED:
                    foreach(var x in _collection)
                    {
                        var control = x as Control_RWdemo.SecondaryControls.DataControl_Types;
                        list.Add(new ControlInfo()
                        {
                            Contents = control.ContentString,
                            ContentBytes = control.ContentBytes,
                            DataType = control.DataType,
                            IsFixedField = control.IsFixedField,
                            OperationTitle = control.Title,
                            RWFrom = from,
                            RWLength = control.RWLength,                            
                        });

                        // For example, fields with lengths 4, 2 and 8 get RWFrom values 0, 4 and
                        // 6.
                        from += control.RWLength;
                    }
                    break;

                case RwDemoDataMode.BASIC:
                    foreach(var x in _collection)
                    {
                        var control = x as Control_RWdemo.SecondaryControls.DataControl_Text;
                        list.Add(new ControlInfo()
                        {
                            Contents = control.ContentString,
                            ContentBytes = control.ContentBytes,
                            DataType = DataTypeEnum.data_string_ASCII,
                            IsFixedField = control.IsFixedField,
                            OperationTitle = control.Title,
                            RWFrom = from,
                            RWLength = control.RWLength,
                        });

                        from += control.RWLength;
                    }
                    break;

                // Hex fields keep their own RWFrom, so no running offset is used here and gaps
                // between fields are kept.
                case RwDemoDataMode.RAW:
                    foreach(var x in _collection)
                    {
                        var control = x as Control_RWdemo.SecondaryControls.DataControl_Hex;
                        list.Add(new ControlInfo()
                        {
                            Contents = control.ContentString,
                            ContentBytes = control.ContentBytes,
                            DataType = control.DataType_ToChangeViews,
                            IsFixedField = control.IsFixedField,
                            OperationTitle = control.Title,
                            RWFrom = control.RWFrom,
                            RWLength = control.RWLength,
                        });
                    }
                    break;
            }

            return list.ToArray();
        }
        #endregion

        #region GetControls
        /// <summary>
        /// Returns null when the collection is empty or its first element is of no known kind, so
        /// callers must check for null.
        /// </summary>
        internal static UserControl[] GetControls(UIElementCollection _collection)
        {            
            if (_collection.Count > 0)
            {
                #region Determination of _collection type
                if (_collection[0] is Control_RWdemo.SecondaryControls.DataControl_Hex)
                {
                    return HexControlFunctions.GetControls(_collection);
                }

                if (_collection[0] is Control_RWdemo.SecondaryControls.DataControl_Text)
                {
                    return TextControlFunctions.GetControls(_collection);
                }

                if (_collection[0] is Control_RWdemo.SecondaryControls.DataControl_Types)
                {
                    return TypesControlFunctions.GetControls(_collection);
                }
                #endregion
            }

            return null;
        }
        #endregion
        #endregion
    }
}
