// Stand-in for the vendor library's hex text converter.
using System;
using System.Text;

namespace microsensys.DevTools.Converter
{
    public static class HEXString
    {
        public static string FromByteArray(byte[] bytes)
        {
            return FromByteArray(bytes, "");
        }

        public static string FromByteArray(byte[] bytes, string separator)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                if (i > 0) sb.Append(separator);
                sb.Append(bytes[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>Takes hex digits with or without separators (blanks, '-', ':'); throws on anything else or an odd digit count.</summary>
        public static byte[] ToByteArray(string hex)
        {
            StringBuilder digits = new StringBuilder();
            foreach (char c in hex)
                if (!char.IsWhiteSpace(c) && c != '-' && c != ':') digits.Append(c);
            if (digits.Length % 2 != 0) throw new FormatException("Odd number of hex digits");
            byte[] result = new byte[digits.Length / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = Convert.ToByte(digits.ToString(i * 2, 2), 16);
            return result;
        }

        public static byte ToByte(string hex)
        {
            return Convert.ToByte(hex.Trim(), 16);
        }
    }
}
