// Stand-in for the vendor library's folder helpers: real folders of the current user.
using System;
using System.IO;

namespace microsensys.DevTools
{
    public static class Folder
    {
        public static bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        public static void Create(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>Folder paths; the vendor folders end with a separator, callers append to them directly.</summary>
        public static class SpecialFolders
        {
            public static string Personal
            {
                get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal); }
            }

            public static string MicrosensysDocuments
            {
                get { return Path.Combine(Personal, "microsensys") + Path.DirectorySeparatorChar; }
            }

            public static string MicrosensysSettings
            {
                get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "microsensys") + Path.DirectorySeparatorChar; }
            }

            public static string getMicrosensysDocumentsFolder(string app)
            {
                return MicrosensysDocuments + app + Path.DirectorySeparatorChar;
            }
        }
    }
}
