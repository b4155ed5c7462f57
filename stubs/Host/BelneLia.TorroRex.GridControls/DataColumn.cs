// Stand-in for the host grid's column: a dependency object that tells bindings of its changes.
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

        /// <summary>
        /// The column's tag, such as a VALVARIADataTag.
        /// </summary>
        public object Tag { get; set; }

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
    }
}
