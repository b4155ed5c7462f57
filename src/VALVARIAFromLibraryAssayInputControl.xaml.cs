/*
 * A WPF user control shows a library assay's input through three child editors, InputSummary,
 * PureComponent and DistillationData, each fed one IValvariaViewModel. SetupControlByViewModel
 * flags the model and its two child models as opened, points every child grid at its
 * ViewModel.Table and then binds each child's ViewModel to a path on this control's ViewModel.
 * ClearViewModelBindings undoes those bindings and clears DataContext. Tab lookups work on the
 * tiAssayInput tab control. The enable-edit button runs the model's EnableEdit command and then
 * asks a sibling input node to navigate to itself.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for VALVARIAFromLibraryAssayInputControl.xaml
    /// </summary>
    public partial class VALVARIAFromLibraryAssayInputControl : UserControl, IValvariaCommonControl
    {
        /// <summary>
        /// ViewModel is a dependency property so that the Binding objects built in
        /// BindingViewModelToChild, which use this control as Source, see later changes to it; a
        /// new value alone does not set DataContext.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(VALVARIAFromLibraryAssayInputControl),
            new UIPropertyMetadata(null, new PropertyChangedCallback(OnViewModelPropertyChanged)));

        public VALVARIAFromLibraryAssayInputControl()
        {
            InitializeComponent();
        }

        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// The static callback is required by the registration; it forwards the old and new values
        /// to the instance, and the 'as' casts turn values of any other type into null.
        /// </summary>
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            ((VALVARIAFromLibraryAssayInputControl)d).OnViewModelChanged(args.OldValue as IValvariaViewModel, args.NewValue as IValvariaViewModel);
        }

        private void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
        }

        public void BindingViewModelToChild()
        {
            // DataContext takes the ViewModel value once, while the three child bindings below
            // track the ViewModel property, so only the bindings follow a later ViewModel change.
            this.DataContext = this.ViewModel;
            BindingOperations.SetBinding(InputSummary, VALVARIACompositeEditorControl.ViewModelProperty, new System.Windows.Data.Binding() { Source = this, Path = new PropertyPath("ViewModel") });
            // Binding through ViewModel.PureComponent reads that property on the model; on a
            // VALVARIAFromLibraryInputModel the first read creates the child view model.
            BindingOperations.SetBinding(PureComponent, VALVARIACompositeEditorControl.ViewModelProperty, new System.Windows.Data.Binding() { Source = this, Path = new PropertyPath("ViewModel.PureComponent") });
            BindingOperations.SetBinding(DistillationData, VALVARIACompositeEditorControl.ViewModelProperty, new System.Windows.Data.Binding() { Source = this, Path = new PropertyPath("ViewModel.DistillationData") });

        }

        public void RemoveBindingViewModelFromChild()
        {
            this.DataContext = null;
            // ClearBinding removes the local value, so each child's ViewModel falls back to its
            // non-local value.
            BindingOperations.ClearBinding(InputSummary, VALVARIACompositeEditorControl.ViewModelProperty);
            BindingOperations.ClearBinding(PureComponent, VALVARIACompositeEditorControl.ViewModelProperty);
            BindingOperations.ClearBinding(DistillationData, VALVARIACompositeEditorControl.ViewModelProperty);
        }

        /// <summary>
        /// The order matters. ScreenOpened is set on this model before PureComponent and
        /// DistillationData are first read, because those getters copy ScreenOpened into the child
        /// models they create. viewModel must be an VALVARIAFromLibraryInputModel; any other type
        /// throws on the first cast.
        /// </summary>
        public void SetupControlByViewModel(IValvariaViewModel viewModel, IValvariaViewModel assayWatcherViewModel)
        {
            // The bindings set further down read this property when they are created, so it is
            // assigned first.
            this.ViewModel = viewModel;
            (viewModel as VALVARIAFromLibraryInputModel).ScreenOpened = true;
            (viewModel as VALVARIAFromLibraryInputModel).IsfromHysysPopUp = true;

            (((VALVARIAFromLibraryInputModel)viewModel).PureComponent as VALVARIAFromLibraryPureComponentViewModel).ScreenOpened = true;
            (((VALVARIAFromLibraryInputModel)viewModel).DistillationData as VALVARIAFromLibraryDistillationViewModel).ScreenOpened = true;

            // Each child grid reads Table from its own ViewModel: the summary grid gets the input
            // model's table, and the other two get their child models' tables.
            InputSummary.SetGridBinding("ViewModel.Table");
            PureComponent.SetGridBinding("ViewModel.Table");
            DistillationData.SetGridBinding("ViewModel.Table");
            // After binding, the model gets assayWatcherViewModel as its active screen and
            // refreshes its status bar.
            BindingViewModelToChild();
            (viewModel as VALVARIAFromLibraryInputModel).ActiveScreenViewModel = assayWatcherViewModel;
            (viewModel as VALVARIAFromLibraryInputModel).UpdateAssayStatusBar();
        }

        public void AddTabItem(object ItemControl)
        {
        }

        public void RemoveTabItem(object TabItemTag)
        {
        }

        public void UpdateViews()
        {
        }

        public bool IsTabItemSelected(object TabItemTag)
        {
            return false;
        }

        /// <summary>
        /// Only the string tag "Plot" is refused; any other value, including null or a non-string,
        /// is accepted.
        /// </summary>
        public bool CanAcceptTabItem(object TabItemTag)
        {
            if (TabItemTag is string && ((string)TabItemTag).Equals("Plot"))
            {
                return false;
            }
            else
                return true;
        }

        public void ClearViewModelBindings()
        {
            RemoveBindingViewModelFromChild();
        }

        /// <summary>
        /// Gives keyboard focus to the first selected tab item and returns early when there are no
        /// items; each item must be a TabItem or the foreach cast throws.
        /// </summary>
        public void SetKeyboardFocus()
        {
            if (this.tiAssayInput.Items == null || this.tiAssayInput.Items.Count == 0)
                return;
            foreach (TabItem item in this.tiAssayInput.Items)
            {
                if (item.IsSelected)
                {
                    Keyboard.Focus(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Compares the tag, as a string, with each item's Header text using an exact,
        /// case-sensitive match; a non-string tag becomes null and will not equal a non-null
        /// header. Only the first match is selected and focused.
        /// </summary>
        public void SelectTab(object TabItemTag)
        {
            string tabName = TabItemTag as string;
            foreach (TabItem item in this.tiAssayInput.Items)
            {
                if (string.Equals(item.Header.ToString(), tabName))
                {
                    this.tiAssayInput.SelectedItem = item;
                    Keyboard.Focus(item);
                    break;
                }
            }
        }

        /// <summary>
        /// The work is queued on the dispatcher at Normal priority. On a
        /// VALVARIAFromLibraryInputModel, EnableEdit replaces that node in the parent's Children
        /// with a new input node, and the lookup below then searches the parent's children by Type
        /// string for the input node to navigate to.
        /// </summary>
        public void btnEnableEdit_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(()=>
            {
                var parent = this.ViewModel.Parent;
                this.ViewModel.RunCommand("EnableEdit", null);
                if (parent != null)
                {
                    var inputVM = parent.Children.FirstOrDefault(v => string.Equals(v.Type, "VALVARIAInputViewModel"));
                    if (inputVM != null)
                    {
                        inputVM.RunCommand("NavigatorToSelf", null);
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        public VALVARIABasicScreen HostScreen { get; set; }

        /// <summary>
        /// Only the summary editor is refreshed after a user property is added or removed; the two
        /// child editors are not called.
        /// </summary>
        public void UpdatePropertySource()
        {
            InputSummary.OnAddRemoveUserProperty();
        }
    }
}
