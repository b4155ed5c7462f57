// Stand-in for the host grid's cell control: the plain WPF control that shows one cell of a
// GridControl (its value as text, or a check box, shown again when its record changes), and the
// editor over it while it edits. A click on the shown value lands on the control itself, as the
// module's mouse handlers read it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// The control showing one cell.
    /// </summary>
    public class GridControlCell : ContentControl
    {
        /// <summary>
        /// The grid showing the cell; null for a control outside a grid.
        /// </summary>
        internal GridControl Grid { get; set; }

        /// <summary>
        /// Whether the editor shown is the grid's own text box or combo box, whose text or choice
        /// the grid writes on commit (an editor a handler gave writes the cell itself).
        /// </summary>
        internal bool HasOwnEditor { get; set; }

        /// <summary>
        /// Whether the cell is being edited.
        /// </summary>
        public bool IsInEditMode { get; internal set; }

        /// <summary>
        /// Starts editing unless the cell is read-only; true when editing.
        /// </summary>
        public bool BeginEditModeIfPossible(bool selectAll)
        {
            return IsInEditMode || (Grid != null && Grid.BeginCellEdit(this));
        }

        /// <summary>
        /// Ends editing, keeping or dropping the edit; true when editing ended.
        /// </summary>
        public bool EndEditModeIfPossible(bool commitChange)
        {
            return !IsInEditMode || (Grid != null && Grid.EndCellEdit(commitChange));
        }

        /// <summary>
        /// The data cell the control shows.
        /// </summary>
        public IDataCell Cell { get; set; }

        /// <summary>
        /// The row of the cell shown.
        /// </summary>
        public DataRow Row
        {
            get { return Cell == null ? null : Cell.Row; }
        }

        /// <summary>
        /// The value of the cell shown; null without one.
        /// </summary>
        public object Value
        {
            get { return Cell == null ? null : Cell.Value; }
        }

        /// <summary>
        /// The choices the cell offers; null when it takes free input.
        /// </summary>
        public System.Collections.IEnumerable ItemsSource
        {
            get { return Cell == null ? null : Cell.ItemsSource; }
        }

        /// <summary>
        /// The column of the cell shown, or null.
        /// </summary>
        public DataColumn Column
        {
            get { return Cell == null ? null : Cell.Column; }
        }

        /// <summary>
        /// Shows the cell's value: a check box for a check box cell (a click writes its state
        /// through the grid), else the value as text.
        /// </summary>
        internal void ShowValue()
        {
            if (Cell != null && Grid != null && GridControl.IsCheckBoxCell(Cell))
            {
                CheckBox box = new CheckBox { IsChecked = Cell.Value as bool?, IsEnabled = !GridControl.IsReadOnlyCell(Cell), HorizontalAlignment = HorizontalAlignment.Center };
                box.Click += (sender, e) =>
                {
                    if (!Grid.WriteEditedValue(Cell, box.IsChecked == true))
                    {
                        box.IsChecked = Cell.Value as bool?;
                    }
                };
                Content = box;
            }
            else
            {
                Content = new TextBlock { Text = Cell == null ? string.Empty : Cell.ValueAsString, IsHitTestVisible = false, Margin = new Thickness(2, 0, 2, 0) };
            }
        }

        /// <summary>
        /// While the control is shown, a change the record of its cell raises, or a change of a
        /// VALVARIADataRecord's DataColumns, shows the cell's value again, unless the cell is being
        /// edited.
        /// </summary>
        internal void FollowRecord(System.ComponentModel.INotifyPropertyChanged record)
        {
            System.ComponentModel.PropertyChangedEventHandler changed = (sender, e) => Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!IsInEditMode)
                {
                    ShowValue();
                }
            }));
            System.Collections.Specialized.NotifyCollectionChangedEventHandler columnsChanged = (sender, e) => changed(sender, null);
            UI.Infrastructure.VALVARIADataRecord dataRecord = record as UI.Infrastructure.VALVARIADataRecord;
            UI.Infrastructure.VALVARIADataColumnCollection columns = null;
            Loaded += (sender, e) =>
            {
                record.PropertyChanged += changed;
                if (dataRecord != null)
                {
                    columns = dataRecord.DataColumns;
                    columns.CollectionChanged += columnsChanged;
                }
            };
            Unloaded += (sender, e) =>
            {
                record.PropertyChanged -= changed;
                if (columns != null)
                {
                    columns.CollectionChanged -= columnsChanged;
                }
            };
        }

        /// <summary>
        /// The cell control itself is hit anywhere within it, so that mouse events name it as
        /// their original source.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            return new Rect(RenderSize).Contains(hitTestParameters.HitPoint) ? new PointHitTestResult(this, hitTestParameters.HitPoint) : null;
        }
    }
}
