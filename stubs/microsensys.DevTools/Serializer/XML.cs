// Stand-in for the vendor library's XML serializer: XmlSerializer to and from files, and per-app settings files.
using System.IO;
using System.Xml.Serialization;

namespace microsensys.DevTools.Serializer
{
    public static class XML
    {
        public static bool SaveToXML<T>(string path, T obj)
        {
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Create))
                    new XmlSerializer(typeof(T)).Serialize(fs, obj);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool LoadFromXML<T>(string path, out T obj)
        {
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                    obj = (T)new XmlSerializer(typeof(T)).Deserialize(fs);
                return true;
            }
            catch
            {
                obj = default(T);
                return false;
            }
        }

        /// <summary>One settings file per app name, under the user's application-data folder.</summary>
        public static class SaveSettings
        {
            private static string GetPath(string appName)
            {
                return Path.Combine(Folder.SpecialFolders.MicrosensysSettings, appName, "Settings.xml");
            }

            public static bool Save<T>(string appName, T obj)
            {
                string path = GetPath(appName);
                try { Directory.CreateDirectory(Path.GetDirectoryName(path)); }
                catch { return false; }
                return SaveToXML(path, obj);
            }

            public static bool Load<T>(string appName, out T obj)
            {
                return LoadFromXML(GetPath(appName), out obj);
            }
        }
    }
}
