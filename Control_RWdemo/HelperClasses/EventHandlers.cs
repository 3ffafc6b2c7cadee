/*
 * Declares the delegate used when a data control's start button is pressed, passing only the
 * sender.
 */
using Control_RWdemo.SecondaryControls;

namespace Control_RWdemo.HelperClasses
{    
    public class EventHandlers
    {
        #region DataControl_StartButtonPressedEventHandler
        public delegate void DataControl_StartButtonPressedEventHandler(object sender);
        #endregion
    }
}
