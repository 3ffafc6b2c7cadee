// Stand-in for the vendor library's platform flags: this is no vendor machine, so both are false.
namespace microsensys.DevTools
{
    public static class Platform
    {
        public static bool IsMSSComputer { get { return false; } }

        public static bool IsMSSAdvanced { get { return false; } }
    }
}
