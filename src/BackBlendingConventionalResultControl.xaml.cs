/*
 * Shows back-blending characterization results in a tab control with a heavy stream result grid
 * and a message grid. Each non-null ViewModel assignment sets the DataContext, feeds both grids
 * the matching children by Type, refreshes the assay status bar and then swaps the tabs built from
 * AdditionalContents. One tab per old content is removed and one per new content is inserted,
 * always just before the last tab. Other callers add, remove and query tabs by a substring match
 * on their string Tag. Each selection change publishes a ribbon refresh event through the view
 * model's EventAggregator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using Infragistics.Windows.Controls;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens {
    public partial class BackBlendingConventionalResultControl : UserControl, IValvariaCommonControl {
        public static readonly DependencyProperty ViewModelProperty = 
            DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(BackBlendingConventionalResultControl), new UIPropertyMetadata(null, BackBlendingConventionalResultControl.OnViewModelPropertyChanged));

        public BackBlendingConventionalResultControl() {
            this.InitializeComponent();
        }

        /// <summary>
        /// View Model.
        /// </summary>
        public IValvariaViewModel ViewModel {
            get { return (IValvariaViewModel)this.GetValue(BackBlendingConventionalResultControl.ViewModelProperty); }
            set { this.SetValue(BackBlendingConventionalResultControl.ViewModelProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var view = d as BackBlendingConventionalResultControl;
            if (view != null && e.NewValue!= null) {
                //Attach the view model to the view through the data context.
                view.DataContext = e.NewValue;
                view.SetSubControlViewModel(e.NewValue as IValvariaViewModel);
                // The old value is passed too, because the old view model's content count decides
                // how many tabs are removed.
                view.OnViewModelChanged(e.OldValue as IValvariaViewModel, e.NewValue as IValvariaViewModel);
            }
        }

        private void SetSubControlViewModel(IValvariaViewModel vm) {
            BackBlendingConventionalResultViewModel resultVM = vm as BackBlendingConventionalResultViewModel;
            if (resultVM != null) {
                this.HeavyStreamResultGrid.ViewModel = resultVM.Children.FirstOrDefault(v => string.Equals(v.Type, "LightAndHeavyStreamResultViewModel"));
                this.MessageGrid.ViewModel = resultVM.Children.FirstOrDefault(v => string.Equals(v.Type, "VALVARIACharacterizationValidationViewModel"));
                resultVM.UpdateAssayStatusBar();
            }
        }

        /// <summary>
        /// Tabs for additional content sit right before the final tab. Example: with [A, B, X1, X2,
        /// Last] and two old contents, index 3 (X2) and then index 2 (X1) are removed, leaving [A,
        /// B, Last]; two new contents are then inserted at 2 and 3.
        /// </summary>
        private void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue) {
            // Remove extra tabitem for previous viewmodel
            if (oldValue != null) {
                var oldVm = oldValue as BackBlendingConventionalResultViewModel;
                // If the old view model is of another type, the method returns here, before any
                // tabs for the new one are added.
                if (oldVm == null)
                    return;
                foreach (var content in oldVm.AdditionalContents) {
                    this.ConvResultTab.Items.RemoveAt(this.ConvResultTab.Items.Count - 2);
                }
            }
            
            // Add extra tabitem for new viewmodel
            if (newValue != null) {
                var newVm = newValue as BackBlendingConventionalResultViewModel;
                // The new value must be a BackBlendingConventionalResultViewModel; otherwise newVm
                // is null and the loop throws.
                foreach (var content in newVm.AdditionalContents) {
                    // Each content is closed before its UIContent is placed in a new tab, and it
                    // builds its data after the tab is made but before the tab is inserted.
                    content.CloseUIContent() ;
                    var tabitem = new TabItem() { Content = content.UIContent, Header = content.HeaderString };
                    content.BuildDataToDisplay();
                    this.ConvResultTab.Items.Insert(this.ConvResultTab.Items.Count-1, tabitem);
                }
            }

        }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }
               
        public void SetupControlByViewModel(IValvariaViewModel viewModel, IValvariaViewModel assayWatcherViewModel) {
            this.ViewModel = viewModel;

            this.SetSubControlViewModel(this.ViewModel);

            this.HeavyStreamResultGrid.SetGridBinding("ViewModel.Table");
            // Both grids bind to the Table of the child view model each was given just above.
            this.MessageGrid.SetGridBinding("ViewModel.Table");
        }

        public void AddTabItem(object itemControl) {
            bool hasItem = false;
            object foundItem = null;
            foreach (var item in this.ConvResultTab.Items) {
                // itemControl must be a TabItem; every matching tab is visited, but only the last
                // match is removed before the new tab is appended at the end.
                if (IsMatchTabItemTag(item, (itemControl as TabItem).Tag)) {
                    hasItem = true;
                    foundItem = item;
                }
            }
            if (hasItem)
                this.ConvResultTab.Items.Remove(foundItem);
            this.ConvResultTab.Items.Add(itemControl);
        }

        public void RemoveTabItem(object tabItemTag) {
            TabItem foundItem = null;
            foreach (var item in this.ConvResultTab.Items) {
                // The loop stops at the first match; after removal the first remaining tab is
                // selected.
                if (IsMatchTabItemTag(item, tabItemTag)) {
                    foundItem = item as TabItem;
                    break;
                }
            }

            if (foundItem != null) {
                this.ConvResultTab.Items.Remove(foundItem);
                if (this.ConvResultTab.Items.Count > 0)
                    ((TabItem)(this.ConvResultTab.Items[0])).IsSelected = true;
            }
        }

        public bool IsTabItemSelected(object tabItemTag) {
            bool hasItem = false;
            object foundItem = null;
            // The last matching tab decides the result; no match gives false.
            foreach (var item in this.ConvResultTab.Items) {
                if (IsMatchTabItemTag(item, tabItemTag)) {
                    hasItem = true;
                    foundItem = item;
                }
            }
            if (hasItem)
                return (foundItem as TabItem).IsSelected; 
            return false;
        }

        private bool IsMatchTabItemTag(object item, object tabitemtag) {
            // A tab matches when its string Tag contains the given tag, so "Plot" matches a Tag of
            // "PlotResults"; a non-string tag reaches Contains as null, which throws
            // ArgumentNullException, and a non-TabItem item throws NullReferenceException.
            return (item as TabItem).Tag is string && ((item as TabItem).Tag as string).Contains(tabitemtag as string);
        }

        public bool CanAcceptTabItem(object TabItemTag) {
            // Both branches return true, so every tag is accepted, "Plot" included.
            if (TabItemTag is string && (TabItemTag as string).Equals("Plot")) {
                return true;
            }
            return true;
        }

        public void UpdateViews() {
        }

        public void ClearViewModelBindings() {
        }

        public void SetKeyboardFocus() {
            if (this.ConvResultTab.Items == null || this.ConvResultTab.Items.Count == 0)
                return;

            // Focus goes to the first selected tab; the items must be TabItems.
            foreach (TabItem tabItem in this.ConvResultTab.Items) {
                if (tabItem.IsSelected) {
                    Keyboard.Focus(tabItem);
                    break;
                }
            }
        }

        public void SelectTab(object TabItemTag) {
            string s = TabItemTag as string;
            // Header text must equal the tag exactly; a non-string tag matches nothing.
            foreach (TabItem tabItem in this.ConvResultTab.Items) {
                if (string.Equals(tabItem.Header.ToString(), s)) {
                    this.ConvResultTab.SelectedItem = tabItem;
                    Keyboard.Focus(tabItem);
                    break;
                }
            }
        }

        /// <summary>
        /// Fires on every selection change. When some tab's tag contains "Plot", the ribbon refresh
        /// carries "Plot" if that tab is selected, else "Unknown". With several such tabs, the last
        /// one is checked. The parent's data object must be an IValvariaAssay.
        /// </summary>
        private void ConvResultTab_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var xstab = sender as XamTabControl;
            if (xstab == null)
                return;

            bool hasItem = false;
            object foundItem = null;
            foreach (var item in this.ConvResultTab.Items) {
                // Unlike IsMatchTabItemTag, null and non-string tags are tolerated here through
                // the null check and ToString.
                if (((TabItem)item).Tag != null && ((TabItem)item).Tag.ToString().Contains("Plot")) {
                    hasItem = true;
                    foundItem = item;
                }
            }

            if (foundItem != null && hasItem && this.ViewModel != null) {
                VALVARIARefreshAssayWatcherRibbonEventArgs eventargs = new VALVARIARefreshAssayWatcherRibbonEventArgs();
                // The view model's parent must wrap an IValvariaAssay, whose uuid names the assay
                // for the ribbon.
                eventargs.AssayId = (this.ViewModel.Parent.GetDataObject() as IValvariaAssay).uuid;
                eventargs.Tag = (foundItem as TabItem).IsSelected ? "Plot" : "Unknown";
                (this.ViewModel as BackBlendingConventionalResultViewModel).EventAggregator.GetEvent<VALVARIARefreshAssayWatcherRibbonEvents>().Publish(eventargs);
            }
        }
    }
}
