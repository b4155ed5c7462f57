// Stand-in for the host's interface of the editors a composite editor control shows over a grid
// cell: the members the module calls.
using System;
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// An editor shown over a grid cell.
    /// </summary>
    public interface IValvariaCompositeControl
    {
        /// <summary>
        /// The cell the editor is shown over; null when none.
        /// </summary>
        GridControlCell AdorningCell { get; set; }

        /// <summary>
        /// Sets the editor up for what the cell shows; null clears it.
        /// </summary>
        void InitializeControl(VALVARIADataTag tag);

        /// <summary>
        /// Raised when the editor closes, with whether its change is to be kept.
        /// </summary>
        event EventHandler<VALVARIAHideControlEventArgs> HideControl;
    }
}
