// Stand-in for the host's property filter view model: the rows of a property filter (property,
// minimum, maximum) in a grid table. The host offers the filterable properties through
// "SetFilterItemsInfo"; each row with a minimum or a maximum gives a condition.
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.Filter;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A property filter: one row per filterable property, with an optional minimum and maximum.
    /// </summary>
    public class VALVARIAPropertyFilterViewModel : VALVARIABasicViewModel
    {
        private readonly VALVARIADataCollection _rows = new VALVARIADataCollection();

        /// <summary>
        /// The filter rows as a grid table: [0] property, [1] minimum, [2] maximum.
        /// </summary>
        public DataTable Table { get; private set; }

        /// <summary>
        /// "SetFilterItemsInfo" (args: the property names) makes one empty row per property;
        /// "ClearConditions" empties every minimum and maximum.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "SetFilterItemsInfo":
                    _rows.Clear();
                    IEnumerable<string> names = args as IEnumerable<string>;
                    if (names != null)
                    {
                        foreach (string name in names)
                        {
                            VALVARIADataRecord record = new VALVARIADataRecord();
                            record.DataColumns.Add(name);
                            record.DataColumns.Add(null);
                            record.DataColumns.Add(null);
                            _rows.DataRecords.Add(record);
                        }
                    }
                    BuildData();
                    break;
                case "ClearConditions":
                    foreach (VALVARIADataRecord record in _rows.DataRecords)
                    {
                        record[1] = null;
                        record[2] = null;
                    }
                    break;
                default:
                    base.RunCommand(commandname, args);
                    break;
            }
        }

        /// <summary>
        /// Builds the table over the rows.
        /// </summary>
        public override void BuildData()
        {
            BindingDataTable table = new BindingDataTable(new List<BindingDataColumn>
            {
                new BindingDataColumn("[0]") { Header = "Property", DefaultDataType = DataRow.StringType, IsReadOnly = true },
                new BindingDataColumn("[1]") { Header = "Minimum", DefaultDataType = DataRow.StringType },
                new BindingDataColumn("[2]") { Header = "Maximum", DefaultDataType = DataRow.StringType }
            });
            table.ItemsSource = _rows.DataRecords;
            Table = table;
            OnPropertyChanged("Table");
        }

        /// <summary>
        /// A condition per minimum (greater than or equal) and maximum (less than or equal) given
        /// as a number.
        /// </summary>
        public List<VALVARIAItemFilterCondition> GetPropertyFilter()
        {
            List<VALVARIAItemFilterCondition> conditions = new List<VALVARIAItemFilterCondition>();
            foreach (VALVARIADataRecord record in _rows.DataRecords)
            {
                string name = record[0] as string;
                double bound;
                if (record[1] != null && double.TryParse(record[1].ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out bound))
                {
                    conditions.Add(new VALVARIAItemFilterCondition { FieldName = name, Operator = DataColumnFilterOperator.GreaterThanOrEqual, Operand = bound });
                }
                if (record[2] != null && double.TryParse(record[2].ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out bound))
                {
                    conditions.Add(new VALVARIAItemFilterCondition { FieldName = name, Operator = DataColumnFilterOperator.LessThanOrEqual, Operand = bound });
                }
            }
            return conditions;
        }

        /// <summary>
        /// The units the bounds are entered in: the unit table's SI set.
        /// </summary>
        public IValvariaUnitSet GetFilterUnits()
        {
            IValvariaUnitTable unitTable = UnityContainer == null ? null : UnityContainer.Resolve<IValvariaUnitTable>();
            return unitTable == null ? null : unitTable.SISet;
        }
    }
}
