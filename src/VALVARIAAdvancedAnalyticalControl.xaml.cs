/*
 * User control that hosts the advanced analytical view and holds its view model in a dependency
 * property; once loaded, it asks that view model to build its data and then takes keyboard focus.
 */
using BelneLia.TorroRex.BasicScreens.Viewmodel.Delegate;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.View;

namespace BelneLia.TorroRex.BasicScreens
{
    public partial class VALVARIAAdvancedAnalyticalControl : UserControl
    {
        #region Constructors
        /// <summary>
        /// Construction function.
        /// </summary>
        public VALVARIAAdvancedAnalyticalControl()
        {
            InitializeComponent();

            // ViewModel is not yet assigned while the constructor runs, so data is built on
            // Loaded; WPF can raise Loaded more than once, so BuildData may run again.
            Loaded += new RoutedEventHandler(VALVARIAAdvancedAnalyticalControl_Loaded);
        }

        void VALVARIAAdvancedAnalyticalControl_Loaded(object sender, RoutedEventArgs e)
        {
            // With no view model assigned, nothing is built and focus is not taken.
            if (ViewModel == null)
                return;
            ViewModel.BuildData();
            this.Focus();
        }

        #endregion
        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        /// <summary>
        /// Registered with no default value or change callback, so assigning ViewModel alone builds
        /// nothing; only the Loaded handler does.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel",
             typeof(IValvariaViewModel),
             typeof(VALVARIAAdvancedAnalyticalControl));
    }
}
