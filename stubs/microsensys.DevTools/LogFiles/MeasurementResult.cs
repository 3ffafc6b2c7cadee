// Stand-in for the vendor library's measurement result state; callers pass ResultState.OK where an antenna number is taken, so it is an int constant.
namespace microsensys.LogFiles
{
    public static class MeasurementResult
    {
        public static class ResultState
        {
            public const int OK = 0;
        }
    }
}
