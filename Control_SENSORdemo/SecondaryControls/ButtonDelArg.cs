/*
 * Event arguments carrying a string ID, which is "0" when none is given.
 */
using System;

namespace Control_SENSORdemo.SecondaryControls
{
    public class ButtonDelArg : EventArgs
    {
        public string ID;
        public ButtonDelArg()
        {
            ID = "0";
        }
        public ButtonDelArg(string _i)
        {
            ID = _i;
        }
    }
}
