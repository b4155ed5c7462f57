// Stand-in for the host grid's header of a label column: a plain WPF control showing the column's
// header and the temperature unit of the cut rows.
using System.Windows.Controls;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// The header of a label column with the temperature unit.
    /// </summary>
    public class TemperatureColumnHeader : UserControl
    {
        private readonly TextBlock _text = new TextBlock();

        /// <summary>
        /// An empty header.
        /// </summary>
        public TemperatureColumnHeader()
        {
            Content = _text;
        }

        /// <summary>
        /// The column the header belongs to.
        /// </summary>
        public DataColumn Column { get; set; }

        /// <summary>
        /// Shows the column's header and the unit.
        /// </summary>
        public void UpdateData(BelneLia.TorroRex.Infrastructure.IValvariaUnitValue unit)
        {
            string header = Column == null || Column.Header == null ? string.Empty : Column.Header.ToString();
            _text.Text = unit == null ? header : header + " (" + unit.Name + ")";
        }

        /// <summary>
        /// Lets go of the column before the grid closes.
        /// </summary>
        public void Closing()
        {
            Column = null;
        }
    }
}
