/*
 * Hosts the assay input screen, a tabbed user control whose ViewModel dependency property feeds
 * four child editors through bindings. Setting a non-null ViewModel asks the model to run
 * "UpdateCommandStatus". SetupControlByViewModel does the full wiring: it assigns the model, marks
 * the input, pure-component and distillation models as opened, and attaches grid bindings. It then
 * binds the children and finally sets the active screen and refreshes the status bar.
 * ClearViewModelBindings detaches the children again. Most tab-host members return fixed answers
 * or do nothing, while SelectTab and SetKeyboardFocus move keyboard focus to a tab.
 */
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for VALVARIAAssayInputControl.xaml
    /// </summary>
    public partial class VALVARIAAssayInputControl : UserControl, IValvariaCommonControl
    {
        #region Properties
        // The IAFAMViewModel property as a component in the control
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel",
          typeof(IValvariaViewModel), typeof(VALVARIAAssayInputControl), new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        /// <summary>
        /// Wraps the dependency property so bindings and code share one value; each change runs
        /// OnViewModelPropertyChanged.
        /// </summary>
        public IValvariaViewModel ViewModel
        {
            get
            {
                return (IValvariaViewModel)GetValue(ViewModelProperty);
            }
            set
            {
                SetValue(ViewModelProperty, value);
            }
        }
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // d is an instance of this control because the property is registered for this type.
            var control = (d as VALVARIAAssayInputControl);
            control.OnViewModelChanged(args.OldValue as IValvariaViewModel, args.NewValue as IValvariaViewModel);
        }

        private void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // Only a non-null new model triggers UpdateCommandStatus, and ViewModel already holds
            // newValue here; clearing ViewModel does nothing.
            if (newValue != null)
                ViewModel.RunCommand("UpdateCommandStatus", null);
        }
        #endregion

        public VALVARIAAssayInputControl()
        {
            InitializeComponent();
        }
        public void BindingViewModelToChild()
        {
            // DataContext is copied once, not bound, so later ViewModel changes update the child
            // bindings but not DataContext.
            this.DataContext = ViewModel;
            // InputSummary and OptionControl receive the whole model, while the other two receive
            // its PureComponent and DistillationData members; all are bound by path, so they
            // follow ViewModel changes.
            BindingOperations.SetBinding(InputSummary, VALVARIACompositeEditorControl.ViewModelProperty,
                                new Binding() { Source = this, Path = new PropertyPath("ViewModel") });

            BindingOperations.SetBinding(PureComponent, VALVARIACompositeEditorControl.ViewModelProperty,
                                 new Binding() { Source = this, Path = new PropertyPath("ViewModel.PureComponent") });
            BindingOperations.SetBinding(DistillationData, VALVARIACompositeEditorControl.ViewModelProperty,
                                 new Binding() { Source = this, Path = new PropertyPath("ViewModel.DistillationData") });
            BindingOperations.SetBinding(OptionControl, VALVARIAAssayOptionControl.ViewModelProperty,
                                 new Binding() { Source = this, Path = new PropertyPath("ViewModel") });
          
        }

        public void RemoveBindingViewModelFromChild()
        {
            // Clears the same four bindings that BindingViewModelToChild sets; DataContext is left
            // as it was.
            BindingOperations.ClearBinding(InputSummary, VALVARIACompositeEditorControl.ViewModelProperty);
            BindingOperations.ClearBinding(PureComponent, VALVARIACompositeEditorControl.ViewModelProperty);
            BindingOperations.ClearBinding(DistillationData, VALVARIACompositeEditorControl.ViewModelProperty);
            BindingOperations.ClearBinding(OptionControl, VALVARIAAssayOptionControl.ViewModelProperty);
        }

        /// <summary>
        /// viewModel must be a VALVARIAInputModel whose PureComponent and DistillationData are the
        /// pure-component and distillation view models, or the casts yield null and throw.
        /// ViewModel is set first, which runs UpdateCommandStatus. The screen flags are set before
        /// grids and child bindings attach, and the active screen is set before the status bar
        /// update.
        /// </summary>
        public void SetupControlByViewModel(IValvariaViewModel viewModel, IValvariaViewModel assayWatcherViewModel)
        {
            this.ViewModel = viewModel;
            (viewModel as VALVARIAInputModel).ScreenOpened = true;
            (viewModel as VALVARIAInputModel).IsfromHysysPopUp = true;
            (((VALVARIAInputModel)viewModel).PureComponent as VALVARIAPureComponentViewModel).ScreenOpened = true;
            (((VALVARIAInputModel)viewModel).DistillationData as VALVARIADistillationViewModel).ScreenOpened = true;
            this.InputSummary.SetGridBinding("ViewModel.Table");
            this.PureComponent.SetGridBinding("ViewModel.Table");
            this.DistillationData.SetGridBinding("ViewModel.Table");
            this.BindingViewModelToChild();
            (viewModel as VALVARIAInputModel).ActiveScreenViewModel = assayWatcherViewModel;
            (viewModel as VALVARIAInputModel).UpdateAssayStatusBar();
        }

        /// <summary>
        /// Requests to add or remove tabs and to update views are ignored by this control.
        /// </summary>
        public void AddTabItem(object ItemControl)
        {
        }

        public void RemoveTabItem(object TabItemTag)
        {
        }

        public void UpdateViews()
        {
        }

        /// <summary>
        /// Reports no tab as selected, whatever the tag.
        /// </summary>
        public bool IsTabItemSelected(object TabItemTag)
        {
            return false;
        }

        public bool CanAcceptTabItem(object TabItemTag)
        {
            // Refuses only the string tag "Plot"; any other tag, null included, is accepted.
            if ((TabItemTag is string) && (TabItemTag as string).Equals("Plot"))
                return false;
            return true;
        }

        public void ClearViewModelBindings()
        {
            this.RemoveBindingViewModelFromChild();
        }

        public void SetKeyboardFocus()
        {
            // Leaves focus unchanged when the tab control has no items.
            if (tiAssayInput.Items == null || tiAssayInput.Items.Count == 0)
                return;
            // Each item is cast to TabItem, so the tab control's items must be TabItems; focus
            // goes to the first selected one found.
            foreach (TabItem item in tiAssayInput.Items)
            {
                if (item.IsSelected)
                {
                    Keyboard.Focus(item);
                    break;
                }
            }
        }

        public void SelectTab(object TabItemTag)
        {
            string tabName = TabItemTag as string;
            foreach (TabItem item in tiAssayInput.Items)
            {
                // Header text and tag are compared exactly and case-sensitively; if nothing
                // matches, selection and focus stay unchanged.
                if (string.Equals(item.Header.ToString(), tabName))
                {
                    tiAssayInput.SelectedItem = item;
                    Keyboard.Focus(item);
                    break;
                }
            }
        }

        public void UpdatePropertySource()
        {
            // Only the summary editor is asked to refresh after user properties are added or
            // removed.
            InputSummary.OnAddRemoveUserProperty();
        }

        /// <summary>
        /// Opens the advanced pure-component settings of the shown assay; OK there writes them.
        /// </summary>
        private void AdvanceSet_Click(object sender, RoutedEventArgs e)
        {
            // If the model is not an input model, or its PureComponent is not a pure-component
            // model, pure is null and the click is ignored.
            VALVARIAPureComponentViewModel pure = (ViewModel as VALVARIAInputModel) == null ? null : (ViewModel as VALVARIAInputModel).PureComponent as VALVARIAPureComponentViewModel;
            if (pure == null || pure.Assay == null) return;
            // Owner ties the modal dialog to this control's window, and ShowDialog blocks until
            // the dialog closes.
            new Input.PureAdvance.PureAdvancedSetting(pure.Assay, pure.UnityContainer, pure) { Owner = Window.GetWindow(this) }.ShowDialog();
        }
    }
}
