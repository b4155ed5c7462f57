/*
 * Runs the blend-assay screen: a blend info grid and a details grid share one view model, and
 * buttons add assays, normalize fractions and update the blend. The view model arrives two ways.
 * The constructor stores it in _ScreenViewModel, which the add-assay flow uses. The ViewModel
 * dependency property sets DataContext and feeds both grids. Selection handlers copy the selected
 * grid rows into the view model's SelectedAssays and SelectedProperties lists. The Update Blend
 * button is disabled after adding assays when the fraction sum is off one by more than the
 * tolerance, and Normalize re-enables it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.GridControls.Bindings;
using System.Windows.Automation.Peers;
using System.Windows.Threading;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Presentation.Commands;
namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for VALVARIABlendAssayControl.xaml
    /// </summary>
    public partial class VALVARIABlendAssayControl : UserControl
    {
        /// <summary>
        /// Registered with a null default. Every change routes through OnViewModelPropertyChanged,
        /// so a value set from code or from a binding reaches DataContext and both child grids.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel",
            typeof(VALVARIABlendAssayViewModel),
            typeof(VALVARIABlendAssayControl),
            new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        /// <summary>
        /// A new instance is created each time the add-assay dialog opens. It is read again after
        /// the dialog closes to get the GUIDs the user picked.
        /// </summary>
        private VALVARIABlendSelectAssayVM _BlendSelectAssayVM = null;
        /// <summary>
        /// AddAssayButton_Click reads this field, while the other handlers read the ViewModel
        /// property. Nothing in this class keeps the two references in step.
        /// </summary>
        private VALVARIABlendAssayViewModel _ScreenViewModel = null;
        /// <summary>
        /// Resolves the document and the event aggregator when the add-assay dialog opens.
        /// </summary>
        private IUnityContainer _container;

        public VALVARIABlendAssayControl(VALVARIABlendAssayViewModel VM, IUnityContainer container)
        {
            InitializeComponent();
            // The context menu handlers bind these commands, so they must exist before any menu
            // can open.
            InitializeCommand();
            _ScreenViewModel = VM;
            _container = container;
            // The handlers below dereference ViewModel, so it must be set before the user selects
            // rows or opens a menu.
            this.BlendInfoGrid.MainGrid.DefaultContextMenuOpening += new EventHandler<GridControls.EventArgs.DefaultContextMenuEventArgs>(MainGrid_DefaultContextMenuOpening);
            this.BlendInfoGrid.MainGrid.SelectionChanged += new System.Windows.RoutedEventHandler(MainGrid_SelectionChanged);

            this.DetailsGrid.MainGrid.DefaultContextMenuOpening += new EventHandler<GridControls.EventArgs.DefaultContextMenuEventArgs>(DetailsGrid_DefaultContextMenuOpening);
            this.DetailsGrid.MainGrid.SelectionChanged += new System.Windows.RoutedEventHandler(DetailsGrid_SelectionChanged);
        }

        #region Command
        /// <summary>
        /// Initializes command that may be used the user control is alive
        /// </summary>
        void InitializeCommand()
        {
            // Each DelegateCommand pairs an Execute method with a CanExecute method. All four
            // CanExecute methods return true, so the menu items are never disabled by their
            // commands.
            this.AddAssayCommand = new DelegateCommand<object>(ExecuteAddAssayCommand, CanExecuteAddAssayCommand);
            this.RemoveAssayCommand = new DelegateCommand<object>(ExecuteRemoveAssayCommand, CanExecuteRemoveAssayCommand);
            this.RemovePropertyCommand = new DelegateCommand<object>(ExecuteRemovePropertyCommand, CanExecuteRemovePropertyCommand);
            this.CopyCommand = new DelegateCommand<object>(ExecuteCopyCommand, CanExecuteCopyCommand);
        }

        public VALVARIABlendAssayViewModel ViewModel
        {
            get { return (VALVARIABlendAssayViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            VALVARIABlendAssayControl control = d as VALVARIABlendAssayControl;
            // A null new value leaves the previous DataContext in place.
            if (args.NewValue != null)
            {
                control.DataContext = args.NewValue;
            }
            control.OnViewModelChanged(args.OldValue as VALVARIABlendAssayViewModel, args.NewValue as VALVARIABlendAssayViewModel);
        }

        void OnViewModelChanged(VALVARIABlendAssayViewModel oldValue, VALVARIABlendAssayViewModel newValue)
        {
            // A null view model does nothing, so the grids keep their old model. Otherwise the
            // assay update status is refreshed first, then the same instance goes to both grids.
            if (newValue != null)
            {
                newValue.CheckAssaysInBlendUpdateStatus();
                this.BlendInfoGrid.ViewModel = newValue;
                this.DetailsGrid.ViewModel = newValue;
            }
        }
        #endregion

        /// <summary>
        /// Add custom context menu items to the opened context menu for VALVARIABlendAssayControl
        /// </summary>
        void MainGrid_DefaultContextMenuOpening(object sender, GridControls.EventArgs.DefaultContextMenuEventArgs e)
        {
            if (!e.IsOpenFromRowHeader && !e.IsOpenFromHeaderPrefixArea) return; // context menu from cell is disabled
            // From a row header the items land at 0, 1 and 2: separator, Add, Remove. From the
            // header prefix area they land at 3, 4 and 5, after the existing items.
            int index = 0;
            if(e.IsOpenFromHeaderPrefixArea)
            {
                index = 3; // the first item is label "copy"
            }

            e.DefaultContextMenu.Items.Insert(index, new Separator());
            index++;

            // Insert "Add Assay" menu item
            MenuItem insertItem = new MenuItem()
            {
                Command = this.AddAssayCommand,
                CommandTarget = this
            };
            insertItem.Header = VALVARIABasicScreensResource.MenuItem_AddAssay;
            insertItem.HorizontalAlignment = HorizontalAlignment.Left;
            insertItem.IsEnabled = true;
            e.DefaultContextMenu.Items.Insert(index, insertItem);
            index++;

            // Insert "Remove Assay" menu item
            MenuItem menuItem = new MenuItem()
            {
                Command = this.RemoveAssayCommand,
                CommandTarget = this
            };
            menuItem.Header = VALVARIABasicScreensResource.MenuItem_RemoveAssay;
            menuItem.HorizontalAlignment = HorizontalAlignment.Left;
            menuItem.IsEnabled = true;

            e.DefaultContextMenu.Items.Insert(index, menuItem);
        }

        void MainGrid_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // SelectedAssays is rebuilt on every change. Column 0 holds the assay name, and rows
            // with an empty name (for example a blank row) are skipped.
            this.ViewModel.SelectedAssays.Clear();
            GridControl grid = sender as GridControl;
            if (grid == null) return;
            foreach (DataRow row in grid.SelectedRows)
            {
                if(string.IsNullOrEmpty(row[0].ValueAsString)) continue;
                this.ViewModel.SelectedAssays.Add(row[0].ValueAsString);
            }
        }

        /// <summary>
        /// The Copy item is always inserted first and always disabled. Remove Property is added
        /// only for a cell whose record tag carries a property instance, and that instance travels
        /// as the CommandParameter.
        /// </summary>
        void DetailsGrid_DefaultContextMenuOpening(object sender, GridControls.EventArgs.DefaultContextMenuEventArgs e)
        {
            // Insert disabled "Copy" menu item
            MenuItem copyItem = new MenuItem()
            {
                Command = this.CopyCommand,
                CommandTarget = this
            };
            copyItem.Header = VALVARIABasicScreensResource.MenuItem_Copy;
            copyItem.HorizontalAlignment = HorizontalAlignment.Left;
            copyItem.IsEnabled = false;
            e.DefaultContextMenu.Items.Insert(0, copyItem);

            if(e.IsOpenFromGridCell)
            {
                IValvariaPropertyInstance instance = null;
                // Cells bound to anything other than a BindingDataRow yield no instance, so no
                // extra items are added.
                BindingDataRow row = e.SourceCell.DataContext as BindingDataRow;
                if (row != null)
                {
                    VALVARIADataRecord record = row.DataItem as VALVARIADataRecord;
                    VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                    if (tag != null)
                    {
                        if(tag.PropertyInstance != null) instance = tag.PropertyInstance;
                    }
                }
                if (instance != null)
                {
                    // The separator and Remove Property go at positions 1 and 2, right after Copy.
                    // Unlike the info grid items, no CommandTarget is set.
                    e.DefaultContextMenu.Items.Insert(1, new Separator());
                    MenuItem menuItem = new MenuItem()
                    {
                        Command = this.RemovePropertyCommand,
                        Header = VALVARIABasicScreensResource.MenuItem_RemoveProperty,
                        CommandParameter = instance
                    };
                    menuItem.HorizontalAlignment = HorizontalAlignment.Left;
                    e.DefaultContextMenu.Items.Insert(2, menuItem);
                }
            }
        }

        void DetailsGrid_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Rebuilt on each change; rows without a VALVARIADataTag are left out.
            this.ViewModel.SelectedProperties.Clear();
            GridControl grid = sender as GridControl;
            if (grid == null) return;
            foreach (DataRow row in grid.SelectedRows)
            {
                VALVARIADataTag tag = ((VALVARIADataRecord)((BindingDataRow)row).DataItem).Tag as VALVARIADataTag;
                if (tag == null) continue;
                this.ViewModel.SelectedProperties.Add(tag);
            }
        }

        private void UpdateBlendButton_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor is restored in finally. That covers the empty-grid return and any
            // exception from UpdateBlendAssay.
            Cursor oldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if (this.ViewModel.AssaysListOnInfoGrid.Count == 0) return;
                this.ViewModel.UpdateBlendAssay();
            }
            finally
            {
                Mouse.OverrideCursor = oldCursor;
            }
        }

        /// <summary>
        /// Command to popup the select assay dialog
        /// </summary>
        public ICommand AddAssayCommand { get; private set; }
        /// <summary>
        /// The Add Assay menu item reuses the button handler. The command parameter becomes the
        /// sender and the event args are null; AddAssayButton_Click reads neither.
        /// </summary>
        private void ExecuteAddAssayCommand(object args)
        {
            AddAssayButton_Click(args, null);
        }

        private bool CanExecuteAddAssayCommand(object args)
        {
            return true;
        }

        public ICommand RemoveAssayCommand { get; private set; }
        private void ExecuteRemoveAssayCommand(object args)
        {
            // Takes no argument; the view model decides which assays to remove.
            this.ViewModel.RemoveAssayFromBlend();
        }

        private bool CanExecuteRemoveAssayCommand(object args)
        {
            return true;
        }

        public ICommand CopyCommand { get; private set; }
        private void ExecuteCopyCommand(object args)
        {
        }

        private bool CanExecuteCopyCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Unlike the other three commands, this one has a public setter.
        /// </summary>
        public ICommand RemovePropertyCommand { get; set; }
        private void ExecuteRemovePropertyCommand(object args)
        {
            // The argument is the CommandParameter set in DetailsGrid_DefaultContextMenuOpening.
            // Any other type is ignored.
            IValvariaPropertyInstance instance = args as IValvariaPropertyInstance;
            if (instance != null)
            {
                this.ViewModel.RemoveProperty(instance);
            }
        }

        private bool CanExecuteRemovePropertyCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Returns quietly when no document resolves or the view model has no parent case.
        /// Otherwise it builds the list of offered assays, shows the dialog modally, and on OK
        /// merges the picked assays into the blend.
        /// </summary>
        private void AddAssayButton_Click(object sender, RoutedEventArgs e)
        {
            IValvariaDocument document = this._container.Resolve<IValvariaDocument>();
            if(document == null) return;
            IValvariaCase valvariaCase = VALVARIAUtility.GetParentCase(this.ViewModel);
            if (valvariaCase == null) return;
            // Collects the assays offered in the dialog: characterized assays not already on the grid
            // (exact name match). Blend assays flagged by CheckCrossReference (this blend itself, or
            // one built on a source on the grid) are also left out.
            List<Guid> selectedGuidList = new List<Guid>();
            // Names on the grid are captured before the dialog opens. The same snapshot is reused
            // after OK to keep existing members.
            List<string> names = _ScreenViewModel.AssaysListOnInfoGrid.Keys.ToList();

            foreach (IValvariaAssay valvariaAssay in valvariaCase.Assays)
            {
                // Only characterized assays are considered, and null entries are skipped.
                if (valvariaAssay != null && valvariaAssay.Description.Status == ValvariaAssayStatus.ValvariaAssayCharacterized)
                {
                    Boolean offer = true; //need to add into selectedGuidList
                    // exclude all the assays on average info grid
                    foreach (string str in names)
                    {
                        if (valvariaAssay.Name == str)
                            offer = false; // this assay on grid, remove from the selectedGuidList
                    }
                    //further exclude all composite assay with node assay on info grid
                    if (valvariaAssay.AssayType == ValvariaAssayType.Blend)
                    {
                        if (this.ViewModel.CheckCrossReference(valvariaAssay))
                        {
                            offer = false;
                        }
                    }
                        
                    // The uuid is read through IValvariaObject, and the dialog identifies assays
                    // by that GUID.
                    if (offer) selectedGuidList.Add(((IValvariaObject)valvariaAssay).uuid);
                }
            }
            // The dialog receives the offered GUIDs, not the current blend members.
            _BlendSelectAssayVM = new VALVARIABlendSelectAssayVM(valvariaCase, false, selectedGuidList, _container.Resolve<Microsoft.Practices.Composite.Events.IEventAggregator>());
            VALVARIABlendSelectAssayDialog selectAssayDialog = new VALVARIABlendSelectAssayDialog(_BlendSelectAssayVM);
            // Blocks until the dialog closes; IsButtonOKClicked tells OK from cancel.
            selectAssayDialog.ShowDialog(); 
            // On OK, the blend list is rebuilt in the case's assay order and holds only characterized
            // assays. It combines assays already on the grid with the newly picked ones. Example:
            // case order B, A, grid holds A, B picked → [B, A].
            if(selectAssayDialog.IsButtonOKClicked)
            {
                List<string> names_new = new List<string>();
                foreach(IValvariaAssay valvariaAssay in valvariaCase.Assays)
                {
                    if (valvariaAssay != null && valvariaAssay.Description.Status == ValvariaAssayStatus.ValvariaAssayCharacterized)
                    {
                        Boolean inBlend = false;
                        foreach (string str in names)
                        {
                            if (valvariaAssay.Name == str)
                                inBlend = true;
                        }
                        foreach (Guid guid in _BlendSelectAssayVM.SelectedAssayGuidList)
                        {
                            if (((IValvariaObject)valvariaAssay).uuid == guid)
                                inBlend = true;
                        }

                        if (inBlend)
                            names_new.Add(valvariaAssay.Name);
                    }
                }
                
                // The view model receives the offered list, not the picked one.
                _ScreenViewModel.AssayGuidListInput = selectedGuidList;
                // Order matters: names are added first, then the info tab is shown, then the
                // summary is rebuilt from the new contents.
                _ScreenViewModel.AddNewSelectedAssayInBlend(names_new, true);
                _ScreenViewModel.DisplayBlendInfoTab();
                _ScreenViewModel.BuildDataSummary();
                // Enabling here is provisional, because the fraction check below can disable the
                // button again.
                UpdateBlendBtn.IsEnabled = true; // update button might be disabled, if so, enable it
            }

            // This check also runs after cancel. Example: fractions 0.3 and 0.5 sum to 0.8, which
            // is 0.2 from one, so the button is disabled unless TOL is at least 0.2.
            if(Math.Abs(_ScreenViewModel.SumFraction - 1.0) > VALVARIAPreDefineValue.TOL)
                UpdateBlendBtn.IsEnabled = false; // if Fraction is not 1, disabled update blend button. 
            //Blend yield parameter uses info grid, won't have the correct value.
            //need to click normalize button then click update blend to get correct values for blend yield parameters.
        }

        private void NormalizeButton_Click(object sender, RoutedEventArgs e)
        {
            //Normalize BlendInfoGrid Fraction column values by dividing the fraction SUM value.
            if (this.ViewModel.AssaysListOnInfoGrid.Count == 0) return;
            // A sum of zero or less stops here, so there is no division by zero and no sign flip.
            // Example: 0.3 and 0.5 with sum 0.8 become 0.375 and 0.625.
            double sum = this.ViewModel.SumFraction;
            if (sum <= 0) return;
            //first update the dictionary
            List<string> names = this.ViewModel.AssaysListOnInfoGrid.Keys.ToList();
            // The loop writes back through the indexer, so it walks a copied key list rather than
            // the live Keys collection.
            foreach (string str in names)
            {
                double fraction = this.ViewModel.AssaysListOnInfoGrid[str];
                fraction = fraction / sum;
                this.ViewModel.AssaysListOnInfoGrid[str] = fraction;
            }

            // Runs after every entry has been divided, so the column and summary see the final
            // values.
            this.ViewModel.UpdateNormalizeFraction(); // update the normalize fraction column
            this.ViewModel.UpdateNormalizeFractionSummary(); // update the info grid summary value
            UpdateBlendBtn.IsEnabled = true; // the fractions now sum to one
        }

        private void txtBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tx = sender as TextBox;
            if (tx == null) return;
            // Return and Tab both move focus to the next control in traversal order.
            if(e.Key == Key.Return || e.Key == Key.Tab)
            {
                tx.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next)); 
            }
        }

        /// <summary>
        /// After each key release, spaces are stripped and the text is upper-cased. Assigning Text
        /// moves the caret, so the old position is restored.
        /// </summary>
        private void tb_PIMSTag_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            TextBox tx = sender as TextBox;
            if (tx == null) return;
            int index = tx.SelectionStart;
            string str = tx.Text;
            if (str.Contains(" "))
            {
                str = str.Replace(" ", "");
            }
            str = str.ToUpperInvariant();
            tx.Text = str;
            // Example: "ab c" with the caret at 4 becomes "ABC". Since 4 is not less than 3, the
            // caret goes to the end at 3. A caret at 1 stays at 1.
            if (index < str.Length)
            {
                tx.SelectionStart = index;
            }
            else
            {
                tx.Select(str.Length, 0);
            }
        }

        /// <summary>
        /// Empty text is accepted. Otherwise the space-stripped text is checked. If invalid, the
        /// message shows the text as typed and the field is cleared.
        /// </summary>
        private void tb_PIMSTag_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tx = sender as TextBox;
            if (tx == null) return;
            string str = tx.Text.Replace(" ", ""); // make sure to remove empty spaces
            if (String.IsNullOrEmpty(str)) return;
            if (!VALVARIAUtility.isValidCrudePIMSCode(str, false))
            {
                MessageBox.Show(String.Format(VALVARIAShellResource.Message_InvalidPIMSTag, tx.Text), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                tx.Text = "";
            }
        }
    }
}
