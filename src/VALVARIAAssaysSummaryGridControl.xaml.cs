/*
 * Shows the assay summary table in a filterable grid and handles the add-property-or-description
 * command, fluid package validation and column header templates. When a view model is assigned, it
 * builds the data, subscribes to the view model's resynchronize event and sets header templates.
 * Each later rebuild repeats the filter sync, default sort and template pass. The IsFirstTime
 * flag, MainGrid and the ViewModel cast to VALVARIAAssaysViewModel are the shared state. Handlers
 * are wired in the constructor, and the unload handler drops the rebuild subscription only once
 * the screen is reported closed.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIAAssaysSummaryGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Stays true until the first Loaded event, so the default first-column sort is applied at
        /// most once by that handler; later reloads keep whatever sort the grid has.
        /// </summary>
        private bool IsFirstTime = true;
        public VALVARIAAssaysSummaryGridControl()
        {
            // The command's can-execute callback always returns true, so the add-column command is
            // always enabled.
            InitializeCommand();       
            this.Loaded += GridControl_Loaded;
            this.Unloaded += GridControl_UnLoaded;
            MainGrid.AllowRecordFiltering = true;
            MainGrid.FilterHeaderVisibility = System.Windows.Visibility.Visible;
            // Every cell edit goes through MainGrid_GridCellValidation, which acts only on the
            // fluid package column.
            MainGrid.GridCellValidation += MainGrid_GridCellValidation;            
        }

        public void InitializeCommand()
        {
            this.AddNewColumnCommand = new DelegateCommand<object>(ExecuteAddNewColumnCommand,
                CanExecuteAddNewColumnCommand);
        }

        /// <summary>
        /// Builds one tab-separated header line, ending in a newline, from the visible
        /// non-description columns that count as selected; returns an empty string when there is no
        /// grid or no columns. A column counts if it is selected, if any row is selected (then
        /// every such column qualifies), or if a selected cell lies in it.
        /// </summary>
        public override string GetSelectColumnString()
        {
            if(MainGrid != null && MainGrid._dataGrid != null && MainGrid._dataGrid.Columns.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                bool firstadd = true;
                var columns = MainGrid._dataGrid.Columns;
                foreach (DataGridColumn col in columns)
                {
                    DataColumn dataCol = col.Header as DataColumn;
                    // Collapsed columns and assay-description columns never appear in the header
                    // line.
                    if (dataCol.Visibility == Visibility.Collapsed || (dataCol.Tag as VALVARIADataTag).DataType == VALVARIADataColumnType.AssayDescription )
                        continue;
                    // A unit suffix comes only from cut-property columns whose property has a unit
                    // value. For example, header "Density" with unit "kg/m3" then header "Sulfur"
                    // without one gives "Density kg/m3", a tab, "Sulfur", then the newline.
                    string unitName = string.Empty;
                    if(dataCol.Tag is VALVARIADataTag && (dataCol.Tag as VALVARIADataTag).CustomizedObject is VALVARIACutPropertyVM
                       && ((dataCol.Tag as VALVARIADataTag).CustomizedObject as VALVARIACutPropertyVM).CutProperty != null
                       && ((dataCol.Tag as VALVARIADataTag).CustomizedObject as VALVARIACutPropertyVM).CutProperty.Property.UnitValue != null)
                        unitName = ((dataCol.Tag as VALVARIADataTag).CustomizedObject as VALVARIACutPropertyVM).CutProperty.Property.UnitValue.Name;
                    // The unit is looked up before this test, so it is computed even for columns
                    // that are then skipped.
                    if (!dataCol.IsColumnSelected && MainGrid.SelectedRows.Count() <= 0 && !IsSelectedCellInCol(dataCol))
                        continue;
                    // The first appended header gets no tab in front, so tabs only separate
                    // headers.
                    if (firstadd)
                    {
                        builder.Append(dataCol.Header);
                        firstadd = false;
                    }
                    else
                    {
                        builder.Append(@"	");
                        builder.Append(dataCol.Header);
                    }
                    if (!string.IsNullOrEmpty(unitName))
                        builder.Append(" " + unitName);
                }
                builder.Append(System.Environment.NewLine);
                return builder.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// The ascending sort on the first data-source column runs only on the first load, and only
        /// if the source has columns. The flag is cleared either way, so a first load without
        /// columns means this handler never sorts. Filter visibility is resynced on every load.
        /// </summary>
        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
             if(IsFirstTime && MainGrid.DataSource != null && MainGrid.DataSource.Columns.Count > 0)
                 MainGrid.SortingInfo.SetSort(MainGrid.DataSource.Columns[0], ListSortDirection.Ascending);
            MainGrid.SyncColumnsFilterVisibility();
            IsFirstTime = false;
        }

        private void GridControl_UnLoaded(object sender, RoutedEventArgs e)
        {
            VALVARIAAssaysViewModel viewModelCast = this.ViewModel as VALVARIAAssaysViewModel;
            if (viewModelCast != null)
            {
                // Unsubscribing only when the screen is no longer open keeps rebuild notifications
                // flowing across an unload/load cycle while the screen stays open.
                if (!viewModelCast.ScreenOpened)
                {
                    viewModelCast.ResynchronizeGridFilterEvent -= OnDataTableRebuild;
                }
            }
        }

        /// <summary>
        /// Runs after the view model rebuilds its table. Filter visibility and header templates are
        /// updated synchronously. The sort is queued on the dispatcher at Normal priority, so it
        /// runs after this method, and after SetColumnsTemplate, has returned.
        /// </summary>
        private void OnDataTableRebuild(object sender, EventArgs args)
        {
            MainGrid.SyncColumnsFilterVisibility();
            Dispatcher.BeginInvoke(new System.Action(() =>
            {

                if (MainGrid.DataSource != null && MainGrid.DataSource.Columns.Count > 0)
                    MainGrid.SortingInfo.SetSort(MainGrid.DataSource.Columns[0],
                                                    ListSortDirection.Ascending);
            }),System.Windows.Threading.DispatcherPriority.Normal);
            SetColumnsTemplate();
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                VALVARIAAssaysViewModel viewModelCast = newValue as VALVARIAAssaysViewModel;
                // BuildData runs before the subscription, so a rebuild raised during this call
                // does not reach OnDataTableRebuild.
                viewModelCast.BuildData();
                // Removing before adding keeps a single subscription of this handler when the same
                // view model is assigned again.
                viewModelCast.ResynchronizeGridFilterEvent -= OnDataTableRebuild;
                viewModelCast.ResynchronizeGridFilterEvent += OnDataTableRebuild;
                SetColumnsTemplate();
            }
        }

        /// <summary>
        /// Empty override: adorning-editor requests from the grid cause no action in this control.
        /// </summary>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Empty override: hide-control requests cause no action in this control.
        /// </summary>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
        }

        /// <summary>
        /// Rejects a fluid package edit by setting e.Result to false and showing a message. Edits
        /// on other columns, on records without a customized object, and on rows whose assay has no
        /// valid fluid package are left alone.
        /// </summary>
        public void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            BindingDataRow row = e.Cell.Row as BindingDataRow;
            VALVARIADataRecord rec = row.DataItem as VALVARIADataRecord;
            VALVARIAAssaysViewModel viewModel = this.ViewModel as VALVARIAAssaysViewModel;
            if (!e.Cell.Column.Header.Equals(VALVARIABasicScreensResource.FluidPackageClmName))
                return;
            string fluidPackageName = e.Value as string;
            VALVARIADataTag tag = rec.Tag as VALVARIADataTag;
            if (tag == null || tag.CustomizedObject == null)
                return;
            IValvariaAssay assay = (tag.CustomizedObject as IValvariaViewModel).GetDataObject() as IValvariaAssay;
            if (assay == null)
                return;
            // Only an assay that already has a valid fluid package has its new fluid package name
            // checked; otherwise the edit passes unchecked.
            if (assay.RefsysFluidPkg == null || !assay.RefsysFluidPkg.IsValid)
                return;
            IValvariaCase activeCase = viewModel.Case;
            // The typed name must resolve, in the active case, to a package whose IsValid is true
            // before other subscribers are asked.
            IValvariaAssayRefsys fp = activeCase.FindFluidPackage(fluidPackageName);
            if (fp == null || !fp.IsValid)
            {
                e.Result = false;
                MessageBox.Show(string.Format(VALVARIABasicScreensResource.MessageSetInvalidFPToAssay,
                    fluidPackageName), VALVARIAShellResource.Shell_ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return ;
            }
            VALVARIAConfirmFluidPackageIsValidEventArgs eventArgs = new VALVARIAConfirmFluidPackageIsValidEventArgs(fp.uuid,fp.FluidPackageName);
            eventArgs.AssayID = assay.uuid;
            // IsValid and ErrorMessage are read as soon as Publish returns, so the result depends
            // on subscribers filling them in while handling the event on the publishing thread.
            viewModel.EventAggregator.GetEvent<VALVARIAConfirmFluidPackageIsValidEvent>().Publish(eventArgs);
            if (eventArgs.IsValid == false)
            {
                e.Result = false;
                MessageBox.Show(eventArgs.ErrorMessage,VALVARIAShellResource.Shell_ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sets header templates from the view model's table: description columns get the
        /// add-property-or-description header. A cut-property column gets the cut-and-unit selector
        /// only when its header equals the display name of an added cut property that is not a
        /// description property and has more than one unit; otherwise its template is set to null,
        /// removing one left from an earlier pass.
        /// </summary>
        public virtual void SetColumnsTemplate()
        {
            VALVARIAAssaysViewModel viewModel = this.ViewModel as VALVARIAAssaysViewModel;
            if(viewModel != null && viewModel.Table != null)
            {
                foreach(DataColumn column in viewModel.Table.Columns)
                {
                    VALVARIADataTag tag = column.Tag as VALVARIADataTag;
                    if(tag.DataType == VALVARIADataColumnType.AssayDescription)
                    {
                        column.HeaderContentTemplate = this.FindResource("AddPropertyOrDescriptionTemplete") as DataTemplate;
                    }
                    else if(tag.DataType == VALVARIADataColumnType.CutProperty)
                    {
                        bool isTemplateSet = false;
                        // The first added cut property whose display name matches ends the scan.
                        // One with a unit list of two entries gets the selector; one with a single
                        // unit leaves the template null.
                        for(int i = 0; i < viewModel.AddedCutProperty.Count; i ++)
                        {
                            VALVARIACutPropertyVM propVM = viewModel.GetCutPropVM(i);
                            if (propVM == null)
                                continue;
                            string columnName = viewModel.GetColumnHeaderDisplayName(propVM);
                            if (string.Equals(column.Header, columnName) && !propVM.IsAssayDescriptionProp
                            && propVM.PropUnitList.Count > 1)
                            {
                                column.HeaderContentTemplate = this.FindResource("PropertyCutAndUnitSelectorColumnHeaderTemplate") as DataTemplate;
                                isTemplateSet = true;
                                break;
                            }
                        }
                        if (!isTemplateSet)
                            column.HeaderContentTemplate = null;
                    }
                }
            }
        }

        private bool CanExecuteAddNewColumnCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Opens a modal dialog owned by the shell's active window to add a cut property, an assay
        /// description, or both. The new property defaults to the whole-crude cut between IBP and
        /// FBP. Its index argument is the table's column count minus one.
        /// </summary>
        public void ExecuteAddNewColumnCommand(object args)
        {
            VALVARIAAssaysViewModel summaryView = this.ViewModel as VALVARIAAssaysViewModel;
            summaryView.InitializeProperties();
            VALVARIACutPropertyVM propVM = new VALVARIACutPropertyVM(summaryView.PropertyGroups,
                summaryView.CurrentUnits, summaryView.CompList, false, summaryView.Table.Columns.Count() - 1,
                new VALVARIAComponentMap(summaryView.UnityContainer));
            propVM.ButtonContent = VALVARIABasicScreensResource.TextButtonAddToGrid;
            propVM.CutName = VALVARIABasicScreensResource.TextCutNameWholeCrude;
            propVM.CutIBPString = "IBP";
            propVM.CutFBPString = "FBP";
            VALVARIAAssayDescriptionVM descriptionVM = null;
            if (summaryView.DescriptionVM == null)
            {
                descriptionVM = new VALVARIAAssayDescriptionVM(null);
            }
            else
            {
                descriptionVM = summaryView.DescriptionVM;
            }
            // Insert is reset so that only a choice made in this dialog triggers the description
            // insertion further down.
            descriptionVM.Insert = false;
            VALVARIAPropertyOrDescriptionControl propertyOrDescriptionControl = new VALVARIAPropertyOrDescriptionControl(propVM, descriptionVM);
            GenericWindow propertyOrDescriptionwindow = new GenericWindow();
            propertyOrDescriptionwindow.Owner = summaryView.shellApp.ActiveWindow as Window;
            propertyOrDescriptionwindow.Title = VALVARIAShellResource.Shell_ProductName;
            propertyOrDescriptionwindow.SetContent(propertyOrDescriptionControl);
            propertyOrDescriptionwindow.SetButtonCation(0, VALVARIABasicScreensResource.btnOk, propertyOrDescriptionControl.OKCommand);
            propertyOrDescriptionwindow.SetHelpId("561");
            propertyOrDescriptionwindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? result = propertyOrDescriptionwindow.ShowDialog();
            // The property branch runs only after OK with SaveThisProp set. Description entries
            // that are both changed and checked are first cleared of both flags.
            if (result != null && result.Value && propVM.SaveThisProp)
            {
                foreach(VALVARIAAssayDescriptionViewModel assayDes in descriptionVM.AssayDescriptions)
                {
                    if(assayDes.IsChanged && assayDes.IsChecked)
                    {
                        assayDes.IsChecked = false;
                        assayDes.IsChanged = false;
                    }
                }
                foreach (IValvariaCutProperty cut in summaryView.SummaryTable.CutProperties)
                {
                    // A property already in the summary table, found by its description containing
                    // the selected property name, is refused with a message. In the "GC
                    // Properties" group, when the existing cut is in that group too, it is refused
                    // only if the existing cut's parameter equals the selected component's display
                    // name.
                    if (cut.DescriptionItem == ValvariaDescriptionItemType.Property && (cut.Description).Contains(propVM.PropSelectItem))
                    {
                        if (string.Equals(cut.Property.Property.GroupName, propVM.GroupSelectItem)
                            && string.Equals(propVM.GroupSelectItem, "GC Properties"))
                        {
                            VALVARIACommandGeneralResult result1 = new VALVARIACommandGeneralResult();
                            result1.Parameter = propVM.CompNameSelectItem;
                            // The command looks the name up only when Result is already set.
                            result1.Result = string.Empty;
                            // The component name picked in the dialog is turned into its display
                            // name through the view model command before the comparison.
                            ViewModel.RunCommand("GetComponentDisplayName", result1);
                            if (string.Equals(cut.Property.Parameter.StringValue, (result1.Result as string)))
                            {
                                MessageBox.Show(string.Format(VALVARIABasicScreensResource.MessageShouSelectPropertyExist, propVM.PropSelectItem), VALVARIAShellResource.Shell_ProductName);
                                return;
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(VALVARIABasicScreensResource.MessageShouSelectPropertyExist, propVM.PropSelectItem), VALVARIAShellResource.Shell_ProductName);
                            return;
                        }
                    }
                }
                // A wait cursor is shown during the insert and restored in finally. Any exception
                // from these calls is caught and discarded, so the method carries on to the
                // description branch.
                Cursor oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    // With 6 columns, the new property is inserted at index 4.
                    summaryView.AddNewCutProperty(summaryView.Table.Columns.Count() - 2, propVM);
                    summaryView.LastEditCutProperty = propVM;
                    summaryView.BackupUserSettingOnOldColumns();
                }
                catch (Exception)
                {
                }
                finally
                {
                    Mouse.OverrideCursor = oldCursor;
                }
            }
            // Runs independently of the property branch after the same OK, so one dialog can add
            // both. A duplicate-property refusal above returns first and skips this insertion.
            if (result != null && result.Value && descriptionVM.Insert)
            {
                Cursor oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    // Uses the same column count minus two as the property insert. When a property
                    // was just added, the count includes that new column.
                    summaryView.InsertAssayDescription(summaryView.Table.Columns.Count() - 2, descriptionVM, false);
                    summaryView.BackupUserSettingOnOldColumns();
                }
                catch (Exception)
                {
                }
                finally
                {
                    Mouse.OverrideCursor = oldCursor;
                }
            }
        }

        /// <summary>
        /// The grid layout is saved before RefreshData and reloaded after it, so the refresh keeps
        /// it. Then SetUnitOfCutUnit runs with the property name first and the unit name second.
        /// </summary>
        public override void UpdatePropertyData(string PropName, string UnitName)
        {
            string layoutSettings = MainGrid.SaveLayoutSettings(true);
            MainGrid.RefreshData();
            MainGrid.LoadLayoutSettings(layoutSettings);
            VALVARIACommandComplexResult result = new VALVARIACommandComplexResult();
            result.Parameters.Add(PropName);
            result.Parameters.Add(UnitName);
            ViewModel.RunCommand("SetUnitOfCutUnit", result);
        }

    }
}
