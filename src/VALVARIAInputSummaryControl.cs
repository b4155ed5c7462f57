using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The input summary grid of the input screen, which the screen's Flip Grid command turns:
    /// flipped, the grid shows its table transposed (a row per column, a column per row),
    /// read-only; flipped again, it shows the table itself.
    /// </summary>
    public class VALVARIAInputSummaryControl : VALVARIACompositeEditorControl
    {
        #region Private members

        /// <summary>
        /// The transposed copy shown while flipped, else null.
        /// </summary>
        private DataTable _flippedTable = null;

        /// <summary>
        /// The table the grid was given, shown transposed while flipped.
        /// </summary>
        private DataTable _sourceTable = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Watches the grid's table, so a table rebuilt while flipped is shown flipped too.
        /// </summary>
        public VALVARIAInputSummaryControl()
        {
            MainGrid.DataSourceChanged += InputSummary_DataSourceChanged;
        }

        #endregion

        #region Flip

        /// <summary>
        /// Whether the grid shows its table transposed.
        /// </summary>
        public bool IsFlipped
        {
            get { return _flippedTable != null; }
        }

        /// <summary>
        /// Shows the table transposed, or, when already flipped, the table itself again.
        /// </summary>
        public void FilpGrid()
        {
            if (_flippedTable != null)
            {
                DataTable source = _sourceTable;
                _flippedTable = null;
                _sourceTable = null;
                // SetCurrentValue keeps the grid's binding to the view model's table.
                MainGrid.SetCurrentValue(GridControl.DataSourceProperty, source);
                return;
            }
            if (MainGrid.DataSource == null) return;
            _sourceTable = MainGrid.DataSource;
            _flippedTable = Transpose(_sourceTable);
            MainGrid.SetCurrentValue(GridControl.DataSourceProperty, _flippedTable);
        }

        /// <summary>
        /// A table the view model rebuilt while the grid is flipped is shown transposed in turn.
        /// </summary>
        private void InputSummary_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            if (_flippedTable == null || ReferenceEquals(MainGrid.DataSource, _flippedTable)) return;
            _sourceTable = MainGrid.DataSource;
            if (_sourceTable == null)
            {
                _flippedTable = null;
                return;
            }
            _flippedTable = Transpose(_sourceTable);
            MainGrid.SetCurrentValue(GridControl.DataSourceProperty, _flippedTable);
        }

        /// <summary>
        /// A read-only copy of the table turned over: column 0's labels (the property names)
        /// become the column headers, and each other column (a cut) becomes a row headed by its
        /// header, holding that column's values.
        /// </summary>
        public static DataTable Transpose(DataTable source)
        {
            DataTable flipped = new DataTable();
            if (source.Columns.Count == 0) return flipped;
            DataColumn labelColumn = new DataColumn();
            labelColumn.Header = source.Columns[0].Header;
            labelColumn.Width = source.Columns[0].Width;
            labelColumn.IsReadOnly = true;
            flipped.Columns.Add(labelColumn);
            foreach (DataRow sourceRow in source.Rows)
            {
                DataColumn column = new DataColumn();
                column.Header = sourceRow[0].Value;
                column.Width = source.Columns.Count > 1 ? source.Columns[1].Width : source.Columns[0].Width;
                column.IsReadOnly = true;
                flipped.Columns.Add(column);
            }
            for (int j = 1; j < source.Columns.Count; j++)
            {
                DataRow row = new DataRow();
                flipped.Rows.Add(row);
                row[0].Value = source.Columns[j].Header;
                row[0].IsReadOnly = true;
                for (int i = 0; i < source.Rows.Count; i++)
                {
                    row[i + 1].Value = source.Rows[i][j].Value;
                    row[i + 1].IsReadOnly = true;
                }
            }
            return flipped;
        }

        #endregion
    }
}
