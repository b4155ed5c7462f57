// Stand-in for the host grid's request for an editor over a cell: a plain holder of what callers
// set and read.
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The cell that asks for an editor, and the editor the handler gives it.
    /// </summary>
    public class RequestAdorningEditorRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The cell that asks for an editor.
        /// </summary>
        public GridControlCell AdornedCell { get; set; }

        /// <summary>
        /// The editor to show over the cell; null shows none.
        /// </summary>
        public Control AdorningEditor { get; set; }
    }
}
