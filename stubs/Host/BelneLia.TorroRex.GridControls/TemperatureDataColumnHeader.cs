// Stand-in for the host grid's header of a cut column: a plain WPF control showing the cut's name
// and its lower and upper temperatures in a unit, read from the column's tag.
using System.Windows.Controls;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// The header of a cut column: name, lower and upper temperature.
    /// </summary>
    public class TemperatureDataColumnHeader : UserControl
    {
        private readonly TextBlock _text = new TextBlock();

        /// <summary>
        /// An empty header.
        /// </summary>
        public TemperatureDataColumnHeader()
        {
            Content = _text;
        }

        /// <summary>
        /// The column whose cut the header shows.
        /// </summary>
        public DataColumn Column { get; set; }

        /// <summary>
        /// Whether a temperature is being typed into the header.
        /// </summary>
        public bool IsInEditMode { get; private set; }

        /// <summary>
        /// Shows the cut's name and temperatures in that unit.
        /// </summary>
        public void UpdateData(BelneLia.TorroRex.Infrastructure.IValvariaUnitValue unit)
        {
            BelneLia.TorroRex.Utility.VALVARIADataTag tag = Column == null ? null : Column.Tag as BelneLia.TorroRex.Utility.VALVARIADataTag;
            if (tag == null || tag.CutDescription == null)
            {
                return;
            }
            string lower = tag.CutDescription.LowerTemperature.VType == BelneLia.TorroRex.Infrastructure.VALVARIATemperature.ValueType.Invalid ? string.Empty : tag.CutDescription.LowerTemperature.GetValueInUnits(unit).ToString();
            string upper = tag.CutDescription.UpperTemperature.VType == BelneLia.TorroRex.Infrastructure.VALVARIATemperature.ValueType.Invalid ? string.Empty : tag.CutDescription.UpperTemperature.GetValueInUnits(unit).ToString();
            _text.Text = tag.CutDescription.Name + System.Environment.NewLine + lower + System.Environment.NewLine + upper;
        }

        /// <summary>
        /// Ends typing into the header.
        /// </summary>
        public void EndEditMode()
        {
            IsInEditMode = false;
        }

        /// <summary>
        /// Lets go of the column before the grid closes.
        /// </summary>
        public void Closing()
        {
            EndEditMode();
            Column = null;
        }
    }
}
