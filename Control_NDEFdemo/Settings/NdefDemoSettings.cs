/*
 * Holds the NDEF editor's persisted state: the records to rebuild, the config and dataset files
 * last loaded, the chosen dataset index and the dataset list.
 */
namespace Control_NDEFdemo.Settings
{
    /// <summary>
    /// Settings of the NDEF demo control.
    /// </summary>
    public class NdefDemoSettings
    {
        public System.Collections.Generic.List<microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record> ListOfRecords;
        public string LastLoadedConfigFileName;
        public string LastLoadedDatasetFileName;
        public uint LastSelectedDataset;
        public System.Collections.Generic.List<SharedClasses.InitToolDataset> Datasets;
        /// <summary>
        /// Starts every field non-null, so a fresh object means no records, no remembered files, no
        /// datasets and selection 0.
        /// </summary>
        public NdefDemoSettings()
        {
            ListOfRecords = new System.Collections.Generic.List<microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv.NDEF_Record>();
            LastLoadedConfigFileName = "";
            LastLoadedDatasetFileName = "";
            LastSelectedDataset = 0;
            Datasets = new System.Collections.Generic.List<SharedClasses.InitToolDataset>();
        }
    }
}
