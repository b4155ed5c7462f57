// Stand-in for the host's grid data source: the records a grid shows, passing on each change
// of a record's value (sender: the record; property name "[i]").
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The records of a grid, in row order.
    /// </summary>
    public class VALVARIADataCollection : INotifyPropertyChanged
    {
        private readonly ObservableCollection<VALVARIADataRecord> _dataRecords = new ObservableCollection<VALVARIADataRecord>();

        /// <summary>
        /// Raised with the record as sender when one of its values changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An empty collection.
        /// </summary>
        public VALVARIADataCollection()
        {
            _dataRecords.CollectionChanged += DataRecords_CollectionChanged;
        }

        /// <summary>
        /// The records, in row order.
        /// </summary>
        public ObservableCollection<VALVARIADataRecord> DataRecords
        {
            get { return _dataRecords; }
        }

        /// <summary>
        /// Removes every record.
        /// </summary>
        public void Clear()
        {
            foreach (VALVARIADataRecord record in _dataRecords)
            {
                record.PropertyChanged -= Record_PropertyChanged;
            }
            _dataRecords.Clear();
        }

        private void DataRecords_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (VALVARIADataRecord record in e.OldItems) record.PropertyChanged -= Record_PropertyChanged;
            }
            if (e.NewItems != null)
            {
                foreach (VALVARIADataRecord record in e.NewItems) record.PropertyChanged += Record_PropertyChanged;
            }
        }

        private void Record_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
