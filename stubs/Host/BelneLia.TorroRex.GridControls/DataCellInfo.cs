// Stand-in for the host grid's DataCellInfo: a selected or current cell of a grid, its row,
// column and data. Here it is a cell itself (its Data is the cell), so readers that take it as an
// IDataCell work too.
namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// A cell of a grid as the grid's selection and current cell give it.
    /// </summary>
    public class DataCellInfo : DataCell
    {
        /// <summary>
        /// The cell of <paramref name="row"/> and <paramref name="column"/> (both null for no cell).
        /// </summary>
        public DataCellInfo(DataRow row, DataColumn column)
            : base(row, column, null, null)
        {
        }

        /// <summary>
        /// The cell of the row and column in the grid's table; the info itself when it has no
        /// row or column.
        /// </summary>
        public override IDataCell Data
        {
            get { return (Row != null && Column != null) ? Row[Column] : this; }
        }

        /// <summary>
        /// Two infos are equal when they name the same row and column.
        /// </summary>
        public override bool Equals(object obj)
        {
            DataCellInfo other = obj as DataCellInfo;
            return other != null && ReferenceEquals(other.Row, Row) && ReferenceEquals(other.Column, Column);
        }

        /// <summary>
        /// The hash of the row and column.
        /// </summary>
        public override int GetHashCode()
        {
            return (Row == null ? 0 : Row.GetHashCode()) ^ (Column == null ? 0 : Column.GetHashCode());
        }
    }
}
