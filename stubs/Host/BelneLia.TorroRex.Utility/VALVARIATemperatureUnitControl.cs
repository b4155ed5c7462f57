// Stand-in for the host's picker of a temperature unit shown over a grid cell: a plain WPF combo
// box of the unit table's temperature units.
using System;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A picker of the temperature unit of a cell.
    /// </summary>
    public class VALVARIATemperatureUnitControl : ComboBox, IValvariaCompositeControl
    {
        /// <summary>
        /// The cell the picker is shown over.
        /// </summary>
        public GridControlCell AdorningCell { get; set; }

        /// <summary>
        /// Raised when the picker is done.
        /// </summary>
        public event EventHandler<VALVARIAHideControlEventArgs> HideControl;

        /// <summary>
        /// Offers the temperature units of the tag's unit table and selects the cell's unit.
        /// </summary>
        public void InitializeControl(VALVARIADataTag tag)
        {
            Items.Clear();
            if (tag == null || tag.UnitTable == null)
            {
                return;
            }
            BelneLia.TorroRex.Infrastructure.IValvariaUnitDimension dimension = tag.UnitTable.FindDimension("Temperature");
            if (dimension == null)
            {
                return;
            }
            foreach (BelneLia.TorroRex.Infrastructure.IValvariaUnitValue unit in dimension.Values)
            {
                Items.Add(unit.Name);
            }
            if (AdorningCell != null && AdorningCell.Cell != null && AdorningCell.Cell.Value != null)
            {
                SelectedItem = AdorningCell.Cell.Value.ToString();
            }
        }

        /// <summary>
        /// Ends the pick, writing the chosen unit to the cell when committed.
        /// </summary>
        public void Hide(bool commitChange)
        {
            if (commitChange && AdorningCell != null && AdorningCell.Cell != null && SelectedItem != null)
            {
                AdorningCell.Cell.Value = SelectedItem.ToString();
            }
            EventHandler<VALVARIAHideControlEventArgs> handler = HideControl;
            if (handler != null)
            {
                handler(this, new VALVARIAHideControlEventArgs() { AdorningCell = AdorningCell, isCommitChange = commitChange });
            }
        }
    }
}
