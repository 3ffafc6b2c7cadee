/*
 * Filters a UIElementCollection down to its hex data controls, finds the one that is currently
 * running, and tests whether a set of hex fields covers one byte range with no gaps.
 * ControlFunctions uses that range test to choose between a single block operation and per-field
 * operations.
 */
using microsensys.DevTools;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Control_RWdemo.SecondaryControls;

namespace Control_RWdemo.HelperClasses
{
    internal class HexControlFunctions
    {
        #region GetControls
        public static DataControl_Hex[] GetControls(UIElementCollection _collection)
        {
            List<DataControl_Hex> list = new List<DataControl_Hex>();

            for (int i = 0; i < _collection.Count; i++)
            {
                if (_collection[i] is DataControl_Hex)
                {
                    list.Add(_collection[i] as DataControl_Hex);
                }
            }

            return list.ToArray();
        }
        #endregion
        #region GetRunningControl
        /// <summary>
        /// Returns the first hex control whose IsRunning is set, or null if none is running.
        /// </summary>
        public static DataControl_Hex GetRunningControl(UIElementCollection _collection)
        {
            DataControl_Hex res = null;

            for (int i = 0; i < _collection.Count; i++)
            {
                if (_collection[i] is DataControl_Hex)
                {
                    if ((_collection[i] as DataControl_Hex).IsRunning)
                    {
                        res = _collection[i] as DataControl_Hex;
                        break;
                    }                    
                }
            }

            return res;
        }
        #endregion

        #region CheckOneBlockOperation
        /// <summary>
        /// Compares neighbours in the order given, without sorting, and treats RWTo as inclusive.
        /// For example, 0–3 followed by 4–7 passes, but 0–3 followed by 6–9 fails. An empty array
        /// or a single control returns true.
        /// </summary>
        public static bool CheckOneBlockOperation(DataControl_Hex[] _controls)
        {
            for (int i = 1; i < _controls.Length; i++)
            {
                if (_controls[i].RWFrom != (_controls[i-1].RWTo + 1))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
