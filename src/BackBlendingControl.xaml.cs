/*
 * Hosts the back-blending input screen: a tab control plus a heavy stream grid that shows one
 * child of the main view model. Setting ViewModel, directly or through SetupControlByViewModel,
 * makes it the DataContext and hands the grid the child whose Type is
 * "LightAndHeavyStreamViewModel". SetupControlByViewModel then binds the grid's table and pushes
 * the assay watcher into the view model. Of the tab members the control must provide, only
 * keyboard focus, header selection and the "Plot" refusal do anything.
 */
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelneLia.TorroRex.UI.Infrastructure;
using Infragistics.Windows.Controls;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens {
    public partial class BackBlendingControl : UserControl, IValvariaCommonControl {
        public static readonly DependencyProperty ViewModelProperty = 
            DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(BackBlendingControl), new UIPropertyMetadata(null, BackBlendingControl.OnViewModelPropertyChanged));

        public BackBlendingControl() {
            this.InitializeComponent();
        }

        /// <summary>
        /// View Model.
        /// </summary>
        public IValvariaViewModel ViewModel {
            get { return (IValvariaViewModel)this.GetValue(BackBlendingControl.ViewModelProperty); }
            set { this.SetValue(BackBlendingControl.ViewModelProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var view = d as BackBlendingControl;
            // A null new value is ignored, so clearing ViewModel leaves the old DataContext and
            // grid view model in place.
            if (view != null && e.NewValue!= null) {
                //Attach the view model to the view through the data context.
                view.DataContext = e.NewValue;
                view.SetSubControlViewModel(e.NewValue as IValvariaViewModel);
            }
        }

        private void SetSubControlViewModel(IValvariaViewModel vm) {
            BackBlendingViewModel blendVM = vm as BackBlendingViewModel;
            if (blendVM != null) {
                // This is an exact, case-sensitive match on Type; with no such child the grid gets
                // null.
                this.HeavyStreamGrid.ViewModel = blendVM.Children.FirstOrDefault(v => string.Equals(v.Type, "LightAndHeavyStreamViewModel"));
            }
        }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }
               
        /// <summary>
        /// viewModel must be a BackBlendingViewModel, since the casts below are not checked; the
        /// watcher becomes both AssayWatcherVM and ActiveScreenViewModel.
        /// </summary>
        public void SetupControlByViewModel(IValvariaViewModel viewModel, IValvariaViewModel assayWatcherViewModel) {
            this.ViewModel = viewModel;

            // The property callback does not run when the same view model is set again, so this
            // call still hands the grid its child.
            this.SetSubControlViewModel(viewModel);

            HeavyStreamGrid.SetGridBinding("ViewModel.Table");

            (viewModel as BackBlendingViewModel).IsfromHysysPopUp = true;
            (viewModel as BackBlendingViewModel).UpdateAssayStatusBar();
            (viewModel as BackBlendingViewModel).AssayWatcherVM = assayWatcherViewModel;
            (viewModel as BackBlendingViewModel).ActiveScreenViewModel = assayWatcherViewModel;
        }

        public void AddTabItem(object ItemControl) {
         
        }

        public void RemoveTabItem(object TabItemTag) {
        
        }

        public void UpdateViews() {
        }

        public void ClearViewModelBindings() {
        }

        public bool IsTabItemSelected(object TabItemTag) {
            return false;
        }

        /// <summary>
        /// Only the exact string "Plot" is refused; any other tag, null included, is accepted.
        /// </summary>
        public bool CanAcceptTabItem(object TabItemTag) {
            if (TabItemTag is string && (TabItemTag as string).Equals("Plot")) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every item must be a TabItem, as the loop casts each one; focus goes to the first
        /// selected tab.
        /// </summary>
        public void SetKeyboardFocus() {
            if (this.InputTab.Items == null || this.InputTab.Items.Count == 0)
                return;

            foreach (TabItem tabItem in this.InputTab.Items) {
                if (tabItem.IsSelected) {
                    Keyboard.Focus(tabItem);
                    break;
                }
            }
        }

        public void SelectTab(object TabItemTag) {
            string s = TabItemTag as string;
            // A tag that is not a string becomes null and matches no header.
            foreach (TabItem tabItem in this.InputTab.Items) {
                if (string.Equals(tabItem.Header.ToString(), s)) {
                    this.InputTab.SelectedItem = tabItem;
                    Keyboard.Focus(tabItem);
                    break;
                }
            }
        }

        public void UpdatePropertySource() { 
            this.HeavyStreamGrid.OnAddRemoveUserProperty();
        }
    }
}
