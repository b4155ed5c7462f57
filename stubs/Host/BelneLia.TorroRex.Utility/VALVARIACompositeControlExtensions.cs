// Stand-in for the host's forms of the editors' and cells' helpers that take a loosely typed
// argument: the tag given as an object, a cell given as an IDataCell.
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Helpers taking loosely typed arguments.
    /// </summary>
    public static class VALVARIACompositeControlExtensions
    {
        /// <summary>
        /// Sets the editor up for the tag; anything that is no VALVARIADataTag resets it.
        /// </summary>
        public static void InitializeControl(this IValvariaCompositeControl control, object tag)
        {
            control.InitializeControl(tag as VALVARIADataTag);
        }

        /// <summary>
        /// Whether the cell is of that kind: its column's tag or its row's record tag is of that
        /// kind, or the kind is Frozen and its column is frozen.
        /// </summary>
        public static bool IsCellType(this IDataCell cell, VALVARIADataColumnType type)
        {
            return VALVARIAGridCellHelp.IsCellType(cell, type);
        }
    }
}
