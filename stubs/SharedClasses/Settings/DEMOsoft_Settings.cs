// Stand-in for the vendor's shared settings of all demo programs, saved with XmlSerializer.
namespace SharedClasses.Settings
{
    public class DEMOsoft_Settings
    {
        public bool BeepEnabled { get; set; } = true;

        /// <summary>Bit n set = antenna n+1 of a multi-antenna UHF reader is used.</summary>
        public byte IND0906_ANTENNA_MASK { get; set; } = 0x01;
    }
}
