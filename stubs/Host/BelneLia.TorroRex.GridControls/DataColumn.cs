// Stand-in for the host grid's column: a dependency object that tells bindings of its changes.
using System;
using System.ComponentModel;
using System.Windows;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// A grid column.
    /// </summary>
    public class DataColumn : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when a property of the column changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private object _tag;
        private object _header;

        /// <summary>
        /// The column's tag, such as a VALVARIADataTag.
        /// </summary>
        public object Tag
        {
            get { return _tag; }
            set
            {
                _tag = value;
                OnPropertyChanged("Tag");
            }
        }

        /// <summary>
        /// The column's header, such as its title text.
        /// </summary>
        public object Header
        {
            get { return _header; }
            set
            {
                _header = value;
                OnPropertyChanged("Header");
            }
        }

        private DataTemplate _headerContentTemplate;

        /// <summary>
        /// The template that shows the header; the grid shows the header text without one.
        /// </summary>
        public DataTemplate HeaderContentTemplate
        {
            get { return _headerContentTemplate; }
            set
            {
                _headerContentTemplate = value;
                OnPropertyChanged("HeaderContentTemplate");
            }
        }

        /// <summary>
        /// The header as text, as a header template showing the column itself reads it.
        /// </summary>
        public override string ToString()
        {
            return _header == null ? string.Empty : _header.ToString();
        }

        /// <summary>
        /// The data type of the column's cells, such as DataRow.StringType.
        /// </summary>
        public Type DefaultDataType { get; set; }

        /// <summary>
        /// Whether the column's cells refuse edits.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The column's position on screen, counted from 0.
        /// </summary>
        public int DisplayIndex { get; set; }

        /// <summary>
        /// The column's width.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Whether the whole column is selected.
        /// </summary>
        public bool IsColumnSelected { get; set; }

        /// <summary>
        /// Whether the column is shown.
        /// </summary>
        public Visibility Visibility
        {
            get { return (Visibility)_visibility; }
            set { _visibility = (int)value; }
        }

        private int _visibility;

        /// <summary>
        /// Whether the column stays at the left while the grid scrolls.
        /// </summary>
        public bool IsFrozen { get; set; }

        /// <summary>
        /// Whether the user may hide the column.
        /// </summary>
        public bool CanChangeVisibility { get; set; }

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// How many columns the header spans; 1 unless set.
        /// </summary>
        public int HeaderColumnSpan { get; set; } = 1;

        /// <summary>
        /// The control showing the column's header while the grid shows it.
        /// </summary>
        public DataColumnHeaderControl HeaderControl { get; set; }

        /// <summary>
        /// The control showing the column's header; null while the grid does not show it.
        /// </summary>
        public DataColumnHeaderControl GetHeaderControl()
        {
            return HeaderControl;
        }

        /// <summary>
        /// The controls of that type in the column's header.
        /// </summary>
        public System.Collections.Generic.IList<object> GetInnerControlByName(Type type)
        {
            System.Collections.Generic.List<object> result = new System.Collections.Generic.List<object>();
            if (HeaderControl != null)
            {
                DependencyObject found = HeaderControl.GetChildByType(type);
                if (found != null)
                {
                    result.Add(found);
                }
            }
            return result;
        }
    }
}
