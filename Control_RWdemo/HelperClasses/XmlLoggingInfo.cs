/*
 * Collects one tag operation for an XML log: tool version, reader and tag identity, file names,
 * dataset contents and one FieldInfo__ per processed field. The public fields and parameterless
 * constructors suit XmlSerializer, which is imported here. SetFieldInfo turns the ControlInfo
 * array and lock flags from the operation parameters into FieldInfo__ entries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using microsensys.DevTools.Converter;
using Control_RWdemo.SecondaryControls;
using Control_RWdemo.Commands;
using System.ComponentModel;

namespace Control_RWdemo.HelperClasses
{
    public class XmlLoggingInfo
    {
        public string INITtoolVersion;
        /// <summary>
        /// Set to local time when the object is built, not when the log is written.
        /// </summary>
        public DateTime Timestamp;
        public int ReaderID;
        public uint SystemMask;
        public string OperationType;
        public string TransponderID;
        public string TagType;
        public string ConfigFileName;
        public string DatasetsFileName;
        public uint DatasetNumber;
        public List<string> DatasetContents;
        public List<FieldInfo__> WrittenContent;

        public XmlLoggingInfo()
        {
            INITtoolVersion = "";
            Timestamp = DateTime.Now;
            ReaderID = 0;
            SystemMask = 0;
            OperationType = "";
            TransponderID = "";
            TagType = "";
            ConfigFileName = "";
            DatasetsFileName = "";
            DatasetNumber = 0;
            DatasetContents = new List<string> ();
            WrittenContent = new List<FieldInfo__>();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the lists exist and the timestamp is
        /// set before the identity fields are filled.
        /// </summary>
        public XmlLoggingInfo(string _initToolVersion, int _readerId, uint _systemMask, string _tagId, string _tagType)
            : this()
        {
            INITtoolVersion = _initToolVersion;
            ReaderID = _readerId;
            SystemMask = _systemMask;
            TransponderID = _tagId;
            TagType = _tagType;
        }

        /// <summary>
        /// Appends and never clears, so calling it twice duplicates the entries. _locked pairs with
        /// the list by index; when it is shorter, later fields reuse the last flag read, or false
        /// if none was read.
        /// </summary>
        internal void SetFieldInfo(ControlInfo[] _controlInfoList, bool[] _locked)
        {
            if (_controlInfoList != null)
            {
                bool locked = false;
                for( int i = 0; i < _controlInfoList.Length; i++)
                {
                    if(i < _locked.Length)
                    {
                        locked = _locked[i];
                    }
                    this.WrittenContent.Add(
                        new FieldInfo__(_controlInfoList[i], locked));
                }
            }
        }
    }

    public class FieldInfo__
    {
        public string Description;
        public string DataType;
        public int FromPosition;
        public int Length;
        public string HexRepresentation;
        public string Content;
        /// <summary>
        /// XmlSerializer leaves Locked out when it equals this default, so only locked fields carry
        /// the element.
        /// </summary>
        [DefaultValue(false)]
        public bool Locked;

        public FieldInfo__()
        {
            this.Description = "";
            this.DataType = "";
            this.FromPosition = 0;
            this.Length = 0;
            this.HexRepresentation = "";
            this.Content = "";
            this.Locked = false;
        }

        public FieldInfo__(ControlInfo _ci, bool _isLocked)
            : this()
        {
            this.Description = _ci.OperationTitle;
            // Strips the type prefixes: num_uint becomes uint and data_string_UTF8 becomes
            // string_UTF8. date_ and dateTime_ names keep their full text, because only num_ and
            // data_ are removed.
            this.DataType = _ci.DataType.ToString().Replace("num_", "").Replace("data_", "");
            this.FromPosition = _ci.RWFrom;
            this.Length = _ci.RWLength;
            this.HexRepresentation = HEXString.FromByteArray(_ci.ContentBytes);
            // Trailing NUL and 0x03 characters are dropped from the text, while the hex form above
            // keeps every byte.
            this.Content = _ci.Contents.TrimEnd(new char[]{ '\0', '\x03'});
            this.Locked = _isLocked;
        }
    }
}
