// Stand-in for the vendor library's reader connection settings: the values the demos set and read,
// kept as an XML file (and named profiles beside it) under the user's application-data folder.
using System;
using System.IO;
using System.Xml.Serialization;

namespace microsensys.DevTools.Communication
{
    public class ReaderConnectionSettings
    {
        public short InterfaceType { get; set; } = 1356;
        public int PortType { get; set; } = 4;
        public short ProtocolType { get; set; } = 3;
        public byte AutoOff { get; set; }
        /// <summary>Tag families searched (bits of Protocols.MaskValues).</summary>
        public uint TagSystem { get; set; } = 0x0B2B;
        public uint RemotePCanAddr { get; set; }
        public string ProfileName { get; set; } = "";

        // The simulated reader is reached through no network or CAN link.
        public bool IsTcpReader { get { return false; } }
        public bool IsUdpReader { get { return false; } }
        public bool IsPCanReader { get { return false; } }

        private static string GetFile(string _profile)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DevTools", "ReaderConnection");
            return Path.Combine(folder, string.IsNullOrEmpty(_profile) ? "ReaderConnectionSettings.xml" : "Profile_" + _profile + ".xml");
        }

        public static bool ExistReaderConnectionSettings()
        {
            return System.IO.File.Exists(GetFile(null));
        }

        public static ReaderConnectionSettings Load()
        {
            return LoadFile(GetFile(null)) ?? new ReaderConnectionSettings();
        }

        public static ReaderConnectionSettings LoadProfile(string _profile)
        {
            ReaderConnectionSettings settings = LoadFile(GetFile(_profile)) ?? new ReaderConnectionSettings();
            settings.ProfileName = _profile;
            return settings;
        }

        public void Save()
        {
            SaveFile(GetFile(null));
        }

        public void SaveAsProfile(string _profile)
        {
            SaveFile(GetFile(_profile));
        }

        private static ReaderConnectionSettings LoadFile(string _file)
        {
            try
            {
                using (FileStream stream = System.IO.File.OpenRead(_file))
                {
                    return (ReaderConnectionSettings)new XmlSerializer(typeof(ReaderConnectionSettings)).Deserialize(stream);
                }
            }
            catch
            {
                return null;
            }
        }

        private void SaveFile(string _file)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_file));
                using (FileStream stream = System.IO.File.Create(_file))
                {
                    new XmlSerializer(typeof(ReaderConnectionSettings)).Serialize(stream, this);
                }
            }
            catch { }
        }
    }

    public enum InterfaceType : short
    {
        VHL_868 = 868
    }

    public enum interfaceTypes
    {
        type_uhf = 868
    }

    public enum protocolType
    {
        pt_3000 = 3,
        pt_raw = 4
    }
}
