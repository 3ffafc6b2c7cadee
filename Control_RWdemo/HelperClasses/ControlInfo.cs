/*
 * Holds a snapshot of one data field: its title, byte offset and length, text and byte contents,
 * data type and fixed-field flag. ControlObject keeps the live control so that results can be
 * written back to it. XmlIgnore leaves it out of XML serialization, so it is null after
 * deserializing.
 */
using Control_RWdemo.SecondaryControls;
using System.Xml.Serialization;

namespace Control_RWdemo.HelperClasses
{
    public class ControlInfo
    {
        #region Vars
        public string OperationTitle;
        public int RWFrom;
        public int RWLength;
        public string Contents;
        public byte[] ContentBytes;
        public bool IsFixedField;
        public DataTypeEnum DataType;
        [XmlIgnore]
        public IDataControl ControlObject;
        #endregion

        #region Constructor
        public ControlInfo()
        {
            this.OperationTitle = "";
            this.RWFrom = 0;
            // A new field defaults to 2 bytes at offset 0, with empty contents.
            this.RWLength = 2;
            this.Contents = "";
            this.ContentBytes = new byte[0];
            this.IsFixedField = false;
            this.DataType = DataTypeEnum.NONE;
        }
        #endregion
    }    
}
