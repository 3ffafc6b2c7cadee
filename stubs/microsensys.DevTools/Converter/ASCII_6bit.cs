// Stand-in for the vendor library's 6-bit text decoder (ISO/IEC 15962 6-bit packing: code = ASCII & 0x3F, codes below 0x20 are 0x40 higher).
using System.Text;

namespace microsensys.DevTools.Converter
{
    public static class ASCII_6bit
    {
        /// <summary>Unpacks 6-bit characters, most significant bit first, beginning at bit <paramref name="offset"/>.</summary>
        public static string ToASCIIString(byte[] bytes, int offset)
        {
            StringBuilder sb = new StringBuilder();
            for (int bit = offset; bit + 6 <= bytes.Length * 8; bit += 6)
            {
                int code = 0;
                for (int i = 0; i < 6; i++)
                    code = (code << 1) | ((bytes[(bit + i) / 8] >> (7 - (bit + i) % 8)) & 1);
                sb.Append((char)(code < 0x20 ? code + 0x40 : code));
            }
            return sb.ToString();
        }
    }
}
