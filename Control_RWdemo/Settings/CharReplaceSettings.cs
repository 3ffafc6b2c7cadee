/*
 * Converts between text and the bytes written for it, using an editable table of per-character
 * substitutions loaded from an XML file in the settings folder. When writing, each character
 * becomes one byte through the first table entry whose input character matches. When reading, each
 * byte goes back through the first entry whose written byte matches. A character or byte with no
 * matching entry passes through as its numeric value.
 */
using System;
using System.Collections.Generic;



namespace Control_RWdemo.Settings
{
    public class CharReplaceSettings
    {
        public string Description;
        /// <summary>
        /// Each entry's CharInput and ToWrite must be non-empty, because only their first character
        /// is read.
        /// </summary>
        public List<CharReplace> ListToReplace;

        public CharReplaceSettings()
        {
            Description = "";
            ListToReplace = new List<CharReplace>();
        }

        public byte[] GetBytesToWriteASCII(string _contentTextToReplace)
        {
            if (_contentTextToReplace != null)
            {
                List<byte> byteList = new List<byte>();
                for (int i = 0; i < _contentTextToReplace.Length; i++)
                {
                    // Each character yields exactly one byte, so the result is as long as the
                    // input string.
                    byteList.Add(GetByteToWrite(_contentTextToReplace[i]));
                }
                return byteList.ToArray();
            }
            else
            {
                // A null string is passed on to the library converter unchanged.
                return microsensys.DevTools.Converter.ASCII.ToByteArray(_contentTextToReplace);
            }
        }

        public string GetUiTextASCII(byte[] _contentBytesToReplace)
        {
            if (_contentBytesToReplace != null)
            {
                string uiText = "";
                for (int i = 0; i < _contentBytesToReplace.Length; i++)
                {
                    uiText += GetCharInput(_contentBytesToReplace[i]);
                }
                return uiText;
            }
            else
            {
                return microsensys.DevTools.Converter.ASCII.FromByteArray(_contentBytesToReplace);
            }
        }

        private byte GetByteToWrite(char _charInput)
        {
        
            var charReplace = ListToReplace.Find((CharReplace x) =>
            {
                return x.CharInput[0] == _charInput;
            });
            if(charReplace != null)
            {
                // ToWrite is either a hex literal such as "0x1F", which gives byte 0x1F, or text
                // whose first character's ASCII byte is used.
                if(charReplace.ToWrite.StartsWith("0x"))
                {
                    return microsensys.DevTools.Converter.HEXString.ToByte(charReplace.ToWrite.Substring(2));
                }
                else
                {
                    return microsensys.DevTools.Converter.ASCII.ToByteArray(charReplace.ToWrite)[0];
                }
            }
            else
            {
                // An unmatched character keeps only its low 8 bits; for example, U+20AC gives
                // 0xAC.
                return (byte)_charInput;
            }
        }

        private char GetCharInput(byte _byteWritten)
        {
            // List order settles ties: when two entries write the same byte, the earlier entry's
            // character is returned.
            foreach(CharReplace x in ListToReplace)
            {
                if(x.ToWrite.StartsWith("0x"))
                {
                    if (microsensys.DevTools.Converter.HEXString.ToByte(x.ToWrite.Substring(2)) == _byteWritten)
                    {
                        return x.CharInput[0];
                    }
                }
                else
                {
                    string curByteChar = microsensys.DevTools.Converter.ASCII.FromByteArray(new byte[] { _byteWritten });
                    if (x.ToWrite[0] == curByteChar[0])
                    {
                        return x.CharInput[0];
                    }
                }
            }
            return (char)_byteWritten;
        }

        public class CharReplace
        {
            public string CharInput;
            public string ToWrite;
        }

        public static CharReplaceSettings Load()
        {
            CharReplaceSettings attemptLoad;
            // Returns null when loading fails, so callers must handle a missing or unreadable
            // file.
            if (!microsensys.DevTools.Serializer.XML.LoadFromXML<CharReplaceSettings>(microsensys.DevTools.Folder.SpecialFolders.MicrosensysSettings + "iID® INITtool\\CharReplaceSettings.xml", out attemptLoad))
            {
                attemptLoad = null;
            }
            return attemptLoad;
        }
    }
}
