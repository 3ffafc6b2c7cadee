/*
 * Draws tag memory as rows of eight cells and colours the cells that fields occupy. The cells sit
 * in one flat list whose index is the byte offset, so row r, column c is offset 8r + c. Each
 * SetMemory call grows the grid if needed, resets the colours and marks the used bytes. A green
 * cell marked once turns yellow, and marking it again turns it red, which shows overlaps.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace Control_RWdemo.SecondaryControls.HelperControls
{
    public partial class MemoryTagControl : UserControl
    {
        /// <summary>
        /// Only grows: rows are appended and never removed, and the constructor always supplies
        /// offsets 0 to 7.
        /// </summary>
        private List<TextBlock> m_listByte = new List<TextBlock>();

        public MemoryTagControl()
        {
            InitializeComponent();

            MemoryRowControl _rowCntrl = new MemoryRowControl();
            stackPanel.Children.Add(_rowCntrl);

            m_listByte.AddRange(_rowCntrl.GetLabels());
        }

        /// <summary>
        /// Display a graphic representation of the current tags' memory based o hex controls
        /// </summary>
        /// <param name="_controls"></param>
        public void SetMemory(EditListControl_Hex[] _controls)
        {
            int _maxTo = 0;

            foreach (EditListControl_Hex _cntrl in _controls)
            {
                // The highest To decides how far the grid must reach.
                if (_cntrl.To > _maxTo)
                {
                    _maxTo = _cntrl.To;
                }
            }

            AddNeededControls(_maxTo);
            Reset();

            List<TextBlock> _actual = new List<TextBlock>();


            foreach (EditListControl_Hex _cntrl in _controls)
            {
                _actual.Clear();

                // Controls with a negative From or Length are left unmarked; GetRange takes Length
                // cells starting at From.
                if (_cntrl.From >= 0 && _cntrl.Length >= 0)
                {
                    _actual.AddRange(m_listByte.GetRange(_cntrl.From, _cntrl.Length).ToArray());

                    // Color the TextBlocks
                    foreach (TextBlock _block in _actual)
                    {
                        SetAsSelected(_block);
                    }
                }

            }

        }

        /// <summary>
        /// Display a graphic representation of the current tags' memory based on types controls
        /// </summary>
        /// <param name="_controls"></param>
        public void SetMemory(EditListControl_Types[] _controls)
        {
            int _maxTo = 0;

            foreach (EditListControl_Types _cntrl in _controls)
            {
                // Fields are treated as packed one after another from offset 0, so only their
                // total length matters. Example: lengths 4 and 6 give 10, and offsets 0 to 9 are
                // marked.
                _maxTo += _cntrl.DataLength;
            }

            AddNeededControls(_maxTo);
            Reset();

            for (int _offset = 0; _offset < _maxTo; _offset++)
            {
                SetAsSelected(m_listByte[_offset]);
            }

        }

        public void Reset()
        {
            ClearBackgrounds(m_listByte.ToArray());
        }

        public void AddNeededControls(int _maxTo)
        {
            // Adds rows until there are more cells than _maxTo, so offset _maxTo itself exists.
            // Example: _maxTo 8 with 8 cells adds one row, giving 16.
            while (m_listByte.Count <= _maxTo)
            {
                MemoryRowControl _row = new MemoryRowControl();
                stackPanel.Children.Add(_row);

                m_listByte.AddRange(_row.GetLabels());
            }
        }

        public void SetAsSelected(TextBlock _tb)
        {
            // Cells with no background are left unmarked; Reset colours only the cells that exist
            // when it runs.
            if (_tb.Background == null)
            {
                return;
            }


            // Compares by reference against the brush ClearBackgrounds assigns; any other brush,
            // such as yellow from an earlier mark, becomes red.
            if (_tb.Background == Brushes.Green)
            {
                _tb.Background = System.Windows.Media.Brushes.Yellow;
            }
            else
            {
                _tb.Background = System.Windows.Media.Brushes.Red;
            }
        }

        public void ClearBackgrounds(TextBlock[] _tbs)
        {
            foreach (TextBlock _tb in _tbs)
            {
                _tb.Background = System.Windows.Media.Brushes.Green;
            }
        }
    }
}
