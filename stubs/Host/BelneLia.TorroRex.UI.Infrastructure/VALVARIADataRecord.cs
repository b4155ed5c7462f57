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
        private readonly List<object> _dataColumns = new List<object>();

        /// <summary>
        /// Raised when a value changes, with the property name "[i]" of its index.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The row's values, in column order.
        /// </summary>
        public List<object> DataColumns
        {
            get { return _dataColumns; }
        }

        /// <summary>
        /// What the row stands for, such as a cut or a VALVARIADataTag.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// The value at that index; setting it raises PropertyChanged with "[index]".
        /// </summary>
        public object this[int index]
        {
            get { return _dataColumns[index]; }
            set
            {
                _dataColumns[index] = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("[" + index + "]"));
                }
            }
        }
    }
}
