/*
 * Holds the block-alignment state for writing dataset buffers: how far into a block a dataset
 * starts, and how many bytes must be copied or padded. Reset sets everything back to no offset.
 */
using System.Linq;

namespace Control_RWdemo.HelperClasses
{
    public class OffsetParameters
    {
        #region Variables
        /// <summary>
        /// If a dataset does not include not enough bytes to fit a whole block, this dataset will be saved in the rest of this block
        /// </summary>
        public int BlockByteOffset;
        /// <summary>
        /// Define if the current buffer is not block aligned
        /// </summary>
        public volatile bool CompleteLastBlockToWrite;
        /// <summary>
        /// Number of 0x00 bytes to append to last write buffer in order to have a block aligned buffer to write
        /// </summary>
        public int NumBytesToComplete;
        /// <summary>
        /// Number of bytes to copy from the last dataset of a buffer to a complete block to write further
        /// </summary>
        public int NumBytesToCopy;
        /// <summary>
        /// Marks that the current operation uses ISO 14443. Reset clears it along with the offsets.
        /// </summary>
        public bool ISO14443Operation;
        #endregion

        #region Constructor
        public OffsetParameters()
        {
            // The constructor relies on Reset, so a new instance and a reset instance always start
            // in the same state.
            this.Reset();
        }
        #endregion

        #region Methods
        internal void Reset()
        {
            this.CompleteLastBlockToWrite = false;
            this.BlockByteOffset = 0;
            this.NumBytesToComplete = 0;
            this.NumBytesToCopy = 0;
            this.ISO14443Operation = false;
        }
        #endregion
    }
}
