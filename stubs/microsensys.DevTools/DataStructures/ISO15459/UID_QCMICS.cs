// Stand-in for the vendor library's ISO 15459 sensor transponder ID: the text "QCMICS" (issuing agency + company) followed by
// product group, product code and product version (one character each) and the serial number.
using System.Linq;

namespace microsensys.DevTools.DataStructures.ISO15459
{
    public class UID_QCMICS
    {
        internal const string Prefix = "QCMICS";

        public char ProductGroup { get; private set; }
        public char ProductCode { get; private set; }
        public char ProductVersion { get; private set; }
        public string SerNum { get; private set; }

        /// <summary>Parses the ID text; anything before the prefix (such as a data identifier) is skipped, the serial number ends at the first character that is no letter or digit.</summary>
        public UID_QCMICS(string asciiId)
        {
            int index = asciiId.IndexOf(Prefix);
            int start = index < 0 ? 0 : index + Prefix.Length;
            ProductGroup = asciiId[start];
            ProductCode = asciiId[start + 1];
            ProductVersion = asciiId[start + 2];
            SerNum = new string(asciiId.Substring(start + 3).TakeWhile(char.IsLetterOrDigit).ToArray());
        }
    }
}
