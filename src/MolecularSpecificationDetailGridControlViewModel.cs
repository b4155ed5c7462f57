using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The molecular distribution details of the assay's classes: a title row per class followed
    /// by its distributions (structure, function, constant, parameters and class averages). Edits
    /// write through to the distributions and raise the input-changed event.
    /// </summary>
    public class MolecularSpecificationDetailGridControlViewModel : TabPartGridControlViewModelBasis
    {
        /// <summary>
        /// The rows, in display order; the grid's ItemsSource.
        /// </summary>
        public ObservableCollection<MCMolDistCellValue> RawData = new ObservableCollection<MCMolDistCellValue>();

        /// <summary>
        /// Creates the view model; its Type names it for its siblings' CanBuildData.
        /// </summary>
        public MolecularSpecificationDetailGridControlViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            Type = "MolecularSpecificationDetailGridControlViewModel";
        }

        /// <summary>
        /// Rebuilds the rows and the table; handlers are taken off the old rows first, so the
        /// rebuild raises no input change.
        /// </summary>
        public override void BuildData()
        {
            foreach (MCMolDistCellValue row in RawData)
            {
                row.PropertyChanged -= Row_PropertyChanged;
            }
            RawData.Clear();
            if (Assay == null || Assay.MolChar == null)
            {
                Table = null;
                return;
            }
            IValvariaUnitSet unitSet = null;
            IValvariaUnitTable unitTable = UnityContainer != null ? UnityContainer.Resolve<IValvariaUnitTable>() : null;
            if (unitTable != null)
            {
                unitSet = unitTable.SISet;
            }
            foreach (string className in Assay.MolChar.ListMolDistribution.Where(d => d != null).Select(d => d.BelongToClass).Distinct().ToList())
            {
                RawData.Add(new MCMolDistCellValueTitle(className));
                foreach (IValvariaAssayMCMolDist dist in Assay.MolChar.ListMolDistribution.Where(d => d != null && d.BelongToClass == className))
                {
                    MCMolDistCellValue row = new MCMolDistCellValue(dist) { UnitSet = unitSet };
                    row.InitializeExtraProperties(Assay);
                    RawData.Add(row);
                }
            }
            foreach (MCMolDistCellValue row in RawData)
            {
                row.PropertyChanged += Row_PropertyChanged;
            }
            BindingDataTable table = new BindingDataTable(CreateBindingFields());
            table.ItemsSource = RawData;
            Table = table;
            base.BuildData();
        }

        private void Row_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseInputChangedEvent(null);
        }

        /// <summary>
        /// Class, structure, function, constant, the two parameter values and the averages.
        /// </summary>
        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            columns.Add(new BindingDataColumn(nameof(MCMolDistCellValue.BelongToClass)) { Header = "Class", DefaultDataType = DataRow.StringType, IsReadOnly = true });
            columns.Add(new BindingDataColumn(nameof(MCMolDistCellValue.StructureName)) { Header = "Structure", DefaultDataType = DataRow.StringType, IsReadOnly = true });
            columns.Add(new BindingDataColumn(nameof(MCMolDistCellValue.FunctionType)) { Header = "Function", DefaultDataType = DataRow.StringType });
            columns.Add(new BindingDataColumn(nameof(MCMolDistCellValue.MCConstant)) { Header = "Constant", DefaultDataType = DataRow.DoubleType });
            columns.Add(new BindingDataColumn(nameof(MCMolDistCellValue.Parameter1) + "." + nameof(MCParamBaseCellValue.MCParamValue)) { Header = "Beta", DefaultDataType = DataRow.DoubleType });
            columns.Add(new BindingDataColumn(nameof(MCMolDistCellValue.Parameter2) + "." + nameof(MCParamBaseCellValue.MCParamValue)) { Header = "Alpha", DefaultDataType = DataRow.DoubleType });
            columns.Add(new BindingDataColumn(nameof(MCMolDistCellValue.AvgCN)) { Header = "Avg Carbon Number", DefaultDataType = DataRow.DoubleType, IsReadOnly = true });
            columns.Add(new BindingDataColumn(nameof(MCMolDistCellValue.AvgCBP)) { Header = "Avg TB", DefaultDataType = DataRow.DoubleType, IsReadOnly = true });
            columns.Add(new BindingDataColumn(nameof(MCMolDistCellValue.AvgDensity)) { Header = "Avg density", DefaultDataType = DataRow.DoubleType, IsReadOnly = true });
            return columns;
        }
    }
}
