// Stand-in for the host's helpers of grid cells: what a cell shows, read from its row's record
// tag and its column's tag (both VALVARIADataTag).
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Helpers of grid cells.
    /// </summary>
    public static class VALVARIAGridCellHelp
    {
        /// <summary>
        /// The tag of the cell's row record; null when there is none.
        /// </summary>
        public static VALVARIADataTag GetCellDataContext(this GridControlCell cell)
        {
            if (cell == null || cell.Cell == null)
            {
                return null;
            }
            BindingDataRow row = cell.Cell.Row as BindingDataRow;
            VALVARIADataRecord record = row == null ? null : row.DataItem as VALVARIADataRecord;
            return record == null ? null : record.Tag as VALVARIADataTag;
        }

        /// <summary>
        /// Whether the cell is of that kind: its column's tag or its row's tag is of that kind, or
        /// the kind is Frozen and its column is frozen.
        /// </summary>
        public static bool IsCellType(this GridControlCell cell, VALVARIADataColumnType type)
        {
            if (cell == null || cell.Cell == null)
            {
                return false;
            }
            DataColumn column = cell.Cell.Column;
            if (type == VALVARIADataColumnType.Frozen && column != null && column.IsFrozen)
            {
                return true;
            }
            VALVARIADataTag columnTag = column == null ? null : column.Tag as VALVARIADataTag;
            if (columnTag != null && columnTag.DataType == type)
            {
                return true;
            }
            VALVARIADataTag rowTag = GetCellDataContext(cell);
            return rowTag != null && rowTag.DataType == type;
        }

        /// <summary>
        /// The column's tag, or null when it is no VALVARIADataTag.
        /// </summary>
        public static VALVARIADataTag GetTagFromColumn(DataColumn column)
        {
            return column == null ? null : column.Tag as VALVARIADataTag;
        }

        /// <summary>
        /// Whether the tag's parameter names the instance's method (no method on both sides counts
        /// as the same).
        /// </summary>
        public static bool IsSameMethod(VALVARIADataTag tag, BelneLia.TorroRex.Infrastructure.IValvariaPropertyInstance instance)
        {
            string tagMethod = tag == null || tag.PropertyParameter == null ? null : tag.PropertyParameter.Method;
            string instanceMethod = instance == null ? null : instance.Method;
            return string.Equals(string.IsNullOrEmpty(tagMethod) ? null : tagMethod, string.IsNullOrEmpty(instanceMethod) ? null : instanceMethod);
        }

        /// <summary>
        /// The tag of the cell's row record; null when there is none.
        /// </summary>
        public static VALVARIADataTag GetTagFromRow(IDataCell cell)
        {
            BindingDataRow row = cell == null ? null : cell.Row as BindingDataRow;
            VALVARIADataRecord record = row == null ? null : row.DataItem as VALVARIADataRecord;
            return record == null ? null : record.Tag as VALVARIADataTag;
        }

        /// <summary>
        /// The tag of the shown cell's row record; null when there is none.
        /// </summary>
        public static VALVARIADataTag GetTagFromRow(GridControlCell cell)
        {
            return cell == null ? null : GetTagFromRow(cell.Cell);
        }

        /// <summary>
        /// Whether the cell's row is of that kind: its row record's tag is.
        /// </summary>
        public static bool IsCellRowType(IDataCell cell, VALVARIADataColumnType type)
        {
            VALVARIADataTag rowTag = GetTagFromRow(cell);
            return rowTag != null && rowTag.DataType == type;
        }

        /// <summary>
        /// Whether the shown cell's row is of that kind.
        /// </summary>
        public static bool IsCellRowType(GridControlCell cell, VALVARIADataColumnType type)
        {
            return cell != null && IsCellRowType(cell.Cell, type);
        }

        /// <summary>
        /// Whether the cell is of that kind: its column's tag or its row's tag is of that kind, or
        /// the kind is Frozen and its column is frozen.
        /// </summary>
        public static bool IsCellType(IDataCell cell, VALVARIADataColumnType type)
        {
            if (cell == null)
            {
                return false;
            }
            DataColumn column = cell.Column;
            if (type == VALVARIADataColumnType.Frozen && column != null && column.IsFrozen)
            {
                return true;
            }
            VALVARIADataTag columnTag = column == null ? null : column.Tag as VALVARIADataTag;
            if (columnTag != null && columnTag.DataType == type)
            {
                return true;
            }
            VALVARIADataTag rowTag = GetTagFromRow(cell);
            return rowTag != null && rowTag.DataType == type;
        }
    }
}
