/*
 * Defines a bindable assay item (a name and a selection flag, each raising a change notification)
 * and a WPF user control that takes a view model through a dependency property. Assigning a
 * non-null ViewModel makes it the control's DataContext and hands it on to MainGrid. Assigning
 * null changes neither of them.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows.Media;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIASelectAssayData : System.ComponentModel.INotifyPropertyChanged
    {
        #region PRIVATE_MEMBERS
        /// <summary>
        /// Starts empty rather than null, so a default-constructed item has a non-null name.
        /// </summary>
        private string _AssayName = string.Empty;
        private bool _Selected = false;
        #endregion

        #region PUBLIC_MEMBERS
        public string AssayName
        {
            get { return _AssayName; }
            set
            {
                // Re-assigning the same value raises no PropertyChanged.
                if (value != _AssayName)
                {
                    _AssayName = value;
                    OnPropertyChanged("AssayName");
                }
            }
        }
        public bool Selected
        {
            get { return _Selected; }
            set
            {
                if (value != _Selected)
                {
                    _Selected = value;
                    OnPropertyChanged("Selected");
                }
            }
        }
        #endregion

        #region PUBLIC_METHODS
        public VALVARIASelectAssayData()
        {
        }

        /// <summary>
        /// Writes the backing fields directly, so construction raises no notifications.
        /// </summary>
        public VALVARIASelectAssayData(string name, bool select)
        {
            _AssayName = name;
            _Selected = select;
        }
        #endregion

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string property)
        {
            // Checked because the event is null until some listener, such as a binding,
            // subscribes.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }
    }

    /// <summary>
    /// Interaction logic for VALVARIABuiltInAssayLibraryControl.xaml
    /// </summary>
    public partial class VALVARIABuiltInAssayLibraryControl : System.Windows.Controls.UserControl
    {
        public VALVARIABuiltInAssayLibraryViewModel ViewModel
        {
            get { return (VALVARIABuiltInAssayLibraryViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Registered with a null default and a change callback, so each assignment of a different
        /// value goes through OnViewModelPropertyChanged.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ViewModelProperty = System.Windows.DependencyProperty.Register
            (
            "ViewModel",
            typeof(VALVARIABuiltInAssayLibraryViewModel),
            typeof(VALVARIABuiltInAssayLibraryControl),
            new System.Windows.UIPropertyMetadata(null, OnViewModelPropertyChanged)
            );

        private static void OnViewModelPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs args)
        {
            VALVARIABuiltInAssayLibraryControl control = d as VALVARIABuiltInAssayLibraryControl;
            // When ViewModel is cleared to null, the previous DataContext stays in place.
            if (args.NewValue != null)
                control.DataContext = args.NewValue;

            control.OnViewModelChanged(args.OldValue as VALVARIABuiltInAssayLibraryViewModel, args.NewValue as VALVARIABuiltInAssayLibraryViewModel);
        }

        /// <summary>
        /// Only a non-null new view model reaches MainGrid, so MainGrid keeps its last one when
        /// ViewModel is cleared.
        /// </summary>
        private void OnViewModelChanged(VALVARIABuiltInAssayLibraryViewModel oldValue, VALVARIABuiltInAssayLibraryViewModel newValue)
        {
            if (newValue != null)
            {
                MainGrid.ViewModel = newValue;
            }
        }

        public VALVARIABuiltInAssayLibraryControl()
        {
            // Must run first so that XAML-declared elements such as MainGrid exist.
            InitializeComponent();
            // RGB 239, 243, 255 is a pale blue, set in code after the XAML loads.
            this.Background = new SolidColorBrush(Color.FromRgb(239, 243, 255));
        }
    }
}
