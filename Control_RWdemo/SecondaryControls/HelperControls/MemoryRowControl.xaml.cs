/*
 * Supplies one row of eight byte cells for the memory grid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Control_RWdemo.SecondaryControls.HelperControls
{
    public partial class MemoryRowControl : UserControl
    {
        public MemoryRowControl()
        {
            InitializeComponent();
        }

        public TextBlock[] GetLabels()
        {
            // A new array on each call, but always the same eight cells, left to right.
            return new List<TextBlock>() { label_Block0, label_Block1, label_Block2, label_Block3, label_Block4, label_Block5, label_Block6, label_Block7 }.ToArray();
        }
    }
}
