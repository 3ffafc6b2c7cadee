/*
 * Works on the typed data controls in a UIElementCollection. It collects them in order, finds the
 * running one together with its byte offset, and detects data_skip fields. ControlFunctions uses
 * the skip check to send writes with skipped fields to per-field operations.
 */
using microsensys.DevTools;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Control_RWdemo.HelperClasses
{
    internal class TypesControlFunctions
    {
        #region GetControls
        internal static Control_RWdemo.SecondaryControls.DataControl_Types[] GetControls(UIElementCollection _collection)
        {
            List<Control_RWdemo.SecondaryControls.DataControl_Types> list = new List<SecondaryControls.DataControl_Types>();

            for (int i = 0; i < _collection.Count; i++)
            {
                if (_collection[i] is Control_RWdemo.SecondaryControls.DataControl_Types)
                {
                    list.Add(_collection[i] as Control_RWdemo.SecondaryControls.DataControl_Types);
                }
            }

            return list.ToArray();
        }
        #endregion

        #region GetRunningControl
        /// <summary>
        /// _fromByte is the sum of the RWLength of the typed controls before the running one. For
        /// example, with lengths 2 and 4 ahead of it, _fromByte is 6. If no control is running,
        /// null is returned and _fromByte holds the total length of all typed controls.
        /// </summary>
        internal static Control_RWdemo.SecondaryControls.DataControl_Types GetRunningControl(UIElementCollection _collection, out int _fromByte)
        {
            Control_RWdemo.SecondaryControls.DataControl_Types res = null;
            _fromByte = 0;

            for (int i = 0; i < _collection.Count; i++)
            {
                if (_collection[i] is Control_RWdemo.SecondaryControls.DataControl_Types)
                {
                    if ((_collection[i] as Control_RWdemo.SecondaryControls.DataControl_Types).IsRunning)
                    {
                        res = _collection[i] as Control_RWdemo.SecondaryControls.DataControl_Types;
                        break;
                    }
                    else
                    {
                        _fromByte += (_collection[i] as Control_RWdemo.SecondaryControls.DataControl_Types).RWLength;
                    }
                }
            }

            return res;
        }
        #endregion

        #region IsSkipControlPresent
        /// <summary>
        /// Returns true as soon as any typed control has the data type data_skip.
        /// </summary>
        internal static bool IsSkipControlPresent(UIElementCollection _collection)
        {
            for (int i = 0; i < _collection.Count; i++)
            {
                if (_collection[i] is Control_RWdemo.SecondaryControls.DataControl_Types)
                {
                    if ((_collection[i] as Control_RWdemo.SecondaryControls.DataControl_Types).DataType == DataTypeEnum.data_skip)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
