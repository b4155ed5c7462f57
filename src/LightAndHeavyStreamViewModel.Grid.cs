using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The light and heavy stream grid: its table built from the assay's two back-blend streams,
    /// the dispatcher of the grid's edits, and the edits the grid's commands run (cuts,
    /// distillation percents, blank rows).
    /// </summary>
    public partial class LightAndHeavyStreamViewModel
    {
        #region Grid layout

        private const string MassYieldPropertyName = "Distillation Mass @ X Pct";
        private const string VolumeYieldPropertyName = "Distillation Vol @ X Pct";

        /// <summary>
        /// Keys of blank distillation rows in _AddedDistYieldDic start with this text.
        /// </summary>
        private const string BlankYieldKeyPrefix = "ADD";

        /// <summary>
        /// Numbers the keys of blank distillation rows, so each key is new.
        /// </summary>
        private int _blankYieldCount = 0;

        #endregion

        #region Streams

        /// <summary>
        /// The back-blend assay of the node above this view model's parent (the grandparent's
        /// data object); null when that is no back-blend assay.
        /// </summary>
        protected IValvariaAssay BackBlendAssay
        {
            get
            {
                IValvariaAssay assay = (Parent != null && Parent.Parent != null) ? Parent.Parent.GetDataObject() as IValvariaAssay : null;
                return (assay != null && assay.IsBackBlend) ? assay : null;
            }
        }

        /// <summary>
        /// Whether the cut belongs to the light stream.
        /// </summary>
        public bool IsLightStream(IValvariaCutDescription cut)
        {
            return cut != null && cut.StreamType == ValvariaStreamType.valvariaStreamType_Light;
        }

        /// <summary>
        /// The light stream's cut that holds the components of a shown cut: the cut itself for a
        /// light cut, else the light stream's cut of the same name; null when there is none.
        /// </summary>
        protected IValvariaCutDescription GetComponentCut(IValvariaCutDescription cut)
        {
            if (cut == null || LightStreamTable == null)
                return null;
            if (IsLightStream(cut))
                return cut;
            return LightStreamTable.Cuts.Cuts.FirstOrDefault(c => !IsLightStream(c) && string.Equals(c.Name, cut.Name));
        }

        /// <summary>
        /// Brings the two streams in line before the grid is built: the light stream's copies of
        /// heavy cuts (which hold their components) are dropped once their heavy cut is gone, and
        /// every percent at which the heavy stream has a distillation point gets its row. A heavy
        /// stream without any point gets the default percents, with a TBP point at each.
        /// </summary>
        public void SynchronizeLightAndHeavyStreams()
        {
            IValvariaPropertiesForCutsTable heavy = HeavyStreamTable;
            IValvariaPropertiesForCutsTable light = LightStreamTable;
            if (heavy == null)
                return;

            if (light != null)
            {
                foreach (IValvariaCutDescription copy in light.Cuts.Cuts.ToList())
                {
                    if (!IsLightStream(copy) && !heavy.Cuts.Cuts.Any(c => string.Equals(c.Name, copy.Name)))
                        light.Cuts.RemoveCut(copy);
                }
            }

            List<IValvariaPropertyInstance> points = GetDistillationInstances();
            if (points.Count == 0 && _AddedDistYieldDic.Count == 0)
            {
                // The percents the distillation input starts with.
                AddDefaultYield();
                InitializeDefaultDistillationData();
                return;
            }

            foreach (IValvariaPropertyInstance point in points)
            {
                if (point.Parameter == null)
                    continue;
                InsertYield(point.Parameter.ValueInCurrentUnits);
            }
        }

        /// <summary>
        /// The heavy stream's distillation points, mass and volume basis.
        /// </summary>
        protected List<IValvariaPropertyInstance> GetDistillationInstances()
        {
            List<IValvariaPropertyInstance> list = new List<IValvariaPropertyInstance>();
            if (HeavyStreamTable == null)
                return list;
            list.AddRange(HeavyStreamTable.Properties.PropertyInstancesForProperty(MassYieldPropertyName));
            list.AddRange(HeavyStreamTable.Properties.PropertyInstancesForProperty(VolumeYieldPropertyName));
            return list;
        }

        /// <summary>
        /// Puts a percent among the shown ones, keyed by its text, in ascending order, unless it
        /// is shown; blank rows keep their places.
        /// </summary>
        protected void InsertYield(double percent)
        {
            if (!FindValueInDistYield(percent))
                InsertValueInAddedYieldDic(_AddedDistYieldDic, percent);
        }

        /// <summary>
        /// Shows the default percents not shown yet.
        /// </summary>
        protected void AddDefaultYield()
        {
            foreach (double percent in VALVARIADistillationViewModel.DefaultYieldList)
                InsertYield(percent);
        }

        /// <summary>
        /// Whether the percent is shown (blank rows aside).
        /// </summary>
        protected bool FindValueInDistYield(double percent)
        {
            return _AddedDistYieldDic.Any(p => !p.Key.StartsWith(BlankYieldKeyPrefix) && Math.Abs(p.Value - percent) <= VALVARIAPreDefineValue.TOL);
        }

        /// <summary>
        /// Puts the percent among the yields, keyed by its text, before the first larger percent
        /// (blank rows keep their places); a key already there is left.
        /// </summary>
        protected void InsertValueInAddedYieldDic(Dictionary<string, double> yields, double percent)
        {
            string key = percent.ToString();
            if (yields.ContainsKey(key))
                return;
            InsertYieldAt(yields, yields.ToList().FindIndex(p => !p.Key.StartsWith(BlankYieldKeyPrefix) && p.Value > percent), key, percent);
        }

        /// <summary>
        /// Puts an entry at that place among the yields (after the last when the place is -1);
        /// the others keep their order.
        /// </summary>
        private static void InsertYieldAt(Dictionary<string, double> yields, int index, string key, double value)
        {
            List<KeyValuePair<string, double>> ordered = yields.ToList();
            ordered.Insert(index < 0 ? ordered.Count : index, new KeyValuePair<string, double>(key, value));
            yields.Clear();
            foreach (KeyValuePair<string, double> pair in ordered)
                yields.Add(pair.Key, pair.Value);
        }

        #endregion

        #region Property instances

        /// <summary>
        /// The instance of the curve property with that curve type at that percent; made in the
        /// table when it has none.
        /// </summary>
        protected IValvariaPropertyInstance GetYieldPropertyInstance(IValvariaPropertiesForCutsTable table, string propertyName, string curveType, double percent)
        {
            foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstancesForProperty(propertyName))
            {
                if (instance.Parameter == null || !string.Equals(instance.Method, curveType))
                    continue;
                if (Math.Abs(instance.Parameter.ValueInCurrentUnits - percent) <= VALVARIAPreDefineValue.TOL)
                    return instance;
            }

            IValvariaPropertyInstance created = table.Properties.CreatePropertyInstance(propertyName);
            created.Method = curveType;
            created.Parameter.ValueInCurrentUnits = percent;
            return created;
        }

        /// <summary>
        /// The heavy stream's distillation point of that basis ("mass" or "volume"), curve type code
        /// and percent (as the grid shows it), or null.
        /// </summary>
        protected IValvariaPropertyInstance GetExistingPropertyInstance(string basis, string curveType, string percent)
        {
            if (HeavyStreamTable == null)
                return null;
            string propertyName = string.Equals(basis, "volume") ? VolumeYieldPropertyName : MassYieldPropertyName;
            double value;
            bool isNumber = double.TryParse(percent, out value);
            foreach (IValvariaPropertyInstance instance in HeavyStreamTable.Properties.PropertyInstancesForProperty(propertyName))
            {
                if (instance.Parameter == null || !string.Equals(instance.Method, curveType))
                    continue;
                if (isNumber ? Math.Abs(instance.Parameter.ValueInCurrentUnits - value) <= VALVARIAPreDefineValue.TOL
                             : string.Equals(instance.Parameter.ValueInCurrentUnitsString, percent))
                    return instance;
            }
            return null;
        }

        /// <summary>
        /// The composition property of a basis display text (mass, volume or mole).
        /// </summary>
        private static string CompositionPropertyName(string basisDisplayText)
        {
            if (string.Equals(basisDisplayText, VALVARIABasicScreensResource.TextVolumeBasis))
                return "VolumeComposition";
            if (string.Equals(basisDisplayText, VALVARIABasicScreensResource.TextMoleBasis))
                return "MoleComposition";
            return "MassComposition";
        }

        /// <summary>
        /// The table's composition instance of the component on the basis shown (display text),
        /// or null. Component names are compared without regard to case.
        /// </summary>
        protected IValvariaPropertyInstance GetExistingComponentPropertyInstance(IValvariaPropertiesForCutsTable table, string basisDisplayText, string component)
        {
            if (table == null || string.IsNullOrEmpty(component))
                return null;
            foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstancesForProperty(CompositionPropertyName(basisDisplayText)))
            {
                if (instance.Parameter != null && string.Equals(instance.Parameter.StringValue, component, StringComparison.OrdinalIgnoreCase))
                    return instance;
            }
            return null;
        }

        /// <summary>
        /// The light stream's composition instance of the component on a cut basis ("mass",
        /// "volume" or "mole"), or null.
        /// </summary>
        protected IValvariaPropertyInstance GetPureComponentPropertyInstanceByBasis(string basis, string component)
        {
            return GetExistingComponentPropertyInstance(LightStreamTable, Basis.BasisToDisplayText(basis), component);
        }

        /// <summary>
        /// Whether another row of the grid shows the property of the tag with the same parameter.
        /// </summary>
        public virtual bool IsDuplicateProperty(VALVARIADataTag tag)
        {
            if (tag == null || tag.PropertyParameter == null || string.IsNullOrEmpty(tag.PropertyParameter.PropertyName))
                return false;
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                VALVARIADataTag other = record.Tag as VALVARIADataTag;
                if (other == null || ReferenceEquals(other, tag) || other.PropertyInstance == null || other.PropertyParameter == null)
                    continue;
                if (other.DataType != VALVARIADataColumnType.DistillationInputProperty)
                    continue;
                if (VALVARIAUtility.IsTheSameProperty(other.PropertyParameter, tag.PropertyParameter))
                    return true;
            }
            return false;
        }

        #endregion

        #region Building the grid

        /// <summary>
        /// The grid's table. Columns: the row labels, the light cuts, the heavy cuts, then the
        /// column that adds a cut. Rows: stream type, curve type, basis, unit, the distillation
        /// header and one row per shown percent (a blank row for each "ADD" key), the property
        /// rows and a blank property row, then the component section.
        /// </summary>
        public virtual DataTable BuildBindingData()
        {
            RawData.Clear();
            List<IValvariaCutDescription> cuts = GetGridCuts();
            IValvariaUnitSet unitSet = GetCurrentUnitSet();
            IValvariaUnitValue temperatureUnit = GetLUTempUnit();

            List<BindingDataColumn> columns = CreateGridColumns(cuts);

            // Header rows, at the offsets declared with the fields.
            AddHeaderRow(VALVARIABasicScreensResource.TextStreamType, cuts, c => IsLightStream(c) ? VALVARIABasicScreensResource.TextLightStream : VALVARIABasicScreensResource.TextHeavyStream);
            AddHeaderRow(VALVARIABasicScreensResource.TextCurveType, cuts, c => CurveType.CurveTypeToDisplayText(string.IsNullOrEmpty(c.CurveType) ? CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP) : c.CurveType));
            AddHeaderRow(VALVARIABasicScreensResource.TextBasis, cuts, c => string.IsNullOrEmpty(c.LightBasis) ? VALVARIABasicScreensResource.TextMassBasis : Basis.BasisToDisplayText(c.LightBasis));
            AddHeaderRow(VALVARIABasicScreensResource.TextUnits, cuts, c => temperatureUnit == null ? string.Empty : temperatureUnit.Name);
            VALVARIADataRecord distillation = AddHeaderRow(VALVARIABasicScreensResource.TextDistillationPercent, cuts, c => null);
            distillation.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.DistillationYield };

            AddDistillationRows(cuts, temperatureUnit);
            AddPropertyRows(cuts, unitSet, true);

            // The component section has one column per shown cut.
            BuildDataByCuts(cuts);

            BindingDataTable table = new BindingDataTable(columns);
            table.ItemsSource = RawData.DataRecords;
            return table;
        }

        /// <summary>
        /// The kinds of the grid's columns, for their header templates: the row labels, a cut,
        /// the column that adds a cut.
        /// </summary>
        protected virtual VALVARIADataColumnType NameColumnType { get { return VALVARIADataColumnType.HeaderColumn; } }
        protected virtual VALVARIADataColumnType CutColumnType { get { return VALVARIADataColumnType.PropertyColumn; } }
        protected virtual VALVARIADataColumnType AddColumnType { get { return VALVARIADataColumnType.AddNewColumn; } }

        /// <summary>
        /// The grid's columns: the row labels, one per cut (its tag holds the cut and its place),
        /// the column that adds a cut; each as wide as it was before the rebuild.
        /// </summary>
        protected List<BindingDataColumn> CreateGridColumns(List<IValvariaCutDescription> cuts)
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            columns.Add(new BindingDataColumn("[0]")
            {
                Header = string.Empty,
                Tag = new VALVARIADataTag() { DataType = NameColumnType, UnitTable = UnitTable, CustomizedObject = 0 },
                IsFrozen = true
            });
            for (int i = 0; i < cuts.Count; i++)
            {
                columns.Add(new BindingDataColumn("[" + (i + 1) + "]")
                {
                    Header = cuts[i].Name,
                    Tag = new VALVARIADataTag() { DataType = CutColumnType, CutDescription = cuts[i], UnitTable = UnitTable, CustomizedObject = i + 1 },
                    DisplayIndex = i + 1
                });
            }
            columns.Add(new BindingDataColumn("[" + (cuts.Count + 1) + "]")
            {
                Header = string.Empty,
                Tag = new VALVARIADataTag() { DataType = AddColumnType },
                IsReadOnly = true
            });
            for (int i = 0; i < columns.Count; i++)
            {
                if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(i))
                    columns[i].Width = ColumnWidthSetting[i];
            }
            return columns;
        }

        /// <summary>
        /// A row of the header: its label and one text per cut.
        /// </summary>
        protected VALVARIADataRecord AddHeaderRow(string label, List<IValvariaCutDescription> cuts, Func<IValvariaCutDescription, object> cell)
        {
            VALVARIADataRecord record = new VALVARIADataRecord();
            record.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.Header };
            record.DataColumns.Add(label);
            foreach (IValvariaCutDescription cut in cuts)
                record.DataColumns.Add(cell(cut));
            RawData.DataRecords.Add(record);
            return record;
        }

        /// <summary>
        /// One row per shown percent: the percent, then the heavy cuts' temperatures at that point
        /// on each cut's basis and curve type. A blank row's percent is empty.
        /// </summary>
        protected void AddDistillationRows(List<IValvariaCutDescription> cuts, IValvariaUnitValue temperatureUnit)
        {
            foreach (KeyValuePair<string, double> pair in _AddedDistYieldDic)
            {
                bool isBlank = pair.Key.StartsWith(BlankYieldKeyPrefix);
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(isBlank ? null : (object)pair.Value);
                IValvariaPropertyInstance rowInstance = null;
                foreach (IValvariaCutDescription cut in cuts)
                {
                    object cellValue = null;
                    if (!isBlank && !IsLightStream(cut))
                    {
                        string basis = string.IsNullOrEmpty(cut.LightBasis) ? "mass" : cut.LightBasis;
                        string curveType = string.IsNullOrEmpty(cut.CurveType) ? CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP) : cut.CurveType;
                        IValvariaPropertyInstance instance = GetExistingPropertyInstance(basis, curveType, pair.Value.ToString());
                        IValvariaPropertyValue value = instance == null ? null : HeavyStreamTable[cut, instance];
                        if (value != null && value.VType != ValvariaValueType.valvariaValInValid && value.VType != ValvariaValueType.Empty)
                        {
                            double number = temperatureUnit == null ? value.ValueInCurrentUnits : value.GetValueInUnits(temperatureUnit);
                            if (Math.Abs(Math.Abs(number) - Math.Abs(VALVARIAPreDefineValue.FEMPTY)) > VALVARIAPreDefineValue.TOL)
                                cellValue = number;
                        }
                        if (rowInstance == null)
                            rowInstance = instance;
                    }
                    record.DataColumns.Add(cellValue);
                }
                record.Tag = new VALVARIADataTag()
                {
                    DataType = VALVARIADataColumnType.DistilationPctValue,
                    PropertyInstance = rowInstance,
                    Case = Case,
                    UnitTable = UnitTable,
                    Source = VALVARIAGridDataSource.Case,
                    CustomizedObject = isBlank ? (object)pair.Key : pair.Value
                };
                RawData.DataRecords.Add(record);
            }
        }

        /// <summary>
        /// One row per property of the heavy stream, and of the light stream when asked
        /// (distillation points and compositions aside), heavy stream first: its name, then the
        /// value of each cut from the cut's own stream. A blank row for adding a property follows.
        /// </summary>
        protected void AddPropertyRows(List<IValvariaCutDescription> cuts, IValvariaUnitSet unitSet, bool withLightStream)
        {
            List<IValvariaPropertyInstance> shown = new List<IValvariaPropertyInstance>();
            List<IValvariaPropertyInstance> candidates = new List<IValvariaPropertyInstance>(HeavyStreamTable.Properties.PropertyInstances);
            if (withLightStream && LightStreamTable != null)
                candidates.AddRange(LightStreamTable.Properties.PropertyInstances);
            foreach (IValvariaPropertyInstance instance in candidates)
            {
                if (instance.Property == null || IsStreamCurveOrComposition(instance.Property.Name))
                    continue;
                if (shown.Any(s => string.Equals(s.Property.Name, instance.Property.Name)))
                    continue;
                shown.Add(instance);
            }

            foreach (IValvariaPropertyInstance instance in shown)
            {
                VALVARIADataRecord record = CreatePropertyRecord(instance, unitSet);
                foreach (IValvariaCutDescription cut in cuts)
                {
                    IValvariaPropertiesForCutsTable stream = IsLightStream(cut) ? LightStreamTable : HeavyStreamTable;
                    IValvariaPropertyInstance own = stream == null ? null : stream.Properties.PropertyInstancesForProperty(instance.Property.Name).FirstOrDefault();
                    record.DataColumns.Add(own == null ? null : GetDoubleValue(stream, own, cut));
                }
                RawData.DataRecords.Add(record);
            }

            VALVARIADataRecord blank = new VALVARIADataRecord();
            blank.DataColumns.Add(string.Empty);
            foreach (IValvariaCutDescription cut in cuts)
                blank.DataColumns.Add(null);
            blank.Tag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.Blank,
                PropertyParameter = new VALVARIAPropertyParameter(),
                Case = Case,
                UnitTable = UnitTable,
                Source = VALVARIAGridDataSource.GridBlank
            };
            RawData.DataRecords.Add(blank);
        }

        /// <summary>
        /// A property row with its tag and its name (the instance's description, else the
        /// property's name); the caller adds a value per cut.
        /// </summary>
        protected VALVARIADataRecord CreatePropertyRecord(IValvariaPropertyInstance instance, IValvariaUnitSet unitSet)
        {
            VALVARIADataRecord record = new VALVARIADataRecord();
            VALVARIAPropertyParameter parameter = VALVARIAUtility.GetPropertyParameterFromInstance(instance, unitSet);
            if (parameter != null)
                parameter.Record = record;
            record.Tag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.DistillationInputProperty,
                PropertyInstance = instance,
                PropertyParameter = parameter,
                Case = Case,
                UnitTable = UnitTable,
                Source = VALVARIAGridDataSource.Case
            };
            record.DataColumns.Add(string.IsNullOrEmpty(instance.Description) ? instance.Property.Name : instance.Description);
            return record;
        }

        /// <summary>
        /// Whether the property is shown in a section of its own: the distillation points and
        /// the component compositions.
        /// </summary>
        private static bool IsStreamCurveOrComposition(string propertyName)
        {
            return propertyName == MassYieldPropertyName || propertyName == VolumeYieldPropertyName
                || propertyName == "MassComposition" || propertyName == "VolumeComposition" || propertyName == "MoleComposition";
        }

        #endregion

        #region Edits

        /// <summary>
        /// The grid's edit dispatcher, as the distillation grid's: an edited cell is told apart
        /// by its row (the curve type and basis header rows, a distillation percent, a property, a
        /// component, the component basis row, a blank row) and its column (0 for the row's name
        /// or percent, else a cut), and its value is written into the stream of the cut.
        /// </summary>
        public void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            if (record == null)
                return;
            PropertyChangedWithValueEventArgs args = e as PropertyChangedWithValueEventArgs;
            int column = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            int row = RawData.DataRecords.IndexOf(record);
            if (column < 0 || row < 0 || HeavyStreamTable == null)
                return;

            string oldText = (args == null || args.OldValue == null) ? string.Empty : args.OldValue.ToString();
            string newText = record.DataColumns[column] == null ? string.Empty : record.DataColumns[column].ToString();
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;

            if (row == _curveTypeRowOffset && column > 0)
            {
                UpdatePropertyInstForCurveTypeChange(row, column, oldText);
            }
            else if (row == _basisTypeRowOffset && column > 0)
            {
                UpdatePropertyInstForBasisChange(row, column, oldText);
            }
            else if (tag == null)
            {
                return;
            }
            else if (tag.DataType == VALVARIADataColumnType.DistilationPctValue)
            {
                if (column == 0)
                {
                    // A blank row stands for no yield yet; a shown percent is the old yield.
                    double oldYield = tag.CustomizedObject is double ? (double)tag.CustomizedObject : VALVARIAPreDefineValue.FEMPTY;
                    UpdatePropertyInstanceDistillationYield(oldYield, row);
                    if (!IsPasting)
                        BuildData();
                }
                else
                {
                    UpdateDistillationData(row, column);
                }
            }
            else if (tag.DataType == VALVARIADataColumnType.DistillationInputProperty && column > 0)
            {
                UpdatePropertyData(column, record);
            }
            else if (tag.DataType == VALVARIADataColumnType.Blank && column == 0)
            {
                if (!AddPropertyFromBlankRow(tag))
                    return;
                if (!IsPasting)
                    BuildData();
            }
            else if (tag.DataType == VALVARIADataColumnType.ComponentName)
            {
                if (column == 0)
                    UpdateCompName(row);
                else
                    UpdateComponentData(newText, GetComponentCut(GetCutOfColumn(column)), record);
            }
            else if (tag.DataType == VALVARIADataColumnType.NewComponentName && column == 0)
            {
                if (!AddComponentFromBlankRow(record, newText))
                    return;
                if (!IsPasting)
                    BuildData();
            }
            else if (tag.DataType == VALVARIADataColumnType.Basis && column > 0)
            {
                IValvariaCutDescription cut = GetComponentCut(GetCutOfColumn(column));
                if (cut == null)
                    return;
                cut.LightBasis = Basis.DisplayTextToBasis(newText);
                if (!IsPasting)
                    BuildData();
            }
            else
            {
                return;
            }

            IsDirty = true;
            PublishChangeEvent();
        }

        /// <summary>
        /// The cuts shown as the grid's columns, in order: light, then heavy.
        /// </summary>
        protected virtual List<IValvariaCutDescription> GetGridCuts()
        {
            return GetAllDisplayCut();
        }

        /// <summary>
        /// The cut of a grid column, or null for the label and add columns.
        /// </summary>
        private IValvariaCutDescription GetCutOfColumn(int column)
        {
            List<IValvariaCutDescription> cuts = GetGridCuts();
            return (column >= 1 && column <= cuts.Count) ? cuts[column - 1] : null;
        }

        /// <summary>
        /// The property chosen in the blank property row is added to both streams, unless a row
        /// shows it already.
        /// </summary>
        private bool AddPropertyFromBlankRow(VALVARIADataTag tag)
        {
            if (tag.PropertyParameter == null || string.IsNullOrEmpty(tag.PropertyParameter.PropertyName) || IsDuplicateProperty(tag))
                return false;
            VALVARIAUtility.CreatePropertyInstanceFromPropertyParameter(HeavyStreamTable.Properties, UnitTable, tag.PropertyParameter);
            if (LightStreamTable != null)
                VALVARIAUtility.CreatePropertyInstanceFromPropertyParameter(LightStreamTable.Properties, UnitTable, tag.PropertyParameter);
            return true;
        }

        /// <summary>
        /// The component typed in the blank component row becomes a component row of the light
        /// stream, unless it is not known or a row shows it already.
        /// </summary>
        private bool AddComponentFromBlankRow(VALVARIADataRecord record, string name)
        {
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            IValvariaComponent component = GetComponent(name);
            if (component == null || LightStreamTable == null)
                return false;
            if (tag.PropertyParameter == null)
                tag.PropertyParameter = new VALVARIAPropertyParameter();
            tag.PropertyParameter.PropertyName = component.Name;
            tag.PropertyParameter.Group = component.GroupName;
            if (IsDuplicateComponent(record))
                return false;
            tag.DataType = VALVARIADataColumnType.ComponentName;
            AddNewComponentPropertyOnRecord(record);
            return true;
        }

        /// <summary>
        /// Adds a cut named as given to the heavy stream, with the curve type and basis of its
        /// last cut and the cuts' temperature unit.
        /// </summary>
        public virtual void AddNewCut(string cutname)
        {
            IValvariaPropertiesForCutsTable heavy = HeavyStreamTable;
            if (heavy == null)
                return;
            IValvariaCutDescription last = heavy.Cuts.Length > 0 ? heavy.Cuts[heavy.Cuts.Length - 1] : null;
            IValvariaCutDescription cut = heavy.Cuts.CreateCut();
            cut.Name = cutname;
            cut.StreamType = ValvariaStreamType.valvariaStreamType_Heavy;
            cut.CurveType = last == null ? CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP) : last.CurveType;
            cut.LightBasis = last == null ? "mass" : last.LightBasis;
            cut.TemperatureUnit = last == null ? null : last.TemperatureUnit;
            PublishChangeEvent();
            BuildData();
        }

        /// <summary>
        /// Removes the cut from its stream; a heavy cut takes the light stream's copy holding its
        /// components along.
        /// </summary>
        public virtual void RemoveCut(IValvariaCutDescription cut)
        {
            if (cut == null || HeavyStreamTable == null)
                return;
            if (IsLightStream(cut))
            {
                if (LightStreamTable != null)
                    LightStreamTable.Cuts.RemoveCut(cut);
            }
            else
            {
                IValvariaCutDescription copy = GetComponentCut(cut);
                HeavyStreamTable.Cuts.RemoveCut(cut);
                if (copy != null)
                    LightStreamTable.Cuts.RemoveCut(copy);
            }
            PublishChangeEvent();
            BuildData();
        }

        /// <summary>
        /// Puts a blank distillation row before the row of the given percent (as the grid shows
        /// it), or after the last row when no row shows it.
        /// </summary>
        public void InsertBlankRow(string yield)
        {
            string key = BlankYieldKeyPrefix + (++_blankYieldCount).ToString(CultureInfo.InvariantCulture);
            InsertYieldAt(_AddedDistYieldDic, FindYieldIndex(_AddedDistYieldDic.ToList(), yield), key, VALVARIAPreDefineValue.FEMPTY);
            BuildData();
        }

        /// <summary>
        /// Removes the distillation row of the given percent (as the grid shows it, or a blank
        /// row's key) and the heavy stream's points at that percent.
        /// </summary>
        public void RemoveDistillationYield(string yield)
        {
            List<KeyValuePair<string, double>> ordered = _AddedDistYieldDic.ToList();
            int index = FindYieldIndex(ordered, yield);
            if (index < 0)
                return;
            KeyValuePair<string, double> removed = ordered[index];
            _AddedDistYieldDic.Remove(removed.Key);
            if (!removed.Key.StartsWith(BlankYieldKeyPrefix))
            {
                foreach (IValvariaPropertyInstance point in GetDistillationInstances())
                {
                    if (point.Parameter != null && Math.Abs(point.Parameter.ValueInCurrentUnits - removed.Value) <= VALVARIAPreDefineValue.TOL)
                        HeavyStreamTable.Properties.RemovePropertyInstance(point);
                }
                PublishChangeEvent();
            }
            BuildData();
        }

        /// <summary>
        /// The place of a percent (text, with or without "%") or of a blank row's key among the
        /// shown rows; -1 when none.
        /// </summary>
        private static int FindYieldIndex(List<KeyValuePair<string, double>> ordered, string yield)
        {
            if (string.IsNullOrEmpty(yield))
                return -1;
            int index = ordered.FindIndex(p => string.Equals(p.Key, yield));
            double percent;
            if (index < 0 && double.TryParse(yield.Replace("%", "").Trim(), out percent))
                index = ordered.FindIndex(p => !p.Key.StartsWith(BlankYieldKeyPrefix) && Math.Abs(p.Value - percent) <= VALVARIAPreDefineValue.TOL);
            return index;
        }

        /// <summary>
        /// Tells the program that the back-blend assay's input changed.
        /// </summary>
        public void PublishChangeEvent()
        {
            PublishAssayChange(VALVARIAAssayChangedType.InputChangedAssay);
        }

        /// <summary>
        /// Tells the program that a property of the assay's input was added or removed; the grid
        /// is rebuilt first when asked (a removal has taken its row out already).
        /// </summary>
        protected void PublishPropertyChangedEvent(bool rebuild)
        {
            if (rebuild)
                BuildData();
            PublishAssayChange(VALVARIAAssayChangedType.InputPropertyChanged);
        }

        /// <summary>
        /// Tells the program of a change of that kind to the assay, sent by this view model.
        /// </summary>
        private void PublishAssayChange(VALVARIAAssayChangedType changedType)
        {
            IValvariaAssay assay = Assay;
            if (EventAggregator == null || assay == null)
                return;
            IValvariaCase valvariaCase = Case;
            VALVARIAAssayChangeEventArgs args = new VALVARIAAssayChangeEventArgs(changedType,
                new List<Guid>() { assay.uuid }, valvariaCase == null ? Guid.Empty : valvariaCase.uuid);
            args.Sender = this;
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(args);
        }

        #endregion
    }
}
