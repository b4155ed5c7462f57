namespace BelneLia.TorroRex.BasicScreens
{
    using System.ComponentModel;
    using BelneLia.TorroRex.Infrastructure;

    /// <summary>
    /// One row of the assay description list: an item that can be ticked to show it as a column.
    /// </summary>
    public class VALVARIAAssayDescriptionViewModel : INotifyPropertyChanged
    {
        private bool _isChecked;
        private bool _isChanged;

        /// <summary>
        /// Initializes a new instance of the VALVARIAAssayDescriptionViewModel class.
        /// </summary>
        /// <param name="descriptionType">The description item.</param>
        /// <param name="displayName">The text shown for it.</param>
        public VALVARIAAssayDescriptionViewModel(ValvariaDescriptionItemType descriptionType, string displayName)
        {
            this.DescriptionType = descriptionType;
            this.DisplayName = displayName;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the description item.
        /// </summary>
        public ValvariaDescriptionItemType DescriptionType { get; private set; }

        /// <summary>
        /// Gets the text shown for the item.
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Gets or sets whether the item is shown as a column; a change marks the row changed.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return this._isChecked;
            }

            set
            {
                if (this._isChecked != value)
                {
                    this._isChecked = value;
                    this.IsChanged = true;
                    this.OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the tick was changed since the list was set up.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return this._isChanged;
            }

            set
            {
                this._isChanged = value;
                this.OnPropertyChanged("IsChanged");
            }
        }

        /// <summary>
        /// Raises PropertyChanged.
        /// </summary>
        /// <param name="name">The property name.</param>
        private void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
