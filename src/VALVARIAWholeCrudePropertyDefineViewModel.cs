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

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Backs the whole-crude property grid of the report wizard. Each record holds the selected
    /// flag at [0] and the property's description at [1]; record i mirrors
    /// TemplateContainer.WholeCrudeProperties[i] and WholeCrudePropertieSelected[i], and one blank
    /// row always follows the last property so a property can be typed in.
    /// </summary>
    public class VALVARIAWholeCrudePropertyDefineViewModel : VALVARIAAssayReportBaseViewModel
    {
        #region Fields

        private int _isCheckedIndex = 0;
        private int _propertyIndex = 1;
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private DataTable _table = null;
        private List<ValvariaPropertyClass> _propFilter = new List<ValvariaPropertyClass> { ValvariaPropertyClass.NA };

        #endregion

        #region Constructor

        /// <summary>
        /// The step's whole-crude grid; VALVARIASetWholeCrudeControl finds it by this Type.
        /// </summary>
        public VALVARIAWholeCrudePropertyDefineViewModel()
        {
            Type = "VALVARIAWholeCrudePropertyDefineViewModel";
            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The grid's records.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
            set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        /// <summary>
        /// The grid's data source.
        /// </summary>
        public DataTable Table
        {
            get { return _table; }
            set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// The unit table the property instances are resolved with.
        /// </summary>
        public IValvariaUnitTable UnitTable
        {
            get { return UnityContainer.Resolve<IValvariaUnitTable>(); }
        }

        /// <summary>
        /// The property classes offered in the parameter control.
        /// </summary>
        public List<ValvariaPropertyClass> PropFilter
        {
            get { return _propFilter; }
            set { _propFilter = value; }
        }

        #endregion

        #region IValvariaViewModel Members

        /// <summary>
        /// Rebuilds the grid from the template.
        /// </summary>
        public override void BuildData()
        {
            BindingDataTable table = new BindingDataTable(CreateBindingFields());
            BuildTable(table);
            Table = table;
        }

        /// <summary>
        /// GetSelectedWholeCrudeProperty (Result: how many properties are selected),
        /// IsDuplicatePropertyWholeCrude (Parameter: a row's tag; Result: whether another row
        /// holds the same property), "Configuration ParameterControl" and GetPropertyGroup (set up
        /// the given control), PropUp and PropDown (move the rows at the given ascending indexes).
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname))
            {
                return;
            }
            VALVARIACommandGeneralResult cmdArgs = args as VALVARIACommandGeneralResult;
            switch (commandname)
            {
                case "GetSelectedWholeCrudeProperty":
                    if (cmdArgs != null && TemplateContainer != null)
                    {
                        cmdArgs.Result = TemplateContainer.GetSelectedWholeCrudeProperties().Count;
                    }
                    break;
                case "IsDuplicatePropertyWholeCrude":
                    if (cmdArgs != null)
                    {
                        VALVARIADataTag tag = cmdArgs.Parameter as VALVARIADataTag;
                        if (tag != null)
                        {
                            cmdArgs.Result = TemplateContainer.IsDuplicateProperty(tag, ValvariaCase, UnityContainer, TemplateContainer.WholeCrudeProperties);
                        }
                    }
                    break;
                case "Configuration ParameterControl":
                    if (cmdArgs != null && cmdArgs.Parameter is VALVARIAPropertyParameterControl)
                    {
                        VALVARIAPropertyParameterControl control = (VALVARIAPropertyParameterControl)cmdArgs.Parameter;
                        control.ComponentMap = new VALVARIAComponentMap(UnityContainer);
                        control.CurrentCase = ValvariaCase;
                        control.PropertyFilter = PropFilter;
                        control.AvailableProperties = GetAvailableProperties();
                        control.ComponentList = GetComponentList();
                    }
                    break;
                case "GetPropertyGroup":
                    if (cmdArgs != null && cmdArgs.Parameter is VALVARIAUnitControl)
                    {
                        ((VALVARIAUnitControl)cmdArgs.Parameter).GroupList = GetPropertyGroup();
                    }
                    break;
                case "PropUp":
                    PropUp(args as List<int>);
                    break;
                case "PropDown":
                    PropDown(args as List<int>);
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The property groups offered: those with a property of a class in PropFilter.
        /// </summary>
        public IEnumerable<IValvariaPropertyGroup> GetPropertyGroup()
        {
            List<IValvariaPropertyGroup> groups = new List<IValvariaPropertyGroup>();
            IValvariaPropertyList propertyList = UnityContainer.Resolve<IValvariaPropertyList>();
            foreach (IValvariaPropertyGroup group in propertyList.GroupList.Groups)
            {
                if (group.Properties.Any(p => PropFilter.Contains(p.PropertyClass)))
                {
                    groups.Add(group);
                }
            }
            return groups;
        }

        /// <summary>
        /// The properties offered per group: those of the groups GetPropertyGroup offers whose
        /// class is in PropFilter, and every user defined property.
        /// </summary>
        public Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> GetAvailableProperties()
        {
            Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> available = new Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>>();
            IValvariaPropertyList propertyList = UnityContainer.Resolve<IValvariaPropertyList>();
            foreach (IValvariaPropertyGroup group in propertyList.GroupList.Groups)
            {
                List<IValvariaProperty> properties = group.Properties
                    .Where(p => group.Name.Equals("User Defined") || PropFilter.Contains(p.PropertyClass)).ToList();
                if (properties.Count > 0)
                {
                    available.Add(group, properties);
                }
            }
            return available;
        }

        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();

            VALVARIADataColumnWithSetting checkColumn = new VALVARIADataColumnWithSetting("[" + _isCheckedIndex + "]")
            {
                DefaultDataType = DataRow.BooleanType,
                Width = 50,
                CanSorting = false,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = false
            };
            columns.Add(checkColumn);

            // Cells of this column open the parameter control (the grid looks for PropertyCell).
            VALVARIADataColumnWithSetting propertyColumn = new VALVARIADataColumnWithSetting("[" + _propertyIndex + "]")
            {
                Header = VALVARIABasicScreensResource.Text_ColumnHeaderWholeCrudeProperties,
                DefaultDataType = DataRow.StringType,
                Width = 240,
                CanSorting = false,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = false,
                Tag = new VALVARIADataTag { DataType = VALVARIADataColumnType.PropertyCell, UnitTable = UnitTable, Case = ValvariaCase }
            };
            columns.Add(propertyColumn);
            return columns;
        }

        private void BuildTable(BindingDataTable table)
        {
            RawData.Clear();
            if (TemplateContainer != null)
            {
                for (int i = 0; i < TemplateContainer.WholeCrudeProperties.Count; i++)
                {
                    VALVARIAPropertyParameter param = new VALVARIAPropertyParameter();
                    param.Copy(TemplateContainer.WholeCrudeProperties[i]);
                    VALVARIADataRecord record = new VALVARIADataRecord();
                    record.Tag = new VALVARIADataTag
                    {
                        UnitTable = UnitTable,
                        DataType = VALVARIADataColumnType.PropertyCell,
                        PropertyInstance = ResolveInstance(param),
                        PropertyParameter = param,
                        Case = ValvariaCase
                    };
                    param.Record = record;
                    bool selected = i < TemplateContainer.WholeCrudePropertieSelected.Count && TemplateContainer.WholeCrudePropertieSelected[i];
                    record.DataColumns.Add(selected);
                    record.DataColumns.Add(GetPropertyDescription(param));
                    RawData.DataRecords.Add(record);
                }
            }
            AddBlankRow();
            table.ItemsSource = RawData.DataRecords;
        }

        /// <summary>
        /// Appends the empty row a property is typed into.
        /// </summary>
        private void AddBlankRow()
        {
            VALVARIADataRecord row = new VALVARIADataRecord();
            row.DataColumns.Add(true);
            row.DataColumns.Add(string.Empty);
            row.Tag = new VALVARIADataTag
            {
                UnitTable = UnitTable,
                DataType = VALVARIADataColumnType.Blank,
                PropertyInstance = null,
                PropertyParameter = new VALVARIAPropertyParameter(),
                Case = ValvariaCase
            };
            (row.Tag as VALVARIADataTag).PropertyParameter.Record = row;
            RawData.DataRecords.Add(row);
        }

        /// <summary>
        /// A grid edit: a tick is written back to the selection; a property typed into the blank
        /// row is appended to the template (selected), one typed over a row replaces it.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Item[]")
            {
                return;
            }
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (record == null || index < 0 || TemplateContainer == null)
            {
                return;
            }
            int rowIndex = RawData.DataRecords.IndexOf(record);
            bool isBlankRow = record == RawData.DataRecords.Last();
            if (index == _isCheckedIndex)
            {
                if (!isBlankRow)
                {
                    UpdateSelection();
                }
            }
            else if (index == _propertyIndex)
            {
                VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                if (tag == null || tag.PropertyParameter == null || string.IsNullOrEmpty(tag.PropertyParameter.PropertyName))
                {
                    return;
                }
                VALVARIAPropertyParameter param = new VALVARIAPropertyParameter();
                param.Copy(tag.PropertyParameter);
                tag.PropertyInstance = ResolveInstance(param);
                tag.DataType = VALVARIADataColumnType.PropertyCell;
                if (isBlankRow)
                {
                    TemplateContainer.WholeCrudeProperties.Add(param);
                    TemplateContainer.WholeCrudePropertieSelected.Add(!(record[_isCheckedIndex] is bool) || (bool)record[_isCheckedIndex]);
                    AddBlankRow();
                }
                else if (rowIndex >= 0 && rowIndex < TemplateContainer.WholeCrudeProperties.Count)
                {
                    TemplateContainer.WholeCrudeProperties[rowIndex] = param;
                }
            }
            // The number of selected properties sets the report's smallest page, so the other
            // steps recheck their row count.
            RunCommandOnSteps("RefreshRowNumber");
        }

        /// <summary>
        /// Writes the ticks of the property rows back to the template.
        /// </summary>
        private void UpdateSelection()
        {
            List<bool> selected = new List<bool>();
            for (int i = 0; i < RawData.DataRecords.Count - 1; i++)
            {
                bool? check = RawData.DataRecords[i][_isCheckedIndex] as bool?;
                selected.Add(check.HasValue && check.Value);
            }
            TemplateContainer.WholeCrudePropertieSelected = selected;
        }

        /// <summary>
        /// The instance a parameter stands for: user defined properties from the assays, the
        /// others from the case.
        /// </summary>
        private IValvariaPropertyInstance ResolveInstance(VALVARIAPropertyParameter param)
        {
            if (string.Equals(param.Group, "User Defined"))
            {
                return TemplateContainer.GetPropertyInstanceFromAssays(ValvariaCase, param);
            }
            return VALVARIAUtility.GetPropertyInstanceFromPropertyParameter(ValvariaCase, UnitTable, param);
        }

        /// <summary>
        /// Moves the rows up by one, the template lists with them; nothing moves when the first
        /// row is among them.
        /// </summary>
        private void PropUp(List<int> rows)
        {
            if (rows == null || rows.Count == 0 || rows.Contains(0))
            {
                return;
            }
            foreach (int row in rows)
            {
                if (row >= TemplateContainer.WholeCrudeProperties.Count)
                {
                    continue;
                }
                Swap(row, row - 1);
            }
        }

        /// <summary>
        /// Moves the rows down by one, the template lists with them; nothing moves when the last
        /// property row is among them.
        /// </summary>
        private void PropDown(List<int> rows)
        {
            if (rows == null || rows.Count == 0 || rows.Contains(TemplateContainer.WholeCrudeProperties.Count - 1))
            {
                return;
            }
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (rows[i] >= TemplateContainer.WholeCrudeProperties.Count)
                {
                    continue;
                }
                Swap(rows[i], rows[i] + 1);
            }
        }

        /// <summary>
        /// Swaps two property rows in the template lists and the grid.
        /// </summary>
        private void Swap(int a, int b)
        {
            VALVARIAPropertyParameter param = TemplateContainer.WholeCrudeProperties[a];
            TemplateContainer.WholeCrudeProperties[a] = TemplateContainer.WholeCrudeProperties[b];
            TemplateContainer.WholeCrudeProperties[b] = param;
            bool selected = TemplateContainer.WholeCrudePropertieSelected[a];
            TemplateContainer.WholeCrudePropertieSelected[a] = TemplateContainer.WholeCrudePropertieSelected[b];
            TemplateContainer.WholeCrudePropertieSelected[b] = selected;

            int low = Math.Min(a, b);
            VALVARIADataRecord record = RawData.DataRecords[low + 1];
            RawData.DataRecords.RemoveAt(low + 1);
            RawData.DataRecords.Insert(low, record);
        }

        #endregion
    }
}
