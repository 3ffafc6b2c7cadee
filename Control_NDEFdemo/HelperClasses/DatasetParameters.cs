using System;
using System.Collections.Generic;
using System.Windows.Controls;

using SharedClasses;

namespace Control_NDEFdemo.HelperClasses
{
    /// <summary>
    /// helper class for storing values to transfer from and to the NDEF check control
    /// </summary>
    internal class DatasetParameters
    { 
        #region Public Members

        /// <summary>
        /// holding reference to the datasets held in the memory
        /// </summary>
        public List<InitToolDataset> DatasetList;

        /// <summary>
        /// the pointer for the dataset reference
        /// </summary>
        public UInt32 DatasetPointer
        {
            get { 
                if ((this.DatasetList != null) && (this.m_datasetPointer <= this.DatasetList.Count))
                { return this.m_datasetPointer; } 
                else
                { return 0; } 
              }
            set {
                    if( value <= 0)
                    {
                        return;
                    }
                    if( this.DatasetList == null)
                    {
                        return;
                    }
                    if(this.DatasetList.Count == 0)
                    {
                        return;
                    }
                    if( value <= this.DatasetList.Count)
                    {
                        this.m_datasetPointer = value;
                    }

                    //textbox may not be initialized 
                    if (this.tb_currentDt != null)
                    {
                        tb_currentDt.Text = String.Format("{0}", this.m_datasetPointer);
                    }
                }
        }
        private UInt32 m_datasetPointer;

        /// <summary>
        /// contains last loaded configuration file path (with name)
        /// </summary>
        public string LastLoadedFile;

        /// <summary>
        /// contains last loaded dataset file path (with name)
        /// </summary>
        public string LastLoadedDatasetFile;

        /// <summary>
        /// Dataset file present and filled with valid datasets.
        /// </summary>
        public bool DatasetsPresent
        {
            get { return ((this.DatasetList != null) && (this.DatasetList.Count > 0)); }
        }

        /// <summary>
        /// Getter: returns reference to dataset pointed to by DatasetPointer
        /// </summary>
        public InitToolDataset CurrentDataset
        {
            get { return this.DatasetList.Find(delegate (InitToolDataset set) { return (set.DatasetNumber == this.DatasetPointer); }); }
        }
        #endregion //Public Members

        #region Private Members

        /// <summary>
        /// reference to the textBox containing the current dataset number
        /// </summary>
        private TextBox tb_currentDt;

        #endregion //Private Members

        #region CTOR

        /// <summary>
        /// initializing CTOR
        /// </summary>
        /// <param name="_tb">the textbox managing the display of the current dataset</param>
        public DatasetParameters(TextBox _tb)
        {
            this.DatasetList = new List<InitToolDataset>();
            this.m_datasetPointer = 0;
            this.LastLoadedDatasetFile = "";
            this.LastLoadedFile = "";
            this.tb_currentDt = _tb;
        }

        #endregion // CTOR

        #region Public Functions

        /// <summary>
        /// returns the contents of the current dataset as separate strings in a list
        /// </summary>
        public List<string> GetCurrentDatasetContentList()
        {
            InitToolDataset dataset = this.CurrentDataset;

            if (dataset != null)
            {
                return dataset.ContentList;
            }
            return null;
        }
        #endregion //Public Functions
    }
}
