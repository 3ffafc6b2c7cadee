/*
 * Keeps a vertical list of field editors with an insert button before every editor and one more at
 * the end, so a new field can be added at any gap. Every change to the list follows the same
 * order: strip all insert buttons, change the editors, then rebuild the buttons. That order
 * matters because button positions are computed from the bare editor list. After each change, the
 * editors are handed in panel order to a linked memory grid, which marks the bytes they use.
 */
using Control_RWdemo.HelperClasses;
using Control_RWdemo.SecondaryControls.HelperControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Control_RWdemo.SecondaryControls
{
    public partial class EditListPanel_Types : UserControl
    {
        /// <summary>
        /// Memory grid to refresh after each change; it stays null until
        /// LinkToMemRepresentationControl is called, and until then refreshes are skipped.
        /// </summary>
        private MemoryTagControl m_MemRepr = null;

        /* --------------------------------------- Constructor -------------------------------------- */
        public EditListPanel_Types()
        {
            InitializeComponent();

            // With no editors yet, this adds only the single trailing insert button, so an empty
            // panel still offers one place to add a field.
            AddInsertButtons();

        }
        /* ---------------------------------------- Own methods ------------------------------------------ */

        /// <summary>
        /// A reference to a control that displays a graphical representation of the tags' memory. It will
        /// be updated with every change to the current editor
        /// </summary>
        /// <param name="_cntrl"></param>
        public void LinkToMemRepresentationControl(MemoryTagControl _cntrl)
        {
            m_MemRepr = _cntrl;

        }

        /// <summary>
        /// Display a set of controls 
        /// </summary>
        /// <param name="_currentControls"></param>
        public void SetCurrentList(DataControl_Types[] _currentControls)
        {
            // Buttons must go first, because AddInsertButtons later indexes the children as if
            // they were editors only. Editors already in the panel are kept, and the new ones are
            // appended after them.
            RemoveInsertButtons();

            foreach (DataControl_Types _cntrl in _currentControls)
            {
                EditListControl_Types _phEdit = new EditListControl_Types(_cntrl);

                // The panel listens to each editor, so edits refresh the grid and removals rebuild
                // the buttons.
                _phEdit.ParameterChanged += new EditListControl_Types.ParameterChangedEventHandler(EditListControl_Types_ParameterChanged);
                _phEdit.ControlRemoved += new EditListControl_Types.ControlRemovedEventHandler(EditListControl_Types_ControlRemoved);

                stackPanel.Children.Add(_phEdit);

            }

            AddInsertButtons();

            // Refreshes the memory grid once for the whole loaded set rather than once per editor.
            EditListControl_Types_ParameterChanged(this);
        }

        /// <summary>
        /// Display a set of controls based on an array of control infos and fill the controls' properties
        /// </summary>
        /// <param name="currentControlInfo"></param>
        internal void SetCurrentList(ControlInfo[] currentControlInfo)
        {
            // Same sequence as the other overload; only the editor is built from a ControlInfo
            // instead of a DataControl_Types.
            RemoveInsertButtons();

            foreach (ControlInfo _info in currentControlInfo)
            {
                EditListControl_Types _phEdit = new EditListControl_Types(_info);

                _phEdit.ParameterChanged += new EditListControl_Types.ParameterChangedEventHandler(EditListControl_Types_ParameterChanged);
                _phEdit.ControlRemoved += new EditListControl_Types.ControlRemovedEventHandler(EditListControl_Types_ControlRemoved);

                stackPanel.Children.Add(_phEdit);

            }

            AddInsertButtons();

            EditListControl_Types_ParameterChanged(this);
        }

        /// <summary>
        /// Sends the current editors to the memory grid. Any exception from the redraw is written
        /// to the console and dropped, so a failed refresh never interrupts editing.
        /// </summary>
        private void EditListControl_Types_ParameterChanged(object sender)
        {
            try
            {
                if (m_MemRepr != null)
                {
                    m_MemRepr.SetMemory(GetControls());
                }
            }
            catch (Exception _exc)
            {
                Console.WriteLine(_exc.ToString());
            }
        }

        /// <summary>
        /// Get a list of all EditListControl_Types controls
        /// </summary>
        /// <returns></returns>
        public EditListControl_Types[] GetControls()
        {
            List<EditListControl_Types> _list = new List<EditListControl_Types>();

            // Insert buttons are skipped; the editors are returned in the order they appear in the
            // panel.
            foreach(var _cntrl in stackPanel.Children)
            {
                if (_cntrl is EditListControl_Types)
                {
                    _list.Add(_cntrl as EditListControl_Types);
                }
            }

            return _list.ToArray();
        }


        /// <summary>
        /// Drops editors whose data type lies in the range data_string_ASCII to data_string_UTF32 and whose
        /// DataLength is 0; other types are kept whatever their length. Matches are gathered first
        /// and removed afterwards, so Children is not changed during the loop. The insert buttons
        /// are then rebuilt; the memory grid is left as it is.
        /// </summary>
        public void RemoveInvalidControls()
        {
            List<EditListControl_Types> _remove = new List<EditListControl_Types>();

            foreach (var _cntrl in stackPanel.Children)
            {
                if (_cntrl is EditListControl_Types)
                {
                    EditListControl_Types _pr = _cntrl as EditListControl_Types;

                    if(_pr.DataType >= DataTypeEnum.data_string_ASCII && _pr.DataType <= DataTypeEnum.data_string_UTF32)
                    {
                        if(_pr.DataLength == 0)
                        {
                            _remove.Add(_pr);
                        }
                    }
                }
            }

            foreach(EditListControl_Types _pr in _remove)
            {
                stackPanel.Children.Remove(_pr);
            }

            RemoveInsertButtons();
            AddInsertButtons();
        }

        /// <summary>
        /// Add a new emtpy control at specified position
        /// </summary>
        /// <param name="_index"></param>
        public void AddNew(int _index = -1)
        {

            // A negative index, the default, adds nothing. The index counts editors only, so the
            // insert buttons must already be gone. Example: with editors A and B and no buttons,
            // index 1 gives A, new, B.
            if (_index >= 0)
            {

                EditListControl_Types _pl = new EditListControl_Types();

                _pl.ParameterChanged += new EditListControl_Types.ParameterChangedEventHandler(EditListControl_Types_ParameterChanged);
                _pl.ControlRemoved += new EditListControl_Types.ControlRemovedEventHandler(EditListControl_Types_ControlRemoved);

                stackPanel.Children.Insert(_index, _pl);

                // The buttons were removed before this call, so they are rebuilt for the new
                // editor count.
                AddInsertButtons();

                // Asks any surrounding scroll viewer to show the new empty editor.
                _pl.BringIntoView();

                // Status changed --> update displayed memory

                EditListControl_Types_ParameterChanged(this);
            }
        }

        /// <summary>
        /// A control has been removed from the display
        /// </summary>
        /// <param name="sender"></param>
        private void EditListControl_Types_ControlRemoved(object sender)
        {
            // Remove all insert buttons and reset them --> other index after list manipulation
            RemoveInsertButtons();

            // Rebuilding restores one button before each remaining editor and one at the end.
            AddInsertButtons();

            // Status changed --> update displayed memory

            EditListControl_Types_ParameterChanged(this);
        }

        /// <summary>
        /// Returns the index of the pressed button and removes all InsertButton
        /// </summary>
        /// <param name="_clicked"></param>
        /// <returns></returns>
        private int RemoveInsertButtons(InsertButton _clicked = null)
        {
            // Buttons are collected first, in panel order, so a button's position in this list
            // equals the gap it marks: button k sits just before editor k, and the last button
            // sits after all editors.
            List<InsertButton> toRemove = new List<InsertButton>();

            foreach (var _cntrl in stackPanel.Children)
            {
                // Remove all other InsertButtons
                if (_cntrl is InsertButton)
                {
                    toRemove.Add(_cntrl as InsertButton);
                }
            }

            int _index = -1;

            // Only determine index if clicked != null
            if (_clicked != null)
            {
                // Example: editors A and B put buttons at children 0, 2 and 4; a click on the one
                // at child 2 yields 1, the gap between A and B. Returns -1 when no button is given
                // or it is not in the panel.
                _index = toRemove.IndexOf(_clicked);
            }

            // Remove the InsertButtons
            foreach (InsertButton _cntrl in toRemove)
            {
                stackPanel.Children.Remove(_cntrl);
            }

            return _index;
        }

        /// <summary>
        /// Assumes the children are editors only. Counting down, a button inserted at index x lands
        /// just before editor x and shifts only editors already handled. Example: A, B becomes
        /// button, A, button, B, and then the trailing button is appended.
        /// </summary>
        private void AddInsertButtons()
        {
            for (int x = GetControls().Length - 1; x >= 0; x--)
            {
                InsertButton _ib = new InsertButton();

                _ib.InsertButtonPressed += _ib_InsertButtonPressed;

                stackPanel.Children.Insert(x, _ib);
            }

            InsertButton _ib2 = new InsertButton();

            _ib2.InsertButtonPressed += _ib_InsertButtonPressed;

            stackPanel.Children.Add(_ib2);
        }

        /// <summary>
        /// Insert a new empty EditListControl at the position of the pressed InsertButton.
        /// Afterwards, insert new InsertButtons
        /// </summary>
        /// <param name="sender"></param>
        private void _ib_InsertButtonPressed(object sender)
        {
            // The clicked button's gap index is taken while all buttons are removed; AddNew then
            // inserts the editor there and rebuilds the buttons.
            AddNew(RemoveInsertButtons(sender as InsertButton));
        }
    }
}
