// Stand-in for the host's description of a grid column before the grid makes it: binding key,
// header, type, width, tag and editing settings.
using System;
using System.Windows.Data;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A column to be made, bound to the records' values under BindingPath ("[i]").
    /// </summary>
    public class VALVARIADataField
    {
        private int _bindingMode;
        private int _cellContentHorizontalAlignment;

        /// <summary>
        /// BindingMode as its number, copied without loading WPF.
        /// </summary>
        internal int BindingModeNumber
        {
            get { return _bindingMode; }
        }

        /// <summary>
        /// CellContentHorizontalAlignment as its number, copied without loading WPF.
        /// </summary>
        internal int CellContentHorizontalAlignmentNumber
        {
            get { return _cellContentHorizontalAlignment; }
        }

        /// <summary>
        /// A field bound under that path.
        /// </summary>
        public VALVARIADataField(string bindingPath)
        {
            BindingPath = bindingPath;
            CanChangeVisibility = true;
            CanSorting = true;
        }

        /// <summary>
        /// The key the column reads each record's value under, such as "[2]".
        /// </summary>
        public string BindingPath { get; set; }

        /// <summary>
        /// The column's header.
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// The type of the column's values.
        /// </summary>
        public Type DefaultDataType { get; set; }

        /// <summary>
        /// The column's width.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// What the column stands for, such as a VALVARIADataTag.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Whether the column starts selected.
        /// </summary>
        public bool IsColumnSelected { get; set; }

        /// <summary>
        /// Whether edits are written back to the records. Kept as a number, so that the field
        /// loads without WPF.
        /// </summary>
        public BindingMode BindingMode
        {
            get { return (BindingMode)_bindingMode; }
            set { _bindingMode = (int)value; }
        }

        /// <summary>
        /// How the cells' content is aligned. Kept as a number, so that the field loads without
        /// WPF.
        /// </summary>
        public System.Windows.HorizontalAlignment CellContentHorizontalAlignment
        {
            get { return (System.Windows.HorizontalAlignment)_cellContentHorizontalAlignment; }
            set { _cellContentHorizontalAlignment = (int)value; }
        }

        /// <summary>
        /// Whether the column stays at the left while the grid scrolls.
        /// </summary>
        public bool IsFrozen { get; set; }

        /// <summary>
        /// Whether the user may sort by the column.
        /// </summary>
        public bool CanSorting { get; set; }

        /// <summary>
        /// Whether the user may hide the column.
        /// </summary>
        public bool CanChangeVisibility { get; set; }

        /// <summary>
        /// Whether the column refuses edits.
        /// </summary>
        public bool IsReadOnly { get; set; }
    
        /// <summary>
        /// The display format of the column's values, or null.
        /// </summary>
        public string ValueDisplayFormat { get; set; }
    }
}
