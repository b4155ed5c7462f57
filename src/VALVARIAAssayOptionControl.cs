using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The options tab of an assay's input: whether the assay characterizes itself after each
    /// change, and the GC distribution ratios of its light ends.
    /// </summary>
    public class VALVARIAAssayOptionControl : UserControl
    {
        #region Properties

        /// <summary>
        /// The input view model whose assay the options belong to.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel",
            typeof(IValvariaViewModel), typeof(VALVARIAAssayOptionControl), new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        private readonly CheckBox _autoCalculate = new CheckBox();
        private readonly AFAMGCDistRatioGridControl _gcDistRatioGrid = new AFAMGCDistRatioGridControl();

        /// <summary>
        /// The input view model.
        /// </summary>
        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// The grid of the GC distribution ratios.
        /// </summary>
        public AFAMGCDistRatioGridControl GCDistRatioGrid
        {
            get { return _gcDistRatioGrid; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The auto-characterize option above the GC distribution ratios.
        /// </summary>
        public VALVARIAAssayOptionControl()
        {
            _autoCalculate.Content = VALVARIABasicScreensResource.TextAutoCharacterize;
            _autoCalculate.Margin = new Thickness(4);
            BindingOperations.SetBinding(_autoCalculate, CheckBox.IsCheckedProperty, new Binding() { Source = this, Path = new PropertyPath("ViewModel.AutoCalculate"), Mode = BindingMode.TwoWay });

            GroupBox ratios = new GroupBox() { Header = VALVARIABasicScreensResource.TextGCDistRatio, Content = _gcDistRatioGrid, Margin = new Thickness(4) };
            DockPanel panel = new DockPanel() { LastChildFill = true };
            DockPanel.SetDock(_autoCalculate, Dock.Top);
            panel.Children.Add(_autoCalculate);
            panel.Children.Add(ratios);
            Content = panel;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the GC distribution ratios of the view model's assay.
        /// </summary>
        public void InitializeLightGC()
        {
            VALVARIABasicViewModel viewModel = ViewModel as VALVARIABasicViewModel;
            IValvariaAssay assay = (viewModel == null || viewModel.Parent == null) ? null : viewModel.Parent.GetDataObject() as IValvariaAssay;
            if (assay == null)
            {
                _gcDistRatioGrid.ViewModel = null;
                return;
            }
            AFAMGCDistRatioViewModel ratioViewModel = new AFAMGCDistRatioViewModel();
            ratioViewModel.UnityContainer = viewModel.UnityContainer;
            ratioViewModel.EventAggregator = viewModel.EventAggregator;
            ratioViewModel.SetDataObject(assay);
            ratioViewModel.BuildData();
            _gcDistRatioGrid.ViewModel = ratioViewModel;
        }

        /// <summary>
        /// A new view model shows its assay's ratios.
        /// </summary>
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            VALVARIAAssayOptionControl control = d as VALVARIAAssayOptionControl;
            if (control != null && args.NewValue != null) control.InitializeLightGC();
        }

        #endregion
    }
}
