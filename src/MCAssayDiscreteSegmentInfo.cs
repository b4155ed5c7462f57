using System;
using System.ComponentModel;
using System.Linq;

namespace BelneLia.TorroRex.BasicScreens {
    /// <summary>
    /// This class holds one segment's information, and its check status
    /// </summary>
    public class MCAssayDiscreteSegmentInfo : INotifyPropertyChanged {
        /// <summary>
        /// Event for information chanaged in Segment
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property changed event called
        /// </summary>
        /// <param name="property">Property name</param>
        protected void OnPropertyChanged(string property) {
            // PropertyChanged is raised only when a handler is attached; with no subscribers the
            // call does nothing.
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// This isChecked value means, when present the segment's check status
        /// </summary>
        public bool IsChecked {
            // _isChecked starts true, so a newly added segment is checked until the user clears
            // it.
            get { return _isChecked; }
            set {
                _isChecked = value;
                // Notification is raised on every assignment, even when the value does not change.
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Gets or Sets Segment's ClassName
        /// </summary>
        public string ClassName {
            // ClassName is the key the selection dialog groups checked segments under. It starts
            // as an empty string and is null only if null is assigned.
            get { return _ClassName; }
            set {
                _ClassName = value;
                OnPropertyChanged("ClassName");
            }
        }

        /// <summary>
        /// Gets or Sets Segment's name for UI
        /// </summary>
        public string SegmentNameUI {
            get { return _SegmentNameUI; }
            set {
                _SegmentNameUI = value;
                OnPropertyChanged("SegmentNameUI");
            }
        }

        /// <summary>
        /// Gets or Sets Segment's name for Engine
        /// </summary>
        public string SegmentNameEngine {
            get { return _SegmentNameEngine; }
            set {
                _SegmentNameEngine = value;
                OnPropertyChanged("SegmentNameEngine");
            }
        }

        /// <summary>
        /// Gets or Sets Display Index, Display Index read from prop-sets is one base,
        /// Zero based but individual display indexes are stored in the list index
        /// </summary>
        public string DisplayID {
            get { return _DisplayID; }
            set {
                _DisplayID = value;
                OnPropertyChanged("DisplayID");
            }
        }

        /// <summary>
        /// IsChecked member
        /// </summary>
        private bool _isChecked = true;

        /// <summary>
        /// ClassName member
        /// </summary>
        private string _ClassName = string.Empty;

        /// <summary>
        /// SegmentNameUI member
        /// </summary>
        private string _SegmentNameUI = string.Empty;

        /// <summary>
        /// SegmentNameEngine member
        /// </summary>
        private string _SegmentNameEngine = string.Empty;

        /// <summary>
        /// DisplayID member
        /// </summary>
        private string _DisplayID = string.Empty;
    }
}
