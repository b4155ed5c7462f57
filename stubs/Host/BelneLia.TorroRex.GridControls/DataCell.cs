// Stand-in for the host grid's cell: holds its value, or reads and writes it through the
// getter and setter of a bound row (the item's value under the column's binding key).
using System;
using System.Collections;
using System.Windows;
using System.Windows.Media;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// A grid cell.
    /// </summary>
    public class DataCell : IDataCell
    {
        private readonly Func<object> _getValue;
        private readonly Action<object> _setValue;
        private object _value;
        private Type _valueType;

        // The font's style and weight, boxed, so that a cell loads without WPF.
        private object _fontStyle;
        private object _fontWeight;

        /// <summary>
        /// A cell of that row and column; with a getter and setter its value lives in the bound item.
        /// </summary>
        public DataCell(DataRow row, DataColumn column, Func<object> getValue, Action<object> setValue)
        {
            Row = row;
            Column = column;
            _getValue = getValue;
            _setValue = setValue;
        }

        /// <summary>
        /// The cell's font style.
        /// </summary>
        public FontStyle FontStyle
        {
            get { return _fontStyle == null ? FontStyles.Normal : (FontStyle)_fontStyle; }
            set { _fontStyle = value; }
        }

        /// <summary>
        /// The cell's text colour.
        /// </summary>
        public Brush Foreground { get; set; }

        /// <summary>
        /// The cell's font weight.
        /// </summary>
        public FontWeight FontWeight
        {
            get { return _fontWeight == null ? FontWeights.Normal : (FontWeight)_fontWeight; }
            set { _fontWeight = value; }
        }

        /// <summary>
        /// The cell's background.
        /// </summary>
        public Brush Background { get; set; }

        /// <summary>
        /// The row holding the cell.
        /// </summary>
        public DataRow Row { get; private set; }

        /// <summary>
        /// The column holding the cell.
        /// </summary>
        public DataColumn Column { get; private set; }

        /// <summary>
        /// The cell's value; a bound cell reads and writes its item.
        /// </summary>
        public object Value
        {
            get { return _getValue != null ? _getValue() : _value; }
            set
            {
                if (_setValue != null)
                {
                    _setValue(value);
                }
                else
                {
                    _value = value;
                }
            }
        }

        /// <summary>
        /// The value as text; empty when there is none.
        /// </summary>
        public string ValueAsString
        {
            get
            {
                object value = Value;
                return value == null ? string.Empty : value.ToString();
            }
        }

        /// <summary>
        /// The type of the value: the type set, else a number's or text's type; an empty cell
        /// takes its column's type.
        /// </summary>
        public Type ValueType
        {
            set { _valueType = value; }
            get
            {
                if (_valueType != null) return _valueType;
                object value = Value;
                if (value == null)
                {
                    return Column != null && Column.DefaultDataType != null ? Column.DefaultDataType : DataRow.StringType;
                }
                return value is double ? DataRow.DoubleType : value.GetType();
            }
        }

        /// <summary>
        /// How the cell edits its value.
        /// </summary>
        public CellUIType UIType { get; set; }

        /// <summary>
        /// The choices of a combo box cell.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }

        /// <summary>
        /// Whether the cell refuses edits.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The input mask of a number cell.
        /// </summary>
        public string Mask { get; set; }

        /// <summary>
        /// A caller's own marker.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// The cell's data: the cell itself.
        /// </summary>
        public virtual IDataCell Data
        {
            get { return this; }
        }

        /// <summary>
        /// The control showing the cell; null while it is not shown.
        /// </summary>
        public GridControlCell HostControl { get; set; }

        /// <summary>
        /// The image shown before the cell's content.
        /// </summary>
        public ImageSource PrefixImage { get; set; }

        /// <summary>
        /// The cell's tooltip.
        /// </summary>
        public object Tooltip { get; set; }

        /// <summary>
        /// How the cell's content is aligned.
        /// </summary>
        public HorizontalAlignment ContentHorizontalAlignment { get; set; }

        /// <summary>
        /// Whether the cell enters edit mode when it gets the focus; true unless set.
        /// </summary>
        public bool ShouldEnterEditModeWhenFocused { get; set; } = true;

        /// <summary>
        /// The margin around the cell's content.
        /// </summary>
        public Thickness Margin { get; set; }
    }

    /// <summary>
    /// A cell of a number column that holds a number or nothing.
    /// </summary>
    public class DataCellDouble : DataCell
    {
        /// <summary>
        /// A number cell of that row and column.
        /// </summary>
        public DataCellDouble(DataRow row, DataColumn column, Func<object> getValue, Action<object> setValue)
            : base(row, column, getValue, setValue)
        {
        }
    }

    /// <summary>
    /// A cell of a text column: its value as text.
    /// </summary>
    public class DataCellText : DataCell
    {
        /// <summary>
        /// A text cell of the row and column, reading and writing through the getter and setter
        /// when given.
        /// </summary>
        public DataCellText(DataRow row, DataColumn column, Func<object> getValue, Action<object> setValue)
            : base(row, column, getValue, setValue)
        {
        }

        /// <summary>
        /// The value as text; null when there is none.
        /// </summary>
        public new string Value
        {
            get
            {
                object value = base.Value;
                return value == null ? null : value.ToString();
            }
            set { base.Value = value; }
        }
    }
}
