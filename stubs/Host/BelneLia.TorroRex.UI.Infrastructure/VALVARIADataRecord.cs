// Stand-in for the host's grid record: a plain holder of one row's values that tells bindings
// of each change. Free of WPF types.
using System.Collections.Generic;
using System.ComponentModel;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// One row of values, read by index; a grid column bound to key "[i]" shows value i.
    /// </summary>
    public class VALVARIADataRecord : INotifyPropertyChanged
    {
        private VALVARIADataColumnCollection _dataColumns = new VALVARIADataColumnCollection();

        /// <summary>
        /// Raised when a value changes, with the property name "[i]" of its index.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The row's values, in column order (the host's observable collection of them).
        /// </summary>
        public VALVARIADataColumnCollection DataColumns
        {
            get { return _dataColumns; }
            set { _dataColumns = value ?? new VALVARIADataColumnCollection(); }
        }

        /// <summary>
        /// What the row stands for, such as a cut or a VALVARIADataTag.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// The value at that index; setting another value raises PropertyChanged with "[index]" and
        /// the old and new value (writing the value it holds raises nothing).
        /// </summary>
        public object this[int index]
        {
            get { return _dataColumns[index]; }
            set
            {
                object oldValue = _dataColumns[index];
                if (Equals(oldValue, value))
                {
                    return;
                }
                _dataColumns[index] = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedWithValueEventArgs("[" + index + "]", oldValue, value));
                }
            }
        }
    }

    /// <summary>
    /// The values of a record: an observable collection of objects that also gives them as an
    /// array.
    /// </summary>
    public class VALVARIADataColumnCollection : System.Collections.ObjectModel.ObservableCollection<object>
    {
        /// <summary>
        /// The values, in order, as a new array.
        /// </summary>
        public object[] ToArray()
        {
            object[] values = new object[Count];
            CopyTo(values, 0);
            return values;
        }
    }
}
