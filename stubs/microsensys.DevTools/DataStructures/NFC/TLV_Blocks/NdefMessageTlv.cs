// Stand-in for the vendor library's NDEF message TLV (tag 0x03) and its records, following the NFC
// Forum NDEF format: header byte MB/ME/CF/SR/IL/TNF, type length, payload length (1 byte for short
// records, else 4), optional id length, then type, id and payload. The well-known Text ("T") and
// URI ("U") record types follow the NFC Forum record type definitions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace microsensys.DevTools.DataStructures.NFC.TLV_Blocks
{
    public class NdefMessageTlv : NFC_TLV
    {
        private readonly List<NDEF_Record> m_records = new List<NDEF_Record>();

        public NdefMessageTlv()
            : base(TAG_NDEF_MESSAGE, null)
        {
        }

        /// <summary>Decodes the records of a TLV value; records it cannot decode end the list.</summary>
        internal NdefMessageTlv(byte[] _value)
            : this()
        {
            int pos = 0;
            while (pos < _value.Length)
            {
                NDEF_Record record = NDEF_Record.Parse(_value, ref pos);
                if (record == null)
                    break;
                m_records.Add(record);
            }
        }

        public override byte[] Value
        {
            get
            {
                List<byte> bytes = new List<byte>();
                for (int i = 0; i < m_records.Count; i++)
                    bytes.AddRange(m_records[i].ToByteArray(i == 0, i == m_records.Count - 1));
                return bytes.ToArray();
            }
        }

        public void AddRecord(NDEF_Record _record)
        {
            m_records.Add(_record);
        }

        public NDEF_Record[] GetRecords()
        {
            return m_records.ToArray();
        }

        public class NDEF_Record
        {
            public byte Tnf;
            public byte[] TypeBytes;
            public byte[] IdBytes;
            public byte[] PayloadBytes;

            public int TypeLength { get { return TypeBytes?.Length ?? 0; } }
            public int IdLength { get { return IdBytes?.Length ?? 0; } }
            public int PayloadLength { get { return PayloadBytes?.Length ?? 0; } }

            public NDEF_Record()
            {
            }

            public NDEF_Record(byte _tnf, byte[] _type, byte[] _id, byte[] _payload)
            {
                Tnf = (byte)(_tnf & 0x07);
                TypeBytes = _type ?? new byte[0];
                IdBytes = _id ?? new byte[0];
                PayloadBytes = _payload ?? new byte[0];
            }

            internal byte[] ToByteArray(bool _messageBegin, bool _messageEnd)
            {
                bool shortRecord = PayloadLength < 0x100;
                byte header = (byte)(Tnf & 0x07);
                if (_messageBegin) header |= 0x80;
                if (_messageEnd) header |= 0x40;
                if (shortRecord) header |= 0x10;
                if (IdLength > 0) header |= 0x08;

                List<byte> bytes = new List<byte> { header, (byte)TypeLength };
                if (shortRecord)
                    bytes.Add((byte)PayloadLength);
                else
                    bytes.AddRange(new[] { (byte)(PayloadLength >> 24), (byte)(PayloadLength >> 16), (byte)(PayloadLength >> 8), (byte)PayloadLength });
                if (IdLength > 0)
                    bytes.Add((byte)IdLength);
                if (TypeBytes != null) bytes.AddRange(TypeBytes);
                if (IdBytes != null) bytes.AddRange(IdBytes);
                if (PayloadBytes != null) bytes.AddRange(PayloadBytes);
                return bytes.ToArray();
            }

            /// <summary>Reads one record at _pos (chunked records are not read); null if it does not fit.</summary>
            internal static NDEF_Record Parse(byte[] _bytes, ref int _pos)
            {
                int pos = _pos;
                if (pos + 3 > _bytes.Length)
                    return null;
                byte header = _bytes[pos++];
                if ((header & 0x20) != 0)
                    return null;
                int typeLength = _bytes[pos++];
                long payloadLength;
                if ((header & 0x10) != 0)
                {
                    payloadLength = _bytes[pos++];
                }
                else
                {
                    if (pos + 4 > _bytes.Length)
                        return null;
                    payloadLength = ((long)_bytes[pos] << 24) | ((long)_bytes[pos + 1] << 16) | ((long)_bytes[pos + 2] << 8) | _bytes[pos + 3];
                    pos += 4;
                }
                int idLength = 0;
                if ((header & 0x08) != 0)
                {
                    if (pos >= _bytes.Length)
                        return null;
                    idLength = _bytes[pos++];
                }
                if (pos + typeLength + idLength + payloadLength > _bytes.Length)
                    return null;
                NDEF_Record record = new NDEF_Record((byte)(header & 0x07),
                    _bytes.Skip(pos).Take(typeLength).ToArray(),
                    _bytes.Skip(pos + typeLength).Take(idLength).ToArray(),
                    _bytes.Skip(pos + typeLength + idLength).Take((int)payloadLength).ToArray());
                _pos = pos + typeLength + idLength + (int)payloadLength;
                return record;
            }

            public string GetTypeString()
            {
                return Encoding.ASCII.GetString(TypeBytes ?? new byte[0]);
            }

            /// <summary>Text and URI records as their text; other payloads as hex.</summary>
            public string GetPayloadString()
            {
                byte[] payload = PayloadBytes ?? new byte[0];
                if (Tnf == (byte)Tnf_NdefRecord.WELL_KNOWN && GetTypeString() == "T" && payload.Length > 0)
                {
                    int textStart = 1 + (payload[0] & 0x3F);
                    Encoding encoding = ((payload[0] & 0x80) != 0) ? Encoding.Unicode : Encoding.UTF8;
                    return encoding.GetString(payload, textStart, payload.Length - textStart);
                }
                if (Tnf == (byte)Tnf_NdefRecord.WELL_KNOWN && GetTypeString() == "U" && payload.Length > 0)
                {
                    return NDEFConstants.GetWktUriPrepending(payload[0]) + Encoding.UTF8.GetString(payload, 1, payload.Length - 1);
                }
                return BitConverter.ToString(payload).Replace("-", "");
            }

            public static NDEF_Record GetWktTextRecord(string _language, string _text, bool _utf16)
            {
                byte[] lang = Encoding.ASCII.GetBytes(_language);
                List<byte> payload = new List<byte> { (byte)((_utf16 ? 0x80 : 0x00) | (lang.Length & 0x3F)) };
                payload.AddRange(lang);
                payload.AddRange((_utf16 ? Encoding.Unicode : Encoding.UTF8).GetBytes(_text));
                return new NDEF_Record((byte)Tnf_NdefRecord.WELL_KNOWN, Encoding.ASCII.GetBytes("T"), null, payload.ToArray());
            }

            /// <summary>Throws ArgumentException for a URI with other than printable ASCII characters.</summary>
            public static NDEF_Record GetWktUriRecord(string _uri)
            {
                if (_uri.Any(c => c < 0x21 || c > 0x7E))
                    throw new ArgumentException("URI holds characters outside printable ASCII", nameof(_uri));
                byte code = 0;
                for (byte i = 1; i < NDEFConstants.UriPrefixes.Length; i++)
                {
                    if (_uri.StartsWith(NDEFConstants.UriPrefixes[i], StringComparison.Ordinal)
                        && NDEFConstants.UriPrefixes[i].Length > NDEFConstants.UriPrefixes[code].Length)
                        code = i;
                }
                List<byte> payload = new List<byte> { code };
                payload.AddRange(Encoding.ASCII.GetBytes(_uri.Substring(NDEFConstants.UriPrefixes[code].Length)));
                return new NDEF_Record((byte)Tnf_NdefRecord.WELL_KNOWN, Encoding.ASCII.GetBytes("U"), null, payload.ToArray());
            }

            public static NDEF_Record GetAbsoluteUriRecord(string _uri)
            {
                return new NDEF_Record((byte)Tnf_NdefRecord.ABSOLUTE_URI, Encoding.UTF8.GetBytes(_uri), null, null);
            }

            public static NDEF_Record GetMimeTypeRecord(string _mimeType, byte[] _data)
            {
                return new NDEF_Record((byte)Tnf_NdefRecord.MEDIA_TYPE, Encoding.ASCII.GetBytes(_mimeType), null, _data);
            }

            public static NDEF_Record GetExternalTypeRecord(string _domain, string _type, byte[] _data)
            {
                return new NDEF_Record((byte)Tnf_NdefRecord.EXTERNAL_TYPE, Encoding.ASCII.GetBytes(_domain + ":" + _type), null, _data);
            }
        }

        public static class NDEFConstants
        {
            /// <summary>URI record identifier codes (index = code), NFC Forum URI record type definition.</summary>
            internal static readonly string[] UriPrefixes =
            {
                "", "http://www.", "https://www.", "http://", "https://", "tel:", "mailto:", "ftp://anonymous:anonymous@",
                "ftp://ftp.", "ftps://", "sftp://", "smb://", "nfs://", "ftp://", "dav://", "news:", "telnet://", "imap:",
                "rtsp://", "urn:", "pop:", "sip:", "sips:", "tftp:", "btspp://", "btl2cap://", "btgoep://", "tcpobex://",
                "irdaobex://", "file://", "urn:epc:id:", "urn:epc:tag:", "urn:epc:pat:", "urn:epc:raw:", "urn:epc:", "urn:nfc:"
            };

            public static string GetWktUriPrepending(byte _code)
            {
                return (_code < UriPrefixes.Length) ? UriPrefixes[_code] : "";
            }

            public static class MIME_Types
            {
                public const string TEXT_PLAIN = "text/plain";
                public const string TEXT_HTML = "text/html";
                public const string TEXT_VCARD = "text/vcard";
                public const string TEXT_X_VCARD = "text/x-vcard";
                public const string APPLICATION_JSON = "application/json";
                public const string APPLICATION_XML = "application/xml";
                public const string IMAGE_PNG = "image/png";
                public const string IMAGE_JPEG = "image/jpeg";
                public const string BLUETOOTH_OOB = "application/vnd.bluetooth.ep.oob";
                public const string WIFI_WSC = "application/vnd.wfa.wsc";
            }
        }
    }
}
