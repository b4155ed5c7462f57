namespace BelneLia.TorroRex.BasicScreens
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using BelneLia.TorroRex.UI.Infrastructure;

    /// <summary>
    /// Content of a user assay library screen: the library's grid, sharing this control's view
    /// model.
    /// </summary>
    public partial class VALVARIAUserAssayLibraryControl : UserControl
    {
        /// <summary>
        /// The view model property; setting it sets the DataContext and the grid's view model.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel",
            typeof(VALVARIAUserAssayLibraryViewModel),
            typeof(VALVARIAUserAssayLibraryControl),
            new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        /// <summary>
        /// Initializes a new instance of the VALVARIAUserAssayLibraryControl class.
        /// </summary>
        public VALVARIAUserAssayLibraryControl()
        {
            this.InitializeComponent();
            this.Background = new SolidColorBrush(Color.FromRgb(239, 243, 255));
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        public VALVARIAUserAssayLibraryViewModel ViewModel
        {
            get { return (VALVARIAUserAssayLibraryViewModel)this.GetValue(ViewModelProperty); }
            set { this.SetValue(ViewModelProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            VALVARIAUserAssayLibraryControl control = (VALVARIAUserAssayLibraryControl)d;
            if (args.NewValue != null)
            {
                control.DataContext = args.NewValue;
                control.MainGrid.ViewModel = (IValvariaViewModel)args.NewValue;
            }
        }
    }
}
