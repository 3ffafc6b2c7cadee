// Stand-in for the vendor library's UHF (ISO/IEC 18000-63) UII: the 2 PC bytes, then the UII whose length in words is the PC's top 5 bits.
using microsensys.DevTools.Converter;
using microsensys.DevTools.DataStructures.ISO15459;
using System;

namespace microsensys.DevTools.DataStructures
{
    public class UHF_TagUII
    {
        private readonly byte[] m_PC;
        private readonly byte[] m_UII;

        public UHF_TagUII(byte[] pcPlusEpc)
        {
            m_PC = new byte[] { pcPlusEpc[0], pcPlusEpc[1] };
            int length = Math.Min((pcPlusEpc[0] >> 3) * 2, pcPlusEpc.Length - 2);
            m_UII = new byte[length];
            Array.Copy(pcPlusEpc, 2, m_UII, 0, length);
        }

        public byte[] GetUIIBytes()
        {
            return (byte[])m_UII.Clone();
        }

        public string GetDefaultTextRepresentation()
        {
            return HEXString.FromByteArray(m_UII, " ");
        }

        /// <summary>True for a non-EPC UII (PC toggle bit set, the AFI follows) holding a 6-bit packed sensor transponder ID.</summary>
        public bool IsMssUID
        {
            get { return (m_PC[0] & 0x01) != 0 && ASCII_6bit.ToASCIIString(m_UII, 0).Contains(UID_QCMICS.Prefix); }
        }

        public UID_QCMICS Get_UID_QCMICS()
        {
            return new UID_QCMICS(ASCII_6bit.ToASCIIString(m_UII, 0));
        }
    }
}
