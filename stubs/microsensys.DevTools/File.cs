// Stand-in for the vendor library's file helper: real files.
namespace microsensys.DevTools
{
    public static class File
    {
        public static bool Exists(string path)
        {
            return System.IO.File.Exists(path);
        }
    }
}
