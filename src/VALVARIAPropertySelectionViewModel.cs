using System.Collections.Generic;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// A tick list of names (properties, or libraries): one row per name of OrderedProperties, in
    /// that order; "GetProperties" gives the names ticked.
    /// </summary>
    public class VALVARIAPropertySelectionViewModel : VALVARIABasicViewModel
    {
        private readonly VALVARIADataCollection _rows = new VALVARIADataCollection();
        private List<string> _orderedProperties = new List<string>();
        private DataTable _table;

        /// <summary>
        /// The names to offer, in order; BuildData makes the rows.
        /// </summary>
        public List<string> OrderedProperties
        {
            get { return _orderedProperties; }
            set { _orderedProperties = value ?? new List<string>(); }
        }

        /// <summary>
        /// The rows as a grid table: [0] ticked, [1] name.
        /// </summary>
        public DataTable Table
        {
            get { return _table; }
            private set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Makes one unticked row per name.
        /// </summary>
        public override void BuildData()
        {
            _rows.Clear();
            foreach (string name in _orderedProperties)
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(false);
                record.DataColumns.Add(name);
                _rows.DataRecords.Add(record);
            }
            BindingDataTable table = new BindingDataTable(new List<BindingDataColumn>
            {
                new BindingDataColumn("[0]") { Header = string.Empty, DefaultDataType = DataRow.BooleanType },
                new BindingDataColumn("[1]") { Header = "Name", DefaultDataType = DataRow.StringType, IsReadOnly = true }
            });
            table.ItemsSource = _rows.DataRecords;
            Table = table;
        }

        /// <summary>
        /// "GetProperties" (args: a VALVARIACommandGeneralResult) gives, as Result, the ticked
        /// names in row order.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (commandname == "GetProperties")
            {
                VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                if (result != null)
                {
                    List<string> ticked = new List<string>();
                    foreach (VALVARIADataRecord record in _rows.DataRecords)
                    {
                        if (record[0] is bool && (bool)record[0])
                        {
                            ticked.Add(record[1] as string);
                        }
                    }
                    result.Result = ticked;
                }
                return;
            }
            base.RunCommand(commandname, args);
        }
    }
}
