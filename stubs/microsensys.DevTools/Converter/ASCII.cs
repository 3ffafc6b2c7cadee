// Stand-in for the vendor library's ASCII text converter.
using System.Text;

namespace microsensys.DevTools.Converter
{
    public static class ASCII
    {
        public static string FromByteArray(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes);
        }

        public static byte[] ToByteArray(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }
    }
}
