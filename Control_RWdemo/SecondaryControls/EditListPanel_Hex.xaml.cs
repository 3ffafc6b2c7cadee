/*
 * Hosts a vertical list of hex range editors, with an insert button before each editor and one
 * after the last, so a new editor can be placed at any position. Whenever the list changes, the
 * insert buttons are all removed and rebuilt, and the current editors are pushed to an optional
 * linked memory view. The index of a clicked button among the buttons equals the position the new
 * editor takes among the editors once the buttons are gone.
 */
using Control_RWdemo.SecondaryControls.HelperControls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Control_RWdemo.SecondaryControls
{
    /// <summary>
    /// Interaction logic for EditListPanel_Hex.xaml
    /// </summary>
    public partial class EditListPanel_Hex : UserControl
    {
        /// <summary>
        /// Optional; while it is null, list changes are not forwarded to any view.
        /// </summary>
        private MemoryTagControl m_MemRepr;

        public EditListPanel_Hex()
        {
            InitializeComponent();
            // add insert buttons between controls

            AddInsertButtons();
        }

        public void LinkToMemRepresentationControl(MemoryTagControl _cntrl)
        {
            m_MemRepr = _cntrl;
        }

        /// <summary>
        /// Editors from the stored list are appended after any editors already present. The insert
        /// buttons are removed first so that AddInsertButtons rebuilds them around editors only.
        /// </summary>
        internal void SetCurrentList(HelperClasses.ControlInfo[] _currentControlInfo)
        {
            /// control list is set from main window when list is being edited

            // remove any insert buttons is any
            RemoveInsertButtons(null);

            // place control items in the list
            foreach (HelperClasses.ControlInfo ci in _currentControlInfo)
            {
                EditListControl_Hex ec_ht = new EditListControl_Hex(ci);
                ec_ht.ParameterChanged += EditListControl_Hex_ParameterChanged;
                ec_ht.ControlRemoved += EditListControl_Hex_ControlRemoved;
                stackPanel.Children.Add(ec_ht);
            }

            // (re)add insert buttons
            AddInsertButtons();
            EditListControl_Hex_ParameterChanged(this);
        }


        /// <summary>
        /// Sends the editors, in on-screen order, to the memory view. Errors are written to the
        /// console instead of reaching the editor that raised the change.
        /// </summary>
        private void EditListControl_Hex_ParameterChanged(object sender)
        {
            try
            {
                if (m_MemRepr != null)
                {
                    m_MemRepr.SetMemory(GetControls());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        public EditListControl_Hex[] GetControls()
        {
            /// controls do show simple read/write to memory of the device
            List<EditListControl_Hex> ret = new List<EditListControl_Hex>();
            foreach (UIElement x in stackPanel.Children)
                if (x is EditListControl_Hex)
                    ret.Add(x as EditListControl_Hex);
            return ret.ToArray();
        }

        /// <summary>
        /// Drops every editor whose From, Length or To is still negative, then rebuilds the insert
        /// buttons around the remaining editors.
        /// </summary>
        public void RemoveInvalidControls()
        {
            /// invalid controls should be removed (they have no valid parameters)
            List<EditListControl_Hex> invalidControls = new List<EditListControl_Hex>();
            EditListControl_Hex cTool;
            foreach (UIElement x in stackPanel.Children)
                if (x is EditListControl_Hex)
                {
                    cTool = x as EditListControl_Hex;
                    if ((cTool.From < 0) ||
                        (cTool.Length < 0) ||
                        (cTool.To < 0))
                    {
                        invalidControls.Add(cTool);
                    }
                }

            foreach (EditListControl_Hex cTool2 in invalidControls)
                stackPanel.Children.Remove(cTool2);

            RemoveInsertButtons(null);
            AddInsertButtons();
        }

        /// <summary>
        /// Expects the insert buttons to be already removed, as ib_InsertButtonPressed does,
        /// because _index counts editors only and AddInsertButtons adds a full new set. A negative
        /// index inserts nothing.
        /// </summary>
        public void AddNew(int _index = -1)
        {
            /// add new operation slot & add operations window

            /// cancelation
            if (_index < 0)
                return;

            EditListControl_Hex ec_ht = new EditListControl_Hex();
            ec_ht.ParameterChanged += EditListControl_Hex_ParameterChanged;
            ec_ht.ControlRemoved += EditListControl_Hex_ControlRemoved;

            /// add
            stackPanel.Children.Insert(_index, ec_ht);
            AddInsertButtons();

            ec_ht.BringIntoView();
            EditListControl_Hex_ParameterChanged(this);
        }

        private void EditListControl_Hex_ControlRemoved(object sender)
        {
            RemoveInsertButtons(null);
            AddInsertButtons();
            EditListControl_Hex_ParameterChanged(this);
        }

        private int RemoveInsertButtons(InsertButton _clicked)
        {
            /// remove insert buttons and return where the click happened

            List<InsertButton> ibList = new List<InsertButton>();
            foreach (UIElement x in stackPanel.Children)
                if (x is InsertButton)
                    ibList.Add(x as InsertButton);

            int ret = -1;
            if (_clicked != null)
                ret = ibList.IndexOf(_clicked);


            foreach (InsertButton ib in ibList)
                stackPanel.Children.Remove(ib);

            return ret;
        }

        /// <summary>
        /// Inserts in descending order so earlier indices stay put. With editors A, B and C, the
        /// inserts at 2, 1 and 0 give ib A ib B ib C, and the final append adds a button after C.
        /// The panel should hold only editors when this is called.
        /// </summary>
        private void AddInsertButtons()
        {
            /// one button is added before each operation control
            InsertButton ib;

            for (int x = GetControls().Length - 1; x >= 0; x--)
            {
                ib = new InsertButton();
                ib.InsertButtonPressed += ib_InsertButtonPressed;
                stackPanel.Children.Insert(x, ib);
            }

            // add last one, after the last command box
            ib = new InsertButton();
            ib.InsertButtonPressed += ib_InsertButtonPressed;
            stackPanel.Children.Add(ib);
        }
        /// <summary>
        /// For example, clicking the third button in ib A ib B ib C ib yields index 2. Once the
        /// buttons are removed, AddNew inserts at 2, giving A B new C.
        /// </summary>
        private void ib_InsertButtonPressed(object sender)
        {
            AddNew(RemoveInsertButtons(sender as InsertButton));
        }
    }
}
