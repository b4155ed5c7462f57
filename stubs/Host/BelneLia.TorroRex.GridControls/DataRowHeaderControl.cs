// Stand-in for the host grid's DataRowHeaderControl: the header at the left of a grid row, whose
// DataContext is the row (a BindingDataRow for bound grids). Mouse handlers find it as the
// OriginalSource of a click on a row header.
using System.Windows.Controls;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// The header of a grid row.
    /// </summary>
    public class DataRowHeaderControl : Control
    {
    }
}
