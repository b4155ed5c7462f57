// Stand-in for the host grid's bound row: a row showing one item of the table's items source.
// A cell reads and writes the item's value under its column's binding key: "[i]" is value i of
// a VALVARIADataRecord, any other key a property of the item.
namespace BelneLia.TorroRex.GridControls.Bindings
{
    /// <summary>
    /// A grid row bound to one data item.
    /// </summary>
    public class BindingDataRow : DataRow
    {
        /// <summary>
        /// The item the row shows, such as a VALVARIADataRecord.
        /// </summary>
        public object DataItem { get; set; }

        /// <summary>
        /// The tag of the row's VALVARIADataRecord (the row's own tag for other items).
        /// </summary>
        public override object Tag
        {
            get
            {
                UI.Infrastructure.VALVARIADataRecord record = DataItem as UI.Infrastructure.VALVARIADataRecord;
                return record != null ? record.Tag : base.Tag;
            }
            set
            {
                UI.Infrastructure.VALVARIADataRecord record = DataItem as UI.Infrastructure.VALVARIADataRecord;
                if (record != null)
                {
                    record.Tag = value;
                }
                else
                {
                    base.Tag = value;
                }
            }
        }

        /// <summary>
        /// Whether the row is the grid's row for adding a new item.
        /// </summary>
        public bool IsNewlyAdded { get; set; }

        /// <summary>
        /// Makes a cell bound to the item's value under the column's binding key.
        /// </summary>
        protected override IDataCell CreateCell(DataColumn column)
        {
            BindingDataColumn bound = column as BindingDataColumn;
            if (bound == null || string.IsNullOrEmpty(bound.BindingKey))
            {
                return base.CreateCell(column);
            }
            string key = bound.BindingKey;
            System.Func<object> getter;
            System.Action<object> setter;
            int index;
            if (key.StartsWith("[") && key.EndsWith("]") && int.TryParse(key.Substring(1, key.Length - 2), out index))
            {
                getter = () =>
                {
                    UI.Infrastructure.VALVARIADataRecord record = DataItem as UI.Infrastructure.VALVARIADataRecord;
                    return record != null && index < record.DataColumns.Count ? record.DataColumns[index] : null;
                };
                setter = value =>
                {
                    UI.Infrastructure.VALVARIADataRecord record = DataItem as UI.Infrastructure.VALVARIADataRecord;
                    if (record == null) return;
                    while (record.DataColumns.Count <= index) record.DataColumns.Add(null);
                    record[index] = value;
                };
            }
            else
            {
                getter = () =>
                {
                    System.Reflection.PropertyInfo p = DataItem == null ? null : DataItem.GetType().GetProperty(key);
                    return p == null ? null : p.GetValue(DataItem);
                };
                setter = value =>
                {
                    System.Reflection.PropertyInfo p = DataItem == null ? null : DataItem.GetType().GetProperty(key);
                    if (p != null && p.CanWrite) p.SetValue(DataItem, value);
                };
            }
            object current = getter();
            if (column.DefaultDataType == DoubleType && (current == null || current is double))
            {
                return new DataCellDouble(this, column, getter, setter);
            }
            if (column.DefaultDataType == StringType)
            {
                return new DataCellText(this, column, getter, setter);
            }
            return new DataCell(this, column, getter, setter);
        }
    }
}
