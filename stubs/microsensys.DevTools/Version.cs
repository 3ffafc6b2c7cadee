// Stand-in for the vendor library's version query: the version of this stand-in assembly.
namespace microsensys.DevTools
{
    public static class Version
    {
        public static string GetDevToolsVersion
        {
            get { return typeof(Version).Assembly.GetName().Version.ToString(); }
        }
    }
}
