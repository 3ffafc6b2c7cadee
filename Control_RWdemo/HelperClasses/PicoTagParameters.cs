/*
 * Holds the state of a PicoTAG run: active flag, last result code, 32k flag and operation; IsActive
 * is true while an operation is set, and Reset clears it with the other defaults.
 */
namespace Control_RWdemo.HelperClasses
{
    public class PicoTagParameters
    {
        public bool IsActive { get { return Operation != RWOperations.NULL; } }
        public int LastResult;
        public bool Is32k;
        public RWOperations Operation;


        public PicoTagParameters()
        {
            this.Reset();
        }


        public void Reset()
        {
            this.LastResult     = 0xFF;
            this.Is32k          = false;
            this.Operation      = RWOperations.NULL;
        }


    }
}
