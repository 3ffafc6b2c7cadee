/*
 * Keeps the list of loaded InitToolDataset entries, the file names last loaded, and a pointer that
 * selects the current dataset by its DatasetNumber. Setting the pointer also shows its value in
 * the TextBox passed to the constructor.
 */
using microsensys.DevTools;
using SharedClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Control_RWdemo.HelperClasses
{
    public class DatasetParameters
    {
        #region Vars
        public List<InitToolDataset> DatasetList;
        uint m_datasetPointer;
        /// <summary>
        /// The getter returns the stored value while it is at most the list count (1..Count), and 0
        /// otherwise. The setter ignores 0 and also ignores a null or empty list. It stores values
        /// up to and including the count.
        /// </summary>
        public uint DatasetPointer
        {
            get
            {
                if (DatasetList != null && m_datasetPointer <= DatasetList.Count)
                    return m_datasetPointer;
                return 0;
            }
            set
            {
                if (value <= 0)
                    return;
                if (DatasetList == null)
                    return;
                if (DatasetList.Count == 0)
                    return;
                if (value <= DatasetList.Count)
                    m_datasetPointer = value;

                // The TextBox is refreshed even when the new value was not stored, so it always
                // shows the pointer actually held.
                if (tb_currentDt != null)
                    tb_currentDt.Text = string.Format($"{m_datasetPointer}");
            }
        }


        public string LastLoadedFile;
        public string LastLoadedDatasetFile;

        public bool DatasetsPresent
        {
            get
            {
                return (DatasetList != null && DatasetList.Count > 0);
            }
        }

        /// <summary>
        /// Looks up the dataset by DatasetNumber, not by list index, and gives null when no dataset
        /// has the current pointer value.
        /// </summary>
        public InitToolDataset CurrentDataset
        {
            get
            {
                return DatasetList.Find(x => x.DatasetNumber == DatasetPointer);
            }
        }

        private TextBox tb_currentDt;
        #endregion

        #region Constructor
        public DatasetParameters(TextBox _tb)
        {
            this.DatasetList = new List<InitToolDataset>();
            this.m_datasetPointer = 0;
            this.LastLoadedDatasetFile = "";
            this.LastLoadedFile = "";
            this.tb_currentDt = _tb;
        }
        #endregion

        #region Methods

        #region GetCurrentDatasetContentList
        /// <summary>
        /// Returns null when there is no current dataset, so callers must check for null before
        /// using the list.
        /// </summary>
        public List<string> GetCurrentDatasetContentList()
        {
            var currentDataset = CurrentDataset;

            if (currentDataset != null)
                return currentDataset.ContentList;

            return null;
        }
        #endregion
        #endregion


    }
}
