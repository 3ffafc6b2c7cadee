/*
 * Collects what is known about one tag operation for a log entry: reader, tag, file names, dataset
 * contents and a snapshot of an NDEF message. XmlLoggingInfo holds the plain fields, and
 * SetNdefMessageInfo turns an NdefMessageTlv into an NdefMessageInfo. That object keeps the
 * message as a hex string plus one NdefRecordInfo per record, each holding the record's type and
 * payload as strings. Every class here has public fields and a parameterless constructor that sets
 * empty, non-null defaults, except NdefMessage.
 */
using System;
using System.Collections.Generic;

using microsensys.DevTools.Converter;
using microsensys.DevTools.DataStructures.NFC.TLV_Blocks;
using static microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv;

namespace Control_NDEFdemo.HelperClasses
{
    public class XmlLoggingInfo
    {
        public string INITtoolVersion;
        public DateTime Timestamp;

        public int ReaderID;

        public UInt32 SystemMask;

        public string OperationType;

        public string TransponderID;

        public string TagType;

        public string ConfigFileName;

        public string DatasetsFileName;

        public UInt32 DatasetNumber;

        public List<string> DatasetContents;

        public NdefMessageInfo NdefMessage;

        #region CTOR
        public XmlLoggingInfo()
        {
            this.INITtoolVersion = "";
            // The timestamp is the local time when the object is built, not when the operation
            // finishes; the five-argument constructor gets it through this().
            this.Timestamp = DateTime.Now;
            this.ReaderID = 0;
            this.SystemMask = 0;
            this.OperationType = "";
            this.TransponderID = "";
            this.TagType = "";
            this.ConfigFileName = "";
            this.DatasetsFileName = "";
            this.DatasetNumber = 0;
            this.DatasetContents = new List<string>();
            // Stays null until SetNdefMessageInfo is called.
            this.NdefMessage = null;
        }

        /// <summary>
        /// Because this() runs first, fields not passed here (operation type, file names, dataset
        /// number, contents) keep their empty defaults.
        /// </summary>
        public XmlLoggingInfo(string _initToolVersion, int _readerId, UInt32 _systemMask, string _tagId, string _tagType) : this()
        {
            this.INITtoolVersion = _initToolVersion;
            this.ReaderID = _readerId;
            this.SystemMask = _systemMask;
            this.TransponderID = _tagId;
            this.TagType = _tagType;
        }
        #endregion //CTOR

        internal void SetNdefMessageInfo(NdefMessageTlv _ndefMessage)
        {
            // Replaces any earlier snapshot; a null message still yields an object with empty hex
            // and no records rather than null.
            this.NdefMessage = new NdefMessageInfo(_ndefMessage);
        }

    }//class


    public class NdefMessageInfo
    {
        public List<NdefRecordInfo> Records;
        public string HexRepresentation;

        #region CTOR
        public NdefMessageInfo()
        {
            this.Records = new List<NdefRecordInfo>();
            this.HexRepresentation = "";
        }

        public NdefMessageInfo(NdefMessageTlv _ndefMessage) : this()
        {
            if (_ndefMessage != null)
            {
                this.HexRepresentation = HEXString.FromByteArray(_ndefMessage.ToByteArray());
                NDEF_Record[] recs = _ndefMessage.GetRecords();
                // A null record array leaves Records empty while the hex is kept.
                if (recs != null)
                {
                    foreach(NDEF_Record rec in recs)
                    {
                        this.Records.Add(new NdefRecordInfo(rec));
                    }
                }
            }

        }
        #endregion //CTOR
    }

    public class NdefRecordInfo
    {
        public string TypeInfo;
        public string PayloadInfo;

        #region CTOR
        /// <summary>
        /// initializing constructor
        /// </summary>
        public NdefRecordInfo()
        {
            this.TypeInfo = "";
            this.PayloadInfo = "";
        }

        public NdefRecordInfo(NDEF_Record rcd) : this()
        {
            // A null record leaves both strings empty instead of throwing.
            if (rcd != null)
            {
                this.PayloadInfo = rcd.GetPayloadString();
                this.TypeInfo = rcd.GetTypeString();
            }
        }
        #endregion //CTOR
    }
}
