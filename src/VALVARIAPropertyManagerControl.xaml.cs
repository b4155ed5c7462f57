/*
 * Provides a UserControl that hosts MainGrid and exposes a ViewModel dependency property. When a
 * non-null view model is set, the change callback makes it the control's DataContext and passes it
 * on to MainGrid.ViewModel. Setting the property to null changes neither the DataContext nor the
 * grid. The constructor also gives the control a fixed light blue background.
 */
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Grids;
using BelneLia.TorroRex.Analytics;
using System.Windows.Media;
using BelneLia.TorroRex.GridControls.RecordExtend;
using BelneLia.TorroRex.UIExtend;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.ServiceLayer;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Data;
using System.Windows.Interop;
using Microsoft.Practices.Composite.Presentation.Commands;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;


namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for VALVARIAPropertyManagerControl.xaml
    /// </summary>
    public partial class VALVARIAPropertyManagerControl : UserControl
    {
        /// <summary>
        /// Registered with a change callback, so every assignment, whether through XAML binding or
        /// the CLR wrapper, reaches OnViewModelPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel",
                            typeof(VALVARIAPropertyManagerViewModel),
                            typeof(VALVARIAPropertyManagerControl),
                            new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        public VALVARIAPropertyManagerControl()
        {
            InitializeComponent();

            this.Background = new SolidColorBrush(Color.FromRgb(239, 243, 255));
            
        }

        public VALVARIAPropertyManagerViewModel ViewModel
        {
            get { return (VALVARIAPropertyManagerViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            VALVARIAPropertyManagerControl control = d as VALVARIAPropertyManagerControl;
            // Clearing the property leaves the previous DataContext in place, because only
            // non-null values are assigned.
            if (args.NewValue != null)
            {
                control.DataContext = args.NewValue;
            }
            control.OnViewModelChanged(args.OldValue as VALVARIAPropertyManagerViewModel, args.NewValue as VALVARIAPropertyManagerViewModel);
        }

        private void OnViewModelChanged(VALVARIAPropertyManagerViewModel oldValue, VALVARIAPropertyManagerViewModel newValue)
        {
            // A null view model is ignored here too, so the grid keeps the last one it was given.
            if (newValue != null)
            {
                MainGrid.ViewModel = newValue;
            }

        }

    }

}
