using System;
using System.Collections.Generic;
using System.ComponentModel;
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
    /// The heavy streams editor's view model: the back-blend assay's heavy stream as a
    /// distillation grid, a column per cut. Header rows: curve type 0, basis 1, units 2 and the
    /// distillation header 3; then a row per shown percent and the property rows. Edits go
    /// through the stream grid's dispatcher into the heavy stream (DistillationTable).
    /// </summary>
    public class HeavyStreamsViewModel : LightAndHeavyStreamViewModel
    {
        /// <summary>
        /// The heavy stream shown, kept until the assay is set again.
        /// </summary>
        protected IValvariaPropertiesForCutsTable _DistillationTable = null;

        /// <summary>
        /// A heavy streams view model, resolved as "HeavyStreamsViewModel".
        /// </summary>
        public HeavyStreamsViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            Type = "HeavyStreamsViewModel";
            // This grid has no stream type row.
            _streamTypeRowOffset = -1;
            _curveTypeRowOffset = 0;
            _basisTypeRowOffset = 1;
            _unitRowOffset = 2;
            _distillationRowOffset = 3;
        }

        #region Tables

        /// <summary>
        /// The back-blend assay's heavy stream as entered; null unless the grandparent's data
        /// object is a back-blend assay.
        /// </summary>
        public virtual IValvariaPropertiesForCutsTable DistillationTable
        {
            get
            {
                if (_DistillationTable == null && BackBlendAssay != null)
                    _DistillationTable = BackBlendAssay.BackBlend.HeavyStreamRaw;
                return _DistillationTable;
            }
        }

        /// <summary>
        /// The stream the grid's edits go to: the distillation table.
        /// </summary>
        public override IValvariaPropertiesForCutsTable HeavyStreamTable
        {
            get { return DistillationTable; }
        }

        /// <summary>
        /// The row of the basis in the grid.
        /// </summary>
        protected int BasisRowIndex
        {
            get { return _basisTypeRowOffset; }
        }

        /// <summary>
        /// The heavy stream's cuts.
        /// </summary>
        protected override List<IValvariaCutDescription> GetGridCuts()
        {
            return DistillationTable == null ? new List<IValvariaCutDescription>() : DistillationTable.Cuts.Cuts.ToList();
        }

        protected override VALVARIADataColumnType NameColumnType { get { return VALVARIADataColumnType.Property; } }
        protected override VALVARIADataColumnType CutColumnType { get { return VALVARIADataColumnType.Cut; } }
        protected override VALVARIADataColumnType AddColumnType { get { return VALVARIADataColumnType.Blank; } }

        #endregion

        #region Grid

        /// <summary>
        /// The grid's columns: the row labels, a column per cut and the column that adds one.
        /// </summary>
        public virtual IEnumerable<BindingDataColumn> CreateBindingFields(IValvariaAssay assay)
        {
            List<BindingDataColumn> columns = CreateGridColumns(GetGridCuts());
            foreach (BindingDataColumn column in columns)
                column.PropertyChanged += Column_PropertyChanged;
            return columns;
        }

        /// <summary>
        /// The heavy stream's grid: curve type, basis and unit of each cut, the distillation
        /// points at each shown percent, then the property rows.
        /// </summary>
        public override DataTable BuildBindingData()
        {
            BindingDataTable table = new BindingDataTable(CreateBindingFields(Assay));
            RawData.Clear();
            List<IValvariaCutDescription> cuts = GetGridCuts();
            Dictionary<int, string> basis = new Dictionary<int, string>();
            Dictionary<int, string> curves = new Dictionary<int, string>();
            ResetBasisAndCurvyType(GetDistillationPropInstanceList(), basis, curves);
            if (_AddedDistYieldDic.Count == 0)
                AddDefaultYield();
            IValvariaUnitValue temperatureUnit = GetLUTempUnit();

            AddHeaderRow(VALVARIABasicScreensResource.TextCurveType, cuts, c => curves[cuts.IndexOf(c)]);
            AddHeaderRow(VALVARIABasicScreensResource.TextBasis, cuts, c => basis[cuts.IndexOf(c)]);
            AddHeaderRow(VALVARIABasicScreensResource.TextUnits, cuts, c => temperatureUnit == null ? string.Empty : temperatureUnit.Name);
            AddHeaderRow(VALVARIABasicScreensResource.TextDistillationPercent, cuts, c => null).Tag =
                new VALVARIADataTag() { DataType = VALVARIADataColumnType.DistillationYield };
            AddDistillationRows(cuts, temperatureUnit);
            AddPropertyRows(cuts, GetCurrentUnitSet(), false);

            table.ItemsSource = RawData.DataRecords;
            for (int column = 1; column <= cuts.Count; column++)
            {
                UpdateFontStyleCutColHeader(table.Columns[column]);
                for (int row = _distillationRowOffset + 1; row < table.Rows.Count; row++)
                    UpdateFontStyleCutDataCell(table.Rows[row][column]);
            }
            for (int row = _distillationRowOffset + 1; row < _distillationRowOffset + 1 + _AddedDistYieldDic.Count; row++)
                UpdateFontStyleYieldCell(table.Rows[row][0]);
            return table;
        }

        /// <summary>
        /// A cut's header shows that the user may change it.
        /// </summary>
        protected virtual void UpdateFontStyleCutColHeader(DataColumn col)
        {
            DataColumnHeaderControl header = col.GetHeaderControl();
            if (header != null)
                VALVARIAUtility.SetUserModifiableFontStyle(header);
        }

        /// <summary>
        /// A cut's value shows that the user may change it.
        /// </summary>
        protected virtual void UpdateFontStyleCutDataCell(IDataCell iDataCell)
        {
            if (iDataCell != null)
                VALVARIAUtility.SetUserModifiableFontStyle(iDataCell);
        }

        /// <summary>
        /// A default percent shows in the program's style, a typed one in the user's.
        /// </summary>
        protected virtual void UpdateFontStyleYieldCell(IDataCell iDataCell)
        {
            if (iDataCell == null)
                return;
            double percent;
            if (iDataCell.Value != null && double.TryParse(iDataCell.Value.ToString(), out percent) && VALVARIADistillationViewModel.DefaultYieldList.Any(d => Math.Abs(d - percent) <= VALVARIAPreDefineValue.TOL))
                VALVARIAUtility.SetApplicationDefaultFontStyle(iDataCell);
            else
                VALVARIAUtility.SetUserModifiableFontStyle(iDataCell);
        }

        /// <summary>
        /// Each cut's curve type and basis, as the grid shows them (in colCurves and colBasis by
        /// cut index). A cut without its own takes them from its first distillation point, else
        /// TBP on mass basis, and keeps them.
        /// </summary>
        protected void ResetBasisAndCurvyType(List<IValvariaPropertyInstance> distillPropInstList, Dictionary<int, string> colBasis, Dictionary<int, string> colCurves)
        {
            int index = 0;
            foreach (IValvariaCutDescription cut in GetGridCuts())
            {
                IValvariaPropertyInstance point = distillPropInstList.FirstOrDefault(p => DistillationTable[cut, p] != null);
                if (string.IsNullOrEmpty(cut.CurveType))
                    cut.CurveType = (point != null && !string.IsNullOrEmpty(point.Method)) ? point.Method : CurveType.TBP;
                if (string.IsNullOrEmpty(Basis.BasisToDisplayText(cut.LightBasis)))
                    cut.LightBasis = (point != null && point.Property.Name == "Distillation Vol @ X Pct") ? Basis.Volume : Basis.Mass;
                colCurves[index] = CurveType.CurveTypeToDisplayText(cut.CurveType);
                colBasis[index] = Basis.BasisToDisplayText(cut.LightBasis);
                index++;
            }
        }

        /// <summary>
        /// The heavy stream's distillation points (BuildData's SynchronizeLightAndHeavyStreams has
        /// put their percents among the shown ones).
        /// </summary>
        public virtual List<IValvariaPropertyInstance> GetDistillationPropInstanceList()
        {
            return GetDistillationInstances();
        }

        /// <summary>
        /// The value of the heavy stream's instance at the cut, or null.
        /// </summary>
        protected double? GetDoubleValue(IValvariaPropertyInstance pi, IValvariaCutDescription cut)
        {
            return GetDoubleValue(DistillationTable, pi, cut);
        }

        #endregion

        #region Yields

        /// <summary>
        /// Shows a typed percent: in place of the blank row it was typed in (oldValue, its key),
        /// else among the others. Text that is no percent from 0 to 100 is ignored.
        /// </summary>
        public virtual void InsertNewDistillationYield(string sYield, string oldValue)
        {
            double percent;
            if (string.IsNullOrEmpty(sYield) || !double.TryParse(sYield.Replace("%", "").Trim(), out percent) || percent < 0 || percent > 100)
                return;
            if (!string.IsNullOrEmpty(oldValue) && _AddedDistYieldDic.ContainsKey(oldValue))
                _AddedDistYieldDic.Remove(oldValue);
            InsertYield(percent);
            BuildData();
            PublishChangeEvent();
        }

        /// <summary>
        /// Whether every cut of the heavy stream has a name, so that cuts can be added.
        /// </summary>
        public bool CheckNullValueForDistillationCuts()
        {
            if (DistillationTable == null)
                return false;
            return DistillationTable.Cuts.Cuts.All(c => !string.IsNullOrEmpty(c.Name));
        }

        /// <summary>
        /// A percent typed in the label of the grid's end row is shown.
        /// </summary>
        public void EndRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            if (record == null || VALVARIAUtility.GetDataIndexFromString(e.PropertyName) != 0)
                return;
            record.PropertyChanged -= EndRow_PropertyChanged;
            InsertNewDistillationYield(record.DataColumns[0] == null ? string.Empty : record.DataColumns[0].ToString(), string.Empty);
        }

        /// <summary>
        /// A percent typed in a blank row takes that row's place.
        /// </summary>
        public virtual void Blankrow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            VALVARIADataTag tag = record == null ? null : record.Tag as VALVARIADataTag;
            if (tag == null || VALVARIAUtility.GetDataIndexFromString(e.PropertyName) != 0)
                return;
            record.PropertyChanged -= Blankrow_PropertyChanged;
            InsertNewDistillationYield(record.DataColumns[0] == null ? string.Empty : record.DataColumns[0].ToString(),
                tag.CustomizedObject == null ? string.Empty : tag.CustomizedObject.ToString());
        }

        /// <summary>
        /// A column's new width is kept for the next rebuild.
        /// </summary>
        public void Column_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DataColumn column = sender as DataColumn;
            if (column == null || Table == null || !string.Equals(e.PropertyName, "Width"))
                return;
            int index = Table.Columns.IndexOf(column);
            if (index < 0)
                return;
            if (ColumnWidthSetting == null)
                ColumnWidthSetting = new Dictionary<int, double>();
            ColumnWidthSetting[index] = column.Width;
        }

        #endregion

        #region Curve type and basis

        /// <summary>
        /// An edit of the curve type row: the cut's points move to the new curve type.
        /// </summary>
        public override void UpdatePropertyInstForCurveTypeChange(int currentRowIndex, int currentColumnIndex, string olduicurvetype)
        {
            UpdatePropertyInstForCurveTypeChange(currentRowIndex, currentColumnIndex);
        }

        /// <summary>
        /// Moves the cut's points from the curve type it had to the one typed.
        /// </summary>
        public virtual void UpdatePropertyInstForCurveTypeChange(int currentRowIndex, int currentColumnIndex)
        {
            VALVARIADataTag tag = Table.Columns[currentColumnIndex].Tag as VALVARIADataTag;
            if (tag == null || tag.CutDescription == null)
                return;
            base.UpdatePropertyInstForCurveTypeChange(currentRowIndex, currentColumnIndex, CurveType.CurveTypeToDisplayText(tag.CutDescription.CurveType));
        }

        /// <summary>
        /// An edit of the basis row: the cut's points move to the new basis.
        /// </summary>
        public override void UpdatePropertyInstForBasisChange(int currentRowIndex, int currentColumnIndex, string olduibasis)
        {
            UpdatePropertyInstForBasisChange(currentRowIndex, currentColumnIndex);
        }

        /// <summary>
        /// Moves the cut's points from the basis it had to the one chosen.
        /// </summary>
        public virtual void UpdatePropertyInstForBasisChange(int currentRowIndex, int currentColumnIndex)
        {
            VALVARIADataTag tag = Table.Columns[currentColumnIndex].Tag as VALVARIADataTag;
            if (tag == null || tag.CutDescription == null)
                return;
            base.UpdatePropertyInstForBasisChange(currentRowIndex, currentColumnIndex, Basis.BasisToDisplayText(tag.CutDescription.LightBasis));
        }

        #endregion
    }
}
