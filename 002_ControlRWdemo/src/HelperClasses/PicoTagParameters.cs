/*
 * Holds the state of a PicoTAG run: active flag, last result code, 32k flag and operation; Reset
 * restores defaults but leaves IsActive unchanged.
 */
namespace Control_RWdemo.HelperClasses
{
    public class PicoTagParameters
    {
        public bool IsActive;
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
