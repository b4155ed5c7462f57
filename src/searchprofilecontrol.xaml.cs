/*
 * A profile search dialog. The Region and Country lists, three text boxes and a condition grid
 * together build the Conditions list of a ProfileSearchViewModel, and each change reapplies that
 * list to the result grid. Most handlers edit one condition in place by field name: they add it,
 * update its operand, or remove it when the input is empty or is the "all" entry. A change in the
 * condition grid instead rebuilds the whole list. Selecting in the result grid stores the index-0
 * value of the last visited record in SelectedProfile and enables the use-profile button. The use,
 * cancel and cell double-click paths then set bUseProfile and DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using Filter = BelneLia.TorroRex.GridControls.Filter;

namespace BelneLia.TorroRex.BasicScreens
{
    public partial class SearchProfileControl
    {
        // IValvariaViewModel to interact with controls

        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(SearchProfileControl), new UIPropertyMetadata(null,
   new PropertyChangedCallback(OnViewModelPropertyChanged)));
        /// <summary>
        /// Supplies the condition grid's view model through the binding made in the constructor. It
        /// has no change callback. ConditionGrid_ConditionChanged, GetFilterTable and ResetFilter
        /// read it directly.
        /// </summary>
        public static readonly DependencyProperty FilterViewModelProperty = DependencyProperty.Register("FilterViewModel", typeof(IValvariaViewModel), typeof(SearchProfileControl), new UIPropertyMetadata(null));
        /// <summary>
        /// Holds the string at index 0 of the record picked in the result grid. GetSelectedItem
        /// resets it to null on every selection change in the main grid.
        /// </summary>
        public static readonly DependencyProperty SelectedProfileProperty = DependencyProperty.Register("SelectedProfile", typeof(string), typeof(SearchProfileControl), new UIPropertyMetadata(null));

        static SearchProfileControl()
        {
            // Registered once per class, so the Help command routes to VALVARIAHelpProvider for
            // every instance of this window.
            CommandManager.RegisterClassCommandBinding(typeof(SearchProfileControl), new CommandBinding(ApplicationCommands.Help, BelneLia.TorroRex.UI.Infrastructure.VALVARIAHelpProvider.HelpExecuted, BelneLia.TorroRex.UI.Infrastructure.VALVARIAHelpProvider.CanExecuteHelp));
        }

        // Constructor

        public SearchProfileControl()
        {
            // Must run first, because every binding below uses the named controls it creates.
            InitializeComponent();

            // Bind constants
            Region.SetBinding(ItemsControl.ItemsSourceProperty, new Binding { Source = this, Path = new PropertyPath("ViewModel.RegionList"), Mode = BindingMode.OneWay });
            // Both lists bind through this control's own ViewModel property, so assigning a new
            // ViewModel refreshes their items. OneWay means the lists never write back to
            // RegionList or CountryList.
            Country.SetBinding(ItemsControl.ItemsSourceProperty, new Binding { Source = this, Path = new PropertyPath("ViewModel.CountryList"), Mode = BindingMode.OneWay });

            // Bind grids
            ConditionGrid.SetBinding(VALVARIACompositeEditorControl.ViewModelProperty, new Binding { Source = this, Path = new PropertyPath("FilterViewModel") });
            // The condition grid works on FilterViewModel and the result grid on ViewModel. Each
            // grid is then pointed at the Table of its view model through SetGridBinding.
            ProfileResultGrid.SetBinding(VALVARIACompositeEditorControl.ViewModelProperty, new Binding { Source = this, Path = new PropertyPath("ViewModel") });

            ((VALVARIACompositeEditorControl)ConditionGrid).SetGridBinding("ViewModel.Table");
            // Any edit in the condition grid triggers a full rebuild of the condition list rather
            // than an in-place update.
            ConditionGrid.ConditionChanged += (ConditionGrid_ConditionChanged);

            ProfileResultGrid.SetGridBinding("ViewModel.Table");

            // Update field when selection is changed
            ProfileResultGrid.MainGrid.SelectionChanged += MainGrid_SelectionChanged;
        }

        /// <summary>
        /// Rebuilds the whole condition list from the current controls. The list is cleared first
        /// so no field gets two conditions. Nothing happens unless ViewModel is a
        /// ProfileSearchViewModel and FilterViewModel is a VALVARIAPropertyFilterViewModel.
        /// </summary>
        private void ConditionGrid_ConditionChanged(object sender, EventArgs e)
        {
            var vm = this.ViewModel as ProfileSearchViewModel;
            if(vm == null )
            {
                return;
            }
            if (this.FilterViewModel != null)
            {
                var FilterVM = this.FilterViewModel as VALVARIAPropertyFilterViewModel;

                if (FilterVM != null)
                {
                    vm.Conditions.Clear();
                    var propertyConditions = FilterVM.GetPropertyFilter();
                    // A selection equal to the localized all-regions text means no region
                    // restriction, so no condition is added. Country below follows the same rule
                    // with the all-countries text.
                    if (Region.SelectedValue != null && !Region.SelectedValue.ToString().Equals(VALVARIAShellResource.TextAllRegions))
                    {
                        vm.Conditions.Add(new VALVARIAItemFilterCondition { FieldName = "Region", Operator = Filter.DataColumnFilterOperator.Equal, Operand = Region.SelectedValue.ToString() });
                    }
                    if (Country.SelectedValue != null && !Country.SelectedValue.ToString().Equals(VALVARIAShellResource.TextAllCountries))
                    {
                        vm.Conditions.Add(new VALVARIAItemFilterCondition { FieldName = "Country", Operator = Filter.DataColumnFilterOperator.Equal, Operand = Country.SelectedValue.ToString() });
                    }

                    // Text boxes give BeginsWith conditions, so typing "Ab" keeps only values that
                    // start with "Ab". Empty text adds no condition for that field.
                    if (!string.IsNullOrEmpty(OilFilter.Text))
                    {
                        vm.Conditions.Add(new VALVARIAItemFilterCondition { FieldName = "Oil", Operator = Filter.DataColumnFilterOperator.BeginsWith, Operand = OilFilter.Text });
                    }

                    if (!string.IsNullOrEmpty(FieldFilter.Text))
                    {
                        vm.Conditions.Add(new VALVARIAItemFilterCondition { FieldName = "Field", Operator = Filter.DataColumnFilterOperator.BeginsWith, Operand = FieldFilter.Text });
                    }

                    if (!string.IsNullOrEmpty(ProfileNameFilter.Text))
                    {
                        vm.Conditions.Add(new VALVARIAItemFilterCondition { FieldName = "ProfileName", Operator = Filter.DataColumnFilterOperator.BeginsWith, Operand = ProfileNameFilter.Text });
                    }

                    // Property conditions from the filter grid are appended after the fixed
                    // Region, Country, Oil, Field and ProfileName conditions.
                    foreach (var item in propertyConditions)
                    {
                        vm.Conditions.Add(item);
                    }

                    // Display units are taken from the filter view model on every rebuild and set
                    // before the filter is applied.
                    vm.DisplayUnits = FilterVM.GetFilterUnits();
                    ApplyFilterOnAssayGrid();
                }
            }
        }


        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public static void OnViewModelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var control = sender as SearchProfileControl;
        }

        /// <summary>
        /// Requires FilterViewModel to be a VALVARIAPropertyFilterViewModel, because with any other
        /// type the cast yields null and reading Table throws NullReferenceException. A Table of
        /// another type makes the method return null.
        /// </summary>
        public BindingDataTable GetFilterTable()
        {
            return (this.FilterViewModel as VALVARIAPropertyFilterViewModel).Table as BindingDataTable; 
        }

        /// <summary>
        /// Updates only the Region condition instead of rebuilding the list. If a Region condition
        /// holds "Y" and the user selects "X", its operand becomes "X". Selecting the all-regions
        /// entry or an empty value removes the condition.
        /// </summary>
        private void Region_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = this.ViewModel as ProfileSearchViewModel;
            if( vm == null )
            {
                return;
            }

            // Finds the first condition named Region; the in-place updates below keep at most one
            // such condition.
            var condition = vm.Conditions.FirstOrDefault(c => c.FieldName.Equals("Region"));

            // An event with no added item, such as a selection cleared to nothing, is ignored. The
            // condition and RegionFilterItem then keep their old values.
            if (e.AddedItems.Count > 0 && e.AddedItems[0] != null)
            {
                if (e.AddedItems[0].ToString().Equals(VALVARIAShellResource.TextAllRegions) || string.IsNullOrEmpty(e.AddedItems[0].ToString()))
                {
                    if (condition != null) vm.Conditions.Remove(condition);
                }
                else
                {
                    if (condition != null)
                        condition.Operand = e.AddedItems[0].ToString();
                    else
                        vm.Conditions.Add(new VALVARIAItemFilterCondition { FieldName = "Region", Operator = Filter.DataColumnFilterOperator.Equal, Operand = e.AddedItems[0].ToString() });
                }
                
                // Records the chosen text even when it is the all-regions entry and the condition
                // was just removed.
                vm.RegionFilterItem = e.AddedItems[0].ToString();

                ApplyFilterOnAssayGrid();
            }
        }

        /// <summary>
        /// Follows the same steps as Region_SelectionChanged for the Country field, using the
        /// all-countries text, and ends by setting CountryFilterItem.
        /// </summary>
        private void Country_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = this.ViewModel as ProfileSearchViewModel;
            if (vm == null)
            {
                return;
            }

            var condition = vm.Conditions.FirstOrDefault(c => c.FieldName.Equals("Country"));

            if (e.AddedItems.Count >0 && e.AddedItems[0] != null)
            {
                if (e.AddedItems[0].ToString().Equals(VALVARIAShellResource.TextAllCountries) || string.IsNullOrEmpty(e.AddedItems[0].ToString()))
                {
                    if (condition != null) vm.Conditions.Remove(condition);
                }
                else
                {
                    if (condition != null)
                        condition.Operand = e.AddedItems[0].ToString();
                    else
                        vm.Conditions.Add(new VALVARIAItemFilterCondition { FieldName = "Country", Operator = Filter.DataColumnFilterOperator.Equal, Operand = e.AddedItems[0].ToString() });
                }

                vm.CountryFilterItem = e.AddedItems[0].ToString();
                ApplyFilterOnAssayGrid();
            }
        }

        /// <summary>
        /// Resets the inputs and conditions, then reapplies the now empty condition list so the
        /// result grid is refiltered.
        /// </summary>
        private void ButtonClear_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ResetFilter(this.ViewModel);
            ApplyFilterOnAssayGrid();
        }
        
        /// <summary>
        /// Requires ViewModel to be a ProfileSearchViewModel, since the cast result is used without
        /// a check. bUseProfile is set before DialogResult reports the choice.
        /// </summary>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            (this.ViewModel as ProfileSearchViewModel).bUseProfile = false;
            DialogResult = false;
        }

        /// <summary>
        /// Mirrors btn_Cancel_Click with true, under the same requirement that ViewModel is a
        /// ProfileSearchViewModel.
        /// </summary>
        private void btn_UseProfile_Click(object sender, RoutedEventArgs e)
        {
            (this.ViewModel as ProfileSearchViewModel).bUseProfile = true;
            DialogResult = true;
        }

        /// <summary>
        /// Runs on every text change, so the filter is reapplied after each typed or deleted
        /// character. Empty text removes the ProfileName condition; any other text updates it or
        /// adds it as BeginsWith.
        /// </summary>
        private void ProfileNameFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            var vm = this.ViewModel as ProfileSearchViewModel;
            if (vm == null)
            {
                return;
            }

            var condition = vm.Conditions.FirstOrDefault(c => c.FieldName.Equals("ProfileName"));

            if (string.IsNullOrEmpty(this.ProfileNameFilter.Text))
            {
                if (condition != null) vm.Conditions.Remove(condition);
            }
            else
            {
                if (condition != null)
                {
                    condition.Operand = this.ProfileNameFilter.Text;
                }
                else
                    vm.Conditions.Add(new VALVARIAItemFilterCondition { FieldName = "ProfileName", Operator = Filter.DataColumnFilterOperator.BeginsWith, Operand = this.ProfileNameFilter.Text });
            }

            ApplyFilterOnAssayGrid();
        }

        /// <summary>
        /// Does nothing without a ProfileSearchViewModel. Otherwise it runs the view model's
        /// ApplyFilter on the current Conditions and then calls SyncColumnsFilterVisibility on the
        /// result grid.
        /// </summary>
        public void ApplyFilterOnAssayGrid()
        {
            ProfileSearchViewModel valvariaVM = this.ViewModel as ProfileSearchViewModel;
            if (valvariaVM == null)
                return;
            valvariaVM.ApplyFilter();

            this.ProfileResultGrid.MainGrid.SyncColumnsFilterVisibility();
        }

        /// <summary>
        /// The list selections are reset before the type check, so they change even when the
        /// argument is not a ProfileSearchViewModel. The check is made on the vm argument, while
        /// the commands below run on this.ViewModel and this.FilterViewModel.
        /// </summary>
        public void ResetFilter(IValvariaViewModel vm)
        {
            this.Region.SelectedValue = VALVARIAShellResource.TextAllRegions;
            this.Country.SelectedValue = VALVARIAShellResource.TextAllCountries;

            ProfileSearchViewModel valvariaVM = vm as ProfileSearchViewModel;
            if (valvariaVM == null)
                return;

            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();

            // GetFilterItemsInfo fills result, and its Result is handed to the filter view model
            // through SetFilterItemsInfo. This gives the filter view model the filter item data
            // held by ViewModel.
            this.ViewModel.RunCommand("GetFilterItemsInfo", result);

            this.FilterViewModel.RunCommand("SetFilterItemsInfo", result.Result);

            // Conditions are cleared after the commands run. The grid's own conditions and the
            // three text boxes are cleared next, so no input still describes a removed condition.
            valvariaVM.Conditions.Clear();
            ConditionGrid.ClearConditions();
            ProfileNameFilter.Clear();
            OilFilter.Clear();
            FieldFilter.Clear();
            
            
        }

        /// <summary>
        /// Sets only the two list selections. It builds no conditions itself and does not call
        /// ApplyFilterOnAssayGrid.
        /// </summary>
        public void SetFilter(string AssayRegion, string AssayCountry, double AssayBulkAPI)
        {
            Region.SelectedValue = AssayRegion;
            Country.SelectedValue = AssayCountry;
        }
        public IValvariaViewModel FilterViewModel
        {
            get { return (IValvariaViewModel)GetValue(FilterViewModelProperty); }
            set { SetValue(FilterViewModelProperty, value); }
        }

        /// <summary>
        /// Executes Help on this control, which the class command binding from the static
        /// constructor routes to VALVARIAHelpProvider.
        /// </summary>
        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            ApplicationCommands.Help.Execute(null, this);
        }

        /// <summary>
        /// Raised only when a non-empty profile is selected, and its added and removed lists are
        /// always empty. Listeners must read SelectedProfile to learn the choice.
        /// </summary>
        public event SelectionChangedEventHandler AssaySelectionChangedChanged;
        /// <summary>
        /// GetSelectedItem runs first so SelectedProfile is current before the check. A null or
        /// empty profile disables btn_UseProfile.
        /// </summary>
        private void MainGrid_SelectionChanged(object sender, RoutedEventArgs e)
        {
            GetSelectedItem();
            if (null != this.SelectedProfile && 0 != this.SelectedProfile.Length)
            {
                if (AssaySelectionChangedChanged != null)
                {
                    // Call up the layers
                    AssaySelectionChangedChanged(sender, new SelectionChangedEventArgs(e.RoutedEvent, new List<string>(), new List<string>()));
                }
                this.btn_UseProfile.IsEnabled = true;
            }
            else
            {
                this.btn_UseProfile.IsEnabled = false;
            }
        }

        public string SelectedProfile
        {
            get { return (string)GetValue(SelectedProfileProperty); }
            set { SetValue(SelectedProfileProperty, value); }
        }
        /// <summary>
        /// Visits the selected rows first, then rows that only have selected cells, skipping rows
        /// already visited. Each visit overwrites SelectedProfile, so with several rows the last
        /// one visited wins. When no row gives a record, it is left null.
        /// </summary>
        public void GetSelectedItem()
        {
            SelectedProfile = null;
            List<BindingDataRow> visitedRows = new List<BindingDataRow>();
            foreach (DataRow item in this.ProfileResultGrid.MainGrid.SelectedRows)
            {
                BindingDataRow row = item as BindingDataRow;
                visitedRows.Add(row);
                GetProfile(row);
            }
            foreach (IDataCell cell in this.ProfileResultGrid.MainGrid.SelectedCells)
            {
                BindingDataRow row = cell.Row as BindingDataRow;
                // With row A selected and selected cells in rows A and B, A is visited once from
                // SelectedRows and then B from the cells. SelectedProfile therefore ends with B's
                // value.
                if (!visitedRows.Contains(row))
                {
                    visitedRows.Add(row);
                    GetProfile(row);
                }
            }
        }

        /// <summary>
        /// Stores the index-0 value of the row's record as a string. A row whose DataItem is not a
        /// VALVARIADataRecord leaves SelectedProfile unchanged.
        /// </summary>
        private void GetProfile(BindingDataRow dr)
        {
            VALVARIADataRecord profile = dr.DataItem as VALVARIADataRecord;

            if (profile != null)
            {
                SelectedProfile = profile[0].ToString();
            }
        }

        /// <summary>
        /// Performs the same in-place update as ProfileNameFilter_TextChanged, for the Oil field.
        /// </summary>
        private void OilFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            var vm = this.ViewModel as ProfileSearchViewModel;
            if (vm == null)
            {
                return;
            }

            var condition = vm.Conditions.FirstOrDefault(c => c.FieldName.Equals("Oil"));

            if (string.IsNullOrEmpty(this.OilFilter.Text))
            {
                if (condition != null) vm.Conditions.Remove(condition);
            }
            else
            {
                if (condition != null)
                {
                    condition.Operand = this.OilFilter.Text;
                }
                else
                    vm.Conditions.Add(new VALVARIAItemFilterCondition { FieldName = "Oil", Operator = Filter.DataColumnFilterOperator.BeginsWith, Operand = this.OilFilter.Text });
            }

            ApplyFilterOnAssayGrid();
        }

        /// <summary>
        /// Performs the same in-place update as ProfileNameFilter_TextChanged, for the Field field.
        /// </summary>
        private void FieldFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            var vm = this.ViewModel as ProfileSearchViewModel;
            if (vm == null)
            {
                return;
            }

            var condition = vm.Conditions.FirstOrDefault(c => c.FieldName.Equals("Field"));

            if (string.IsNullOrEmpty(this.FieldFilter.Text))
            {
                if (condition != null) vm.Conditions.Remove(condition);
            }
            else
            {
                if (condition != null)
                {
                    condition.Operand = this.FieldFilter.Text;
                }
                else
                    vm.Conditions.Add(new VALVARIAItemFilterCondition { FieldName = "Field", Operator = Filter.DataColumnFilterOperator.BeginsWith, Operand = this.FieldFilter.Text });
            }

            ApplyFilterOnAssayGrid();
        }

        /// <summary>
        /// A single-row mode makes the last-visited rule in GetSelectedItem irrelevant, since only
        /// one record can be selected.
        /// </summary>
        public void SetSelectionMode(DataGridSelectionMode mode)
        {
            this.ProfileResultGrid.MainGrid.SelectionMode = mode;
        }

        /// <summary>
        /// Accepts only a double-click whose original source is exactly GridControlCell; the
        /// GetType comparison excludes subclasses. Marking the event handled stops it from bubbling
        /// further, and, unlike btn_UseProfile_Click, DialogResult is set before bUseProfile.
        /// </summary>
        private void ProfileResultGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(GridControlCell))
            {
                DialogResult = true;
                e.Handled = true;
                (this.ViewModel as ProfileSearchViewModel).bUseProfile = true;
                return;
            }
        }
    }
}
