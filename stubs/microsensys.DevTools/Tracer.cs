// Stand-in for the vendor library's trace writer: one trace file per app name under the user's application-data folder.
using System;
using System.IO;

namespace microsensys.DevTools
{
    public static class Tracer
    {
        private static readonly object s_lock = new object();
        private static string s_file;

        public static void Initialize(string appName)
        {
            lock (s_lock)
            {
                string folder = Path.Combine(Folder.SpecialFolders.MicrosensysSettings, appName);
                Directory.CreateDirectory(folder);
                s_file = Path.Combine(folder, "Trace.log");
            }
            WriteLine("---- trace started ----");
        }

        public static void WriteLine(string text)
        {
            lock (s_lock)
            {
                if (s_file == null) return;
                try { System.IO.File.AppendAllText(s_file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine); }
                catch (IOException) { }
            }
        }

        public static void WriteLine(string prefix, string text)
        {
            WriteLine(prefix + text);
        }

        public static void WriteCMD_Result(byte result, string opName)
        {
            WriteLine(string.Format("Result of \"{0}\": 0x{1:X2}", opName, result));
        }

        public static void Dispose()
        {
            WriteLine("---- trace ended ----");
            lock (s_lock) s_file = null;
        }
    }
}
