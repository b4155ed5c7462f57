// Stand-in for the host's unit editor shown over a grid cell: a plain WPF combo box of the units
// of the cell's property dimension; choosing one makes it the unit of the tag's parameter and, in
// a Unit column, writes it into the cell through the grid's validation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Edits the unit of a cell's property.
    /// </summary>
    public class VALVARIAUnitControl : ComboBox, IValvariaCompositeControl
    {
        private VALVARIADataTag _tag;

        /// <summary>
        /// The property groups the units are looked up in.
        /// </summary>
        public IEnumerable<IValvariaPropertyGroup> GroupList { get; set; }

        /// <summary>
        /// The cell the editor is shown over; null when none.
        /// </summary>
        public GridControlCell AdorningCell { get; set; }

        /// <summary>
        /// What takes the unit chosen for the cell; null when the cell itself takes it.
        /// </summary>
        public object DataHandler { get; set; }

        /// <summary>
        /// Raised when the editor closes.
        /// </summary>
        public event EventHandler<VALVARIAHideControlEventArgs> HideControl;

        /// <summary>
        /// Lists the units of the tag's unit table dimension for the tag's property; null clears
        /// the list.
        /// </summary>
        public void InitializeControl(VALVARIADataTag tag)
        {
            _tag = tag;
            Items.Clear();
            if (tag == null || tag.UnitTable == null || tag.PropertyInstance == null || string.IsNullOrEmpty(tag.PropertyInstance.UnitDimensionName))
            {
                return;
            }
            IValvariaUnitDimension dimension = tag.UnitTable.FindDimension(tag.PropertyInstance.UnitDimensionName);
            if (dimension == null)
            {
                return;
            }
            foreach (IValvariaUnitValue unit in dimension.Values)
            {
                Items.Add(unit.Name);
            }
        }

        /// <summary>
        /// Whether there is a cell and a choice of units to show.
        /// </summary>
        public bool CanShow()
        {
            return AdorningCell != null && _tag != null && Items.Count > 0;
        }

        /// <summary>
        /// A unit picked from the open list becomes the unit of the tag's parameter and, in a
        /// cell of a Unit column, the cell's value through the grid's validation; the editor then
        /// closes, keeping the change when it was taken.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            string name = SelectedItem as string;
            if (!IsDropDownOpen || name == null || _tag == null || AdorningCell == null || AdorningCell.Cell == null)
            {
                return;
            }
            if (_tag.PropertyParameter == null)
            {
                _tag.PropertyParameter = new VALVARIAPropertyParameter();
            }
            string oldUnit = _tag.PropertyParameter.UnitValue;
            _tag.PropertyParameter.UnitValue = name;
            bool written = !AdorningCell.IsCellType(VALVARIADataColumnType.Unit) || (AdorningCell.Grid != null && AdorningCell.Grid.WriteEditedValue(AdorningCell.Cell, name));
            if (!written)
            {
                _tag.PropertyParameter.UnitValue = oldUnit;
            }
            Hide(written);
        }

        /// <summary>
        /// Closes the editor, keeping or dropping the change.
        /// </summary>
        public void Hide(bool commitChange)
        {
            EventHandler<VALVARIAHideControlEventArgs> handler = HideControl;
            if (handler != null)
            {
                handler(this, new VALVARIAHideControlEventArgs { AdorningCell = AdorningCell, isCommitChange = commitChange });
            }
        }
    }
}
