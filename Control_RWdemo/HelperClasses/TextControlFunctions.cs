/*
 * Collects the text data controls from a UIElementCollection in collection order and skips
 * elements of any other kind. Byte offsets are later summed in that same order.
 */
using microsensys.DevTools;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Control_RWdemo.SecondaryControls;

namespace Control_RWdemo.HelperClasses
{
    internal class TextControlFunctions
    {
        #region GetControls
        internal static DataControl_Text[] GetControls(UIElementCollection _collection)
        {
            List<DataControl_Text> list = new List<DataControl_Text>();

            for (int i = 0; i < _collection.Count; i++)
            {
                if (_collection[i] is DataControl_Text)
                {
                    list.Add(_collection[i] as DataControl_Text);
                }
            }

            return list.ToArray();
        }
        #endregion
    }
}
