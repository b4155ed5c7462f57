// Stand-in for the host's bound grid column made from a VALVARIADataField, taking its settings.
using BelneLia.TorroRex.GridControls.Bindings;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A bound column with the header, type, width, tag and editing settings of a field.
    /// </summary>
    public class VALVARIADataColumnWithSetting : BindingDataColumn
    {
        /// <summary>
        /// The column of that field.
        /// </summary>
        public VALVARIADataColumnWithSetting(VALVARIADataField field)
            : base(field.BindingPath)
        {
            Field = field;
            Header = field.Header;
            DefaultDataType = field.DefaultDataType;
            Width = field.Width;
            Tag = field.Tag;
            IsColumnSelected = field.IsColumnSelected;
            // Copied as numbers, so that making a column loads no WPF type.
            BindingModeNumber = field.BindingModeNumber;
            CellContentHorizontalAlignmentNumber = field.CellContentHorizontalAlignmentNumber;
            IsFrozen = field.IsFrozen;
            CanSorting = field.CanSorting;
            CanChangeVisibility = field.CanChangeVisibility;
            IsReadOnly = field.IsReadOnly;
        }

        /// <summary>
        /// The column bound to <paramref name="bindingPath"/> (such as "[0]"), its settings given
        /// afterwards.
        /// </summary>
        public VALVARIADataColumnWithSetting(string bindingPath)
            : this(new VALVARIADataField(bindingPath))
        {
        }

        private bool? _isChecked = false;

        /// <summary>
        /// The state of the header's check box (null when mixed); a change is notified.
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// The field the column was made from.
        /// </summary>
        public VALVARIADataField Field { get; private set; }

        /// <summary>
        /// The template of the column's cells when not editing.
        /// </summary>
        public System.Windows.Controls.ControlTemplate NormalTemplate { get; set; }

        /// <summary>
        /// The colour of the column's header text.
        /// </summary>
        public System.Windows.Media.Brush FontColor { get; set; }

        /// <summary>
        /// The weight of the column's header text.
        /// </summary>
        public System.Windows.FontWeight FontWeight
        {
            get { return _fontWeight == null ? System.Windows.FontWeights.Normal : (System.Windows.FontWeight)_fontWeight; }
            set { _fontWeight = value; }
        }

        /// <summary>
        /// FontWeight, boxed, so that the column loads without WPF.
        /// </summary>
        private object _fontWeight;
    }
}
