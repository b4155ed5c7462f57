using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The segment grid of the segment dialog: one row per segment of the class, with its
    /// structure, function, constant and parameters; the cells edit the segments directly.
    /// </summary>
    public class MCMolDistSegSettingControl : UserControl
    {
        private readonly DataGrid _grid = new DataGrid();
        private MCMolDistSegSettingViewModel _viewModel;

        /// <summary>
        /// Builds the grid's columns.
        /// </summary>
        public MCMolDistSegSettingControl()
        {
            _grid.AutoGenerateColumns = false;
            _grid.CanUserAddRows = false;
            _grid.CanUserDeleteRows = false;
            _grid.Columns.Add(new DataGridTextColumn() { Header = "Structure", Binding = new Binding("StructureName"), IsReadOnly = true });
            _grid.Columns.Add(new DataGridTextColumn() { Header = "Function", Binding = new Binding("FunctionType") });
            _grid.Columns.Add(new DataGridTextColumn() { Header = "Constant", Binding = new Binding("MCConstant") });
            _grid.Columns.Add(new DataGridTextColumn() { Header = "Beta", Binding = new Binding("Parameter1.MCParamValue") });
            _grid.Columns.Add(new DataGridCheckBoxColumn() { Header = "Regress beta", Binding = new Binding("Parameter1.MCToBeRegressed") });
            _grid.Columns.Add(new DataGridTextColumn() { Header = "Alpha", Binding = new Binding("Parameter2.MCParamValue") });
            _grid.Columns.Add(new DataGridCheckBoxColumn() { Header = "Regress alpha", Binding = new Binding("Parameter2.MCToBeRegressed") });
            Content = _grid;
        }

        /// <summary>
        /// The dialog's view model; its segments fill the grid.
        /// </summary>
        public MCMolDistSegSettingViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                _grid.ItemsSource = value != null ? value.SegmentList : null;
            }
        }
    }
}
