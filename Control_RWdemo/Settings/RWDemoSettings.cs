/*
 * Holds the saved state: the data mode, control info entries, the last loaded config and dataset
 * file names, the selected dataset index and the datasets themselves.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using SharedClasses;
using Control_RWdemo.HelperClasses;


namespace Control_RWdemo.Settings
{
    public class RWDemoSettings
    {
        public RwDemoDataMode SavedMode;
        public List<ControlInfo> ListOfControlInfo;
        public string LastLoadedConfigFileName;
        public string LastLoadedDatasetFileName;

        public UInt32 LastSelectedDataset;
        public List<InitToolDataset> Datasets;

        /// <summary>
        /// Defaults are BASIC mode, empty lists and file names, and dataset index 0, so a fresh
        /// instance has no null collections.
        /// </summary>
        public RWDemoSettings()
        {
            this.SavedMode = RwDemoDataMode.BASIC;
            this.ListOfControlInfo = new List<ControlInfo>();
            this.LastLoadedConfigFileName = "";
            this.LastLoadedDatasetFileName = "";
            this.LastSelectedDataset = 0;
            this.Datasets = new List<InitToolDataset>();
        }
    }
}
