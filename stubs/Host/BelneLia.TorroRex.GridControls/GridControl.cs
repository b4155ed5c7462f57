// Stand-in for the host's grid control: a plain WPF control holding the table it shows, its
// selection and display settings, and raising the events the module's editors handle.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BelneLia.TorroRex.GridControls.EventArgs;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// A grid showing a data table.
    /// </summary>
    public class GridControl : Control
    {
        /// <summary>
        /// The table the grid shows.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(DataTable), typeof(GridControl),
                new PropertyMetadata(null, OnDataSourcePropertyChanged));

        private readonly List<IDataCell> _selectedCells = new List<IDataCell>();

        /// <summary>
        /// Raised when the grid is given another table.
        /// </summary>
        public event System.EventHandler<DataSourceChangedEventArgs> DataSourceChanged;

        /// <summary>
        /// Raised to check a value entered in a cell; handlers set the event's Result.
        /// </summary>
        public event System.EventHandler<CellValueValidateEventArgs> GridCellValidation;

        /// <summary>
        /// The table the grid shows.
        /// </summary>
        public DataTable DataSource
        {
            get { return (DataTable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Whether the user may filter the rows.
        /// </summary>
        public bool AllowRecordFiltering { get; set; }

        /// <summary>
        /// Which headers (row, column) are shown.
        /// </summary>
        public DataGridHeadersVisibility HeadersVisibility { get; set; }

        /// <summary>
        /// The background of every other row.
        /// </summary>
        public Brush AlternatingRowBackground { get; set; }

        /// <summary>
        /// Whether vertical scrolling redraws only when the thumb is released.
        /// </summary>
        public bool IsVerticalScrollDeferred { get; set; }

        /// <summary>
        /// Whether horizontal scrolling redraws only when the thumb is released.
        /// </summary>
        public bool IsHorizontalScrollDeferred { get; set; }

        /// <summary>
        /// The cells selected, in the order they were selected.
        /// </summary>
        public IList<IDataCell> SelectedCells
        {
            get { return _selectedCells; }
        }

        private static void OnDataSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridControl grid = (GridControl)d;
            System.EventHandler<DataSourceChangedEventArgs> handler = grid.DataSourceChanged;
            if (handler != null)
            {
                handler(grid, new DataSourceChangedEventArgs());
            }
        }
    }
}
