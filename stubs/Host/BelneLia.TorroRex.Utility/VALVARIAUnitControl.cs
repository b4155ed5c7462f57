// Stand-in for the host's unit editor shown over a grid cell: a plain WPF combo box of the units
// of the cell's property dimension; choosing one writes it back through the cell.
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
