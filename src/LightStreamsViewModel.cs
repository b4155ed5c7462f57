using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The light streams editor's view model: the light stream's cuts as columns, its yields and
    /// components as rows. Edits go through the light and heavy stream view model's dispatcher
    /// into the assay's light stream.
    /// </summary>
    public class LightStreamsViewModel : LightAndHeavyStreamViewModel
    {
        /// <summary>
        /// A light streams view model, resolved as "LightStreamsViewModel".
        /// </summary>
        public LightStreamsViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            Type = "LightStreamsViewModel";
            // This grid has no header rows of curve type, basis, unit or distillation.
            _streamTypeRowOffset = -1;
            _curveTypeRowOffset = -1;
            _basisTypeRowOffset = -1;
            _unitRowOffset = -1;
            _distillationRowOffset = -1;
        }

        /// <summary>
        /// The light stream's own cuts, in its order.
        /// </summary>
        protected override List<IValvariaCutDescription> GetGridCuts()
        {
            List<IValvariaCutDescription> cuts = new List<IValvariaCutDescription>();
            if (LightStreamTable != null)
                cuts.AddRange(LightStreamTable.Cuts.Cuts.Where(IsLightStream));
            return cuts;
        }

        /// <summary>
        /// Column tags of the grid: the names column, a cut column, the add column.
        /// </summary>
        protected override VALVARIADataColumnType NameColumnType { get { return VALVARIADataColumnType.PropertyParameter; } }
        protected override VALVARIADataColumnType CutColumnType { get { return VALVARIADataColumnType.Cut; } }
        protected override VALVARIADataColumnType AddColumnType { get { return VALVARIADataColumnType.TitleBar; } }

        /// <summary>
        /// The light stream's grid: a column per light cut and the column that adds one; the
        /// light stream's yield rows, then its component section.
        /// </summary>
        public override DataTable BuildBindingData()
        {
            RawData.Clear();
            List<IValvariaCutDescription> cuts = GetGridCuts();
            IValvariaUnitSet unitSet = GetCurrentUnitSet();

            List<BindingDataColumn> columns = CreateGridColumns(cuts);

            foreach (IValvariaPropertyInstance instance in LightStreamTable.Properties.PropertyInstances)
            {
                if (instance.Property == null || instance.Property.GroupName != "Yields")
                    continue;
                VALVARIADataRecord record = CreatePropertyRecord(instance, unitSet);
                foreach (IValvariaCutDescription cut in cuts)
                    record.DataColumns.Add(GetDoubleValue(LightStreamTable, instance, cut));
                RawData.DataRecords.Add(record);
            }

            BuildDataByCuts(cuts);

            BindingDataTable table = new BindingDataTable(columns);
            table.ItemsSource = RawData.DataRecords;
            return table;
        }

        /// <summary>
        /// Adds a light cut named as given, with the temperature unit of the light cuts.
        /// </summary>
        public override void AddNewCut(string cutname)
        {
            if (LightStreamTable == null)
                return;
            IValvariaCutDescription last = GetGridCuts().LastOrDefault();
            IValvariaCutDescription cut = LightStreamTable.Cuts.CreateCut();
            cut.Name = cutname;
            cut.StreamType = ValvariaStreamType.valvariaStreamType_Light;
            cut.TemperatureUnit = last == null ? null : last.TemperatureUnit;
            PublishChangeEvent();
            BuildData();
        }

        /// <summary>
        /// The groups of the components the light stream holds, for the component picker.
        /// </summary>
        public List<string> GetComponentGroup()
        {
            return GetDisplayGroup().Select(g => g.ToString()).ToList();
        }

        /// <summary>
        /// Clears the component a rejected entry row had chosen, so the row offers a new choice.
        /// </summary>
        public void RollbackPropertyParamByAddedComponentsDic(VALVARIAPropertyParameter parameter)
        {
            if (parameter == null)
                return;
            parameter.PropertyName = null;
            parameter.Group = null;
            parameter.ParameterValue = null;
        }
    }
}
