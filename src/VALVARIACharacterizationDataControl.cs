/*
 * Builds a tabbed characterization screen and keeps it in step with its view-model. The
 * constructor creates four grid controls, wraps each in a TabItem, and adds a property-match tab,
 * but none of these tabs is placed in the tab control yet. SetupControlByViewModel connects each
 * grid's ViewModel to a path on this control's ViewModel, then assigns the ViewModel. That
 * assignment fires OnViewModelChanged, which rebuilds the tab list, inserts the view-model's
 * additional content tabs, and sets the toolbar button states. Other public helpers add, remove,
 * select and query tabs by Tag or Header, and the selection handler asks content to build its
 * display data and publishes plot refresh events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Infragistics.Windows.Controls;
using Image = System.Windows.Controls.Image;

namespace BelneLia.TorroRex.BasicScreens
{
	/// <summary>
	/// Characterization data control, this is used to modify characterization.
	/// </summary>
	public partial class VALVARIACharacterizationDataControl
	{
		/// <summary>
		/// Adorning editor handed out by MainGrid_RequestAdorningEditor for every column whose tag
		/// is not a Property column.
		/// </summary>
		private VALVARIAUnitControl _unitControl;
		private readonly PropertyGroupControl _groupControl;
		/// <summary>
		/// Adorning editor for Property columns. Its HideControl event is wired in the constructor
		/// so that it closes itself through AdorningEditorManager.
		/// </summary>
		private readonly VALVARIAPropertyParameterControl _parameterControl;
		/// <summary>
		/// Property-match grid, which is not exposed as a property. BindingViewModelToChild binds
		/// it to ViewModel.PropertyMatchSetting, and _tiPropertyMatchSetting hosts it.
		/// </summary>
		private readonly VALVARIAPropertyMatchSettingGridControl _propertyMatchSetting = new VALVARIAPropertyMatchSettingGridControl();
		/// <summary>
		/// OnViewModelChanged adds this tab after the validation tab. Unlike the other four fixed
		/// tabs it gets no Name.
		/// </summary>
		private readonly TabItem _tiPropertyMatchSetting = new TabItem();

		/// <summary>
		/// Dependency property for view-model.
		/// </summary>
		public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
			"ViewModel", typeof(IValvariaViewModel), typeof(VALVARIACharacterizationDataControl),
			new UIPropertyMetadata(null, OnViewModelPropertyChanged));

		/// <summary>
		/// Dependency property for table.
		/// </summary>
		public static readonly DependencyProperty TableProperty = DependencyProperty.Register(
			"Table", typeof(DataTable), typeof(VALVARIACharacterizationDataControl),
			new UIPropertyMetadata(null));


		/// <summary>
		/// Constructor.
		/// </summary>
		public VALVARIACharacterizationDataControl()
		{
			// Creates the XAML-declared elements such as tiAssayCharacterization, the buttons,
			// txtMessage and lblStatus, which later methods use directly.
			InitializeComponent();
			_unitControl = new VALVARIAUnitControl();
			_groupControl = new PropertyGroupControl();
			_parameterControl = new VALVARIAPropertyParameterControl();
			// When the parameter editor raises HideControl, the handler hides the adorning editor,
			// so AdorningEditorManager must be set before that event can fire.
			_parameterControl.HideControl += _parameterControl_HideControl;

			// All four grids receive the same grid binding path. Their own ViewModel dependency
			// property is bound separately in BindingViewModelToChild.
			CharacterizationProperty = new VALVARIACharacterizationGridControl {Name = "CharacterizationProperty"};
			CharacterizationProperty.SetGridBinding("ViewModel.Table");
			CharacterizationGCData = new VALVARIACharacterizationPureComponentDataGridControl {Name = "CharacterizationGCData"};
			CharacterizationGCData.SetGridBinding("ViewModel.Table");
		    CharacterizationDistillationData = new VALVARIACharacterizationDistillationDataGridControl{Name = "CharacterizationDistillationData"};
		    CharacterizationDistillationData.SetGridBinding("ViewModel.Table");
			CharacterizationValidation = new VALVARIACharacterizationValidationGridControl {Name = "CharacterizationValidation"};
            CharacterizationValidation.SetGridBinding("ViewModel.Table");
			// These TabItems are only built here. OnViewModelChanged adds them to
			// tiAssayCharacterization once a non-null view-model arrives. The Output Summary
			// header string is also the key that tiAssayCharacterization_SelectionChanged uses to
			// find this tab, so both must use the same resource.
			tiCharacterizationProperty = new TabItem
			{ 
				Header = VALVARIABasicScreensResource.Text_AssayCharacterizatonCtl_OutputSummary,
				Name = "tiCharacterizationProperty",
				Content = CharacterizationProperty
			};
            tiCharacterizationGCData = new TabItem
			{
				Header = VALVARIABasicScreensResource.Text_AssayInputCtl_PureComponent,
				Name = "tiCharacterizationGCData",
				Content = CharacterizationGCData
			};
		    tiCharacterizationDistillationData = new TabItem
		    {
		        Header=VALVARIABasicScreensResource.Text_AssayCharacterizatonCtl_Distillation,
                Name = "tiCharacterizationDistillationData",
		        Content = CharacterizationDistillationData
		    };
			// This string header is later replaced with a StackPanel by setMessageHead. After
			// that, SelectTab can no longer match this tab by its header text.
			tiCharacterizationValidation = new TabItem
			{ 
				Header = VALVARIABasicScreensResource.Text_AssayCharacterizatonCtl_Validation,
				Name = "tiCharacterizationValidation",
				Content = CharacterizationValidation
			};
			_tiPropertyMatchSetting.Header = VALVARIABasicScreensResource.Text_AssayCharacterizatonCtl_PropertyMatch;
			_tiPropertyMatchSetting.Content = _propertyMatchSetting;
		}

		/// <summary>
		/// Property of separate data GC on GC tab.
		/// </summary>
		public VALVARIACharacterizationPureComponentDataGridControl CharacterizationGCData
		{
			get;
			set;
		}

		/// <summary>
		/// Property of separate data Validation on Validation tab.
		/// </summary>
		public VALVARIACharacterizationValidationGridControl CharacterizationValidation
		{
			get;
			set;
		}

	    /// <summary>
	    /// Property of separate data on Distillation tab.
	    /// </summary>
	    public VALVARIACharacterizationDistillationDataGridControl CharacterizationDistillationData
	    {
	        get;
	        set;
	    }
        /// <summary>
        /// Property of separate data property on property tab.
        /// </summary>
        public VALVARIACharacterizationGridControl CharacterizationProperty
        {
            get;
            set;
        }

        /// <summary>
        /// Characterization output summary TabItem
        /// </summary>
        public TabItem tiCharacterizationProperty
        {
            get;
            set;
        }

        /// <summary>
        /// GC TabItem
        /// </summary>
        public TabItem tiCharacterizationGCData
        {
            get;
            set;
        }

	    /// <summary>
	    /// Distillation TabItem
	    /// </summary>
	    public TabItem tiCharacterizationDistillationData
	    {
	        get;
	        set;
	    }

        /// <summary>
        /// Validation TabItem
        /// </summary>
        public TabItem tiCharacterizationValidation
        {
            get;
            set;
        }

		/// <summary>
		/// Forwards the parameter editor's hide request to the shared adorning editor manager.
		/// </summary>
		void _parameterControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
		{
			AdorningEditorManager.HideEditor();
		}

		/// <summary>
		/// Get/Set for adorning editor manager.
		/// </summary>
		public VALVARIAAdorningEditorManager AdorningEditorManager
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the view-model.
		/// </summary>
		public IValvariaViewModel ViewModel
		{
			get
			{
				return (IValvariaViewModel) GetValue(ViewModelProperty);
			}
			set
			{
				SetValue(ViewModelProperty, value);
			}
		}

		/// <summary>
		/// Static change callback for ViewModelProperty. It casts the old and new values with `as`,
		/// so a value that does not implement IValvariaViewModel reaches OnViewModelChanged as
		/// null.
		/// </summary>
		private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			var screenControl = d as VALVARIACharacterizationDataControl;
			if (screenControl != null)
			{
				screenControl.OnViewModelChanged(args.OldValue as IValvariaViewModel, args.NewValue as IValvariaViewModel);
			}
		}

		/// <summary>
		/// Runs on each ViewModel change. First it detaches the previous view-model's additional
		/// content from its tabs, then it rebuilds every tab and button state for the new
		/// view-model.
		/// </summary>
		private void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
		{
            if (oldValue != null)
            {
                // If the old value is not a VALVARIACharacterizationViewModel, the method returns
                // here and the new view-model's tabs and buttons are not set up.
                var preCharVM = oldValue as VALVARIACharacterizationViewModel;
                if (preCharVM == null) return;
                // Clears the Content of each tab that held old additional content, found by its
                // stored Index. This releases those elements from tabs that are about to be
                // cleared, because a WPF element can have only one logical parent.
                foreach (var oldContent in preCharVM.AdditionalContents)
                {
                    // An Index that is at or past the current tab count is skipped rather than
                    // indexed.
                    if (oldContent.Index < tiAssayCharacterization.Items.Count)
                    { 
                        var tabItem = tiAssayCharacterization.Items[oldContent.Index] as TabItem;
                        if (tabItem != null) tabItem.Content = null;
                    }
                }
            }

			if (newValue != null)
			{
                // The tab list is rebuilt in a fixed order: output summary, pure component,
                // distillation, validation, property match. Additional content is then inserted at
                // its own Index. For example, content with Index 2 lands between pure component
                // and distillation and pushes distillation to position 3. Each later insert shifts
                // any earlier inserted tab whose position is at or after its Index.
                tiAssayCharacterization.Items.Clear();  
                tiAssayCharacterization.Items.Add(tiCharacterizationProperty);
                tiAssayCharacterization.Items.Add(tiCharacterizationGCData);
                tiAssayCharacterization.Items.Add(tiCharacterizationDistillationData);

                // This only replaces the Header object of the validation TabItem, so it can run
                // before that tab is added. It assumes GetDataObject returns an IValvariaAssay.
                setMessageHead((ViewModel.Parent.GetDataObject() as IValvariaAssay).Errors);
			    tiAssayCharacterization.Items.Add(tiCharacterizationValidation);
			    tiAssayCharacterization.Items.Add(_tiPropertyMatchSetting);
			    var charViewModel = newValue as VALVARIACharacterizationViewModel;
			    foreach (var uiContent in charViewModel.AdditionalContents)
			    {
			        // Each piece of additional content is closed before it is wrapped in a new
			        // TabItem.
			        uiContent.CloseUIContent();
			        var item = new TabItem
			        {
                        Content = uiContent.UIContent,
                        Header = uiContent.HeaderString
			        };
			        // The inserted tabs carry a Header but no Tag, so IsMatchTabItemTag never
			        // matches them.
			        tiAssayCharacterization.Items.Insert(uiContent.Index, item);
			    }

				//Disable command for raw assay
				var assay = ViewModel.Parent.GetDataObject() as IValvariaAssay;
				// Navigation is disabled only for a raw assay. It stays enabled for every other
				// type, including when no assay is available.
				if (assay != null && assay.AssayType == ValvariaAssayType.RawAssay)
					btnNaviTo.IsEnabled = false;
				else
					btnNaviTo.IsEnabled = true;

				if (assay != null)
				{
					// The MC property button is hidden when OverWriteType is 3 and shown
					// otherwise. With a null assay its visibility is left as it was.
					if (assay.OverWriteType == 3)
					{
						btnShowMCProperty.Visibility = Visibility.Collapsed;
					}
					else
					{
						btnShowMCProperty.Visibility = Visibility.Visible;
					}
				}

				// disable flash screen when it is from raw csv
				if (assay != null)
				{
					// Flash is disabled for an assay that comes from raw CSV, and also when there
					// is no assay at all.
					if (assay.IsFromRawCSV())
						btnFlashAssay.IsEnabled = false;
					else
						btnFlashAssay.IsEnabled = true;
				}
				else
					btnFlashAssay.IsEnabled = false;

			    // Queries the input/output mode through a command that fills a result holder. The
			    // button is updated only when Result comes back as a bool. True shows the
			    // results-only text and tooltip and checks the toggle, while false shows the
			    // results-and-inputs text.
			    VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
			    newValue.RunCommand("GetShowInputOutput", result);
			    if (result.Result is bool)
			    {
			        var bresult = (bool) result.Result;
			        btnShowInputOutput.Content = bresult
			                                         ? VALVARIABasicScreensResource.TextShowResultsOnly
			                                         : VALVARIABasicScreensResource.TextShowResultsAndInputs;
			        btnShowInputOutput.IsChecked = bresult;
			        btnShowInputOutput.ToolTip = bresult
			                                         ? VALVARIABasicScreensResource.TooltipShowResultsOnlyButton
			                                         : VALVARIABasicScreensResource.TooltipShowResultsAndInputsButton;
			    }
			}
		}

		/// <summary>
		/// Replaces the validation tab header with a new StackPanel on each call. Errors take
		/// precedence over warnings. For example, ["Error: a", "Warning: b"] gives the red diamond,
		/// ["warning x"] gives the yellow triangle, and an empty list gives text only. A null
		/// errors list, or a null validation tab, leaves the header untouched.
		/// </summary>
		private void setMessageHead(IEnumerable<string> errors)
		{
			if (tiCharacterizationValidation != null && errors != null)
			{
				// Matching lower-cases each entry and then checks the prefix, so "ERROR: x" and
				// "Errors found" both count. Null entries are skipped.
				var errCount = errors.Count(e => e != null && e.ToLowerInvariant().StartsWith("error"));
				var warningCount = errors.Count(e => e != null && e.ToLowerInvariant().StartsWith("warning"));
				if (errCount > 0)
				{
					var sp = new StackPanel();
					sp.Orientation = Orientation.Horizontal;
					var img = new Image();
					img.Source = ImageResources.Status_RedDiamond;
					sp.Children.Add(img);
					var tb = new TextBlock();
					tb.Text = VALVARIABasicScreensResource.Text_AssayCharacterizatonCtl_Validation;
					sp.Children.Add(tb);
					tiCharacterizationValidation.Header = sp;
				}
				else if (warningCount > 0)
				{
					var sp = new StackPanel();
					sp.Orientation = Orientation.Horizontal;
					var img = new Image();
					img.Source = ImageResources.Status_YellowTriangle;
					sp.Children.Add(img);
					var tb = new TextBlock();
					tb.Text = VALVARIABasicScreensResource.Text_AssayCharacterizatonCtl_Validation;
					sp.Children.Add(tb);
					tiCharacterizationValidation.Header = sp;
				}
				else
				{
					// The plain variant keeps the StackPanel's default vertical orientation and
					// adds no image.
					var sp = new StackPanel();
					var tb = new TextBlock();
					tb.Text = VALVARIABasicScreensResource.Text_AssayCharacterizatonCtl_Validation;
					sp.Children.Add(tb);
					tiCharacterizationValidation.Header = sp;
				}
			}
		}
		/// <summary>
		/// Chooses which adorning editor the grid shows. The column's tag comes from e.AdornedCell,
		/// but the cell passed to GetPropertyParameter comes from the grid's CurrentCell.
		/// </summary>
		void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
		{
			var grid = sender as GridControl;
			if (grid == null)
				return;

			var gridControlCell = grid.CurrentCell;
			if (gridControlCell == null || gridControlCell.Row == null)
				return;

			// Gets the host control of the current row's cell in the current column. This is what
			// GetPropertyParameter reads its property from.
			var cell = gridControlCell.Row[grid.CurrentCell.Column].HostControl;

			// A column with no VALVARIADataTag falls through to the unit editor, as does any
			// non-Property data type.
			VALVARIADataTag columnTag = e.AdornedCell.Column == null ? null : e.AdornedCell.Column.Tag as VALVARIADataTag;
			if (columnTag != null && columnTag.DataType == VALVARIADataColumnType.Property)
			{
				var assay = ViewModel.Parent.GetDataObject() as IValvariaAssay;
				// A fresh parameter object is built on every request and set as the editor's
				// DataContext, so edits do not carry over between cells.
				var property =  GetPropertyParameter(cell); 
				_parameterControl.DataContext = property;
				e.AdorningEditor = _parameterControl;
			}
			else 
			{
				e.AdorningEditor = _unitControl;
			}
		}
		/// <summary>
		/// Walks from the cell to its BindingDataRow, then to the VALVARIADataRecord, then to the
		/// IValvariaPropertyInstance in its Tag. A null cell returns null. Any cast that fails
		/// along the way returns an empty parameter object instead.
		/// </summary>
		private VALVARIAPropertyParameter GetPropertyParameter(GridControlCell cell)
		{
			if (cell == null) return null;

			var ret = new VALVARIAPropertyParameter();
			var bdRow = cell.Cell.Row as BindingDataRow;
			if (bdRow == null)
				return ret;
			var dataItem = bdRow.DataItem as VALVARIADataRecord;
			if (dataItem == null)
				return ret;

			var prop = dataItem.Tag as IValvariaPropertyInstance;
			if (prop == null)
				return ret;
			// DimensionName is the unit dimension name only when both UnitDimension and
			// UnitDimensionName are non-null. Otherwise it is an empty string.
			if (prop.UnitDimension != null && prop.UnitDimensionName != null)
				ret.DimensionName = prop.UnitDimensionName;
			else
				ret.DimensionName = string.Empty;
			ret.PropertyName = prop.Property.Name;
			return ret;
		}

        /// <summary>
        /// User control data.
        /// </summary>
		public DataTable Table {
			get
			{
				return (DataTable) GetValue(TableProperty);
			}
			set
			{
				SetValue(TableProperty, value);
			}
		}

        /// <summary>
        /// Binding data to grid.
        /// </summary>
		public void BindingViewModelToChild()
		{
			// Each binding finds the nearest ancestor of this control's type, so it resolves only
			// once the target sits inside this control's tree. The property grid gets the whole
			// ViewModel, while the other grids get sub-properties of it. Because the source is
			// this control's ViewModel, replacing the ViewModel re-targets every child.
			BindingOperations.SetBinding(CharacterizationProperty, VALVARIACompositeEditorControl.ViewModelProperty, new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (VALVARIACharacterizationDataControl), 1), Path = new PropertyPath("ViewModel") });
            BindingOperations.SetBinding(CharacterizationGCData, VALVARIACompositeEditorControl.ViewModelProperty, new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (VALVARIACharacterizationDataControl), 1), Path = new PropertyPath("ViewModel.PureComponent") });
            BindingOperations.SetBinding(CharacterizationDistillationData, VALVARIACompositeEditorControl.ViewModelProperty, new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (VALVARIACharacterizationDataControl), 1), Path = new PropertyPath("ViewModel.DistillationData") });
            BindingOperations.SetBinding(CharacterizationValidation, VALVARIACompositeEditorControl.ViewModelProperty, new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (VALVARIACharacterizationDataControl), 1), Path = new PropertyPath("ViewModel.Validation") });
            BindingOperations.SetBinding(_propertyMatchSetting, VALVARIACompositeEditorControl.ViewModelProperty, new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (VALVARIACharacterizationDataControl), 1), Path = new PropertyPath("ViewModel.PropertyMatchSetting") });

		    // The status text and its tooltip both show StatusMessage, the label background
		    // follows StatusColor, and the navigation button takes its command from the
		    // view-model.
		    BindingOperations.SetBinding(txtMessage, TextBlock.TextProperty,  new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (VALVARIACharacterizationDataControl), 1), Path = new PropertyPath("ViewModel.StatusMessage") });
			BindingOperations.SetBinding(txtMessage, ToolTipProperty, new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (VALVARIACharacterizationDataControl), 1), Path = new PropertyPath("ViewModel.StatusMessage") });
			BindingOperations.SetBinding(lblStatus, BackgroundProperty, new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (VALVARIACharacterizationDataControl), 1), Path = new PropertyPath("ViewModel.StatusColor") });
			BindingOperations.SetBinding(btnNaviTo, Button.CommandProperty,new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (VALVARIACharacterizationDataControl), 1), Path = new PropertyPath("ViewModel.CommandNavigateToInput") });
		}

        /// <summary>
        /// Remove bindings.
        /// </summary>
		public void RemoveBindingViewModelFromChild()
		{
            // Only the five grid ViewModel bindings are cleared. The status text, tooltip, color
            // and command bindings made in BindingViewModelToChild remain.
            if (CharacterizationProperty != null)
				BindingOperations.ClearBinding(CharacterizationProperty, VALVARIACompositeEditorControl.ViewModelProperty);
			BindingOperations.ClearBinding(CharacterizationGCData, VALVARIACompositeEditorControl.ViewModelProperty);
			BindingOperations.ClearBinding(CharacterizationDistillationData, VALVARIACompositeEditorControl.ViewModelProperty);
			BindingOperations.ClearBinding(CharacterizationValidation, VALVARIACompositeEditorControl.ViewModelProperty);
			BindingOperations.ClearBinding(_propertyMatchSetting, VALVARIACompositeEditorControl.ViewModelProperty);
		}

		/// <summary>
		/// Marks a left press as handled when GetParentByType returns a TabItem for its original
		/// source. This stops the tunneling event and the bubbling MouseLeftButtonDown from
		/// reaching handlers that did not register for handled events.
		/// </summary>
		private void tiAssayCharacterization_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			var mouseWhere = e.OriginalSource as Visual;
			if (mouseWhere != null)
			{
				var parentTabItem = VALVARIAUtility.GetParentByType(e.OriginalSource as DependencyObject, typeof(TabItem));
				if (parentTabItem != null)
				{
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Call this method to refresh the property grid when user properties are added or removed.
		/// </summary>
		public void UpdatePropertySource()
		{
			// Passes the add/remove notification to the property grid.
			CharacterizationProperty.OnAddRemoveUserProperty();
		}

        /// <summary>
        /// Setup the control by a view-model.
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="assayWatcherViewModel"></param>
		public void SetupControlByViewModel(IValvariaViewModel viewModel, IValvariaViewModel assayWatcherViewModel)
		{
		    (viewModel as VALVARIACharacterizationViewModel).ScreenOpened = true;
			// The order here is: mark the screen opened, create the child bindings, assign
			// ViewModel (which triggers OnViewModelChanged), then refresh the status bar.
			BindingViewModelToChild();
			ViewModel = viewModel;
		    (viewModel as VALVARIACharacterizationViewModel).UpdateAssayStatusBar();
		}

        /// <summary>
        /// Add a tabbed-item
        /// </summary>
        /// <param name="ItemControl"></param>
        public void AddTabItem(object ItemControl)
        {
            var hasBeenFound = false;
            object selectuiCont = null;
            foreach (var uiCont in tiAssayCharacterization.Items)
            {
                if (IsMatchTabItemTag(uiCont, (ItemControl as TabItem).Tag))
                {
                    hasBeenFound = true;
                    selectuiCont = uiCont;
                }
            }

            if (hasBeenFound)
            {
                tiAssayCharacterization.Items.Remove(selectuiCont);
            }

            tiAssayCharacterization.Items.Add(ItemControl);
        }

        /// <summary>
        /// Makes three passes on each selection change: build display data for newly selected
        /// additional content, publish a plot refresh event, and show or hide the input/output
        /// toggle.
        /// </summary>
        private void tiAssayCharacterization_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var xtab = sender as XamTabControl;
            if (xtab == null) return;
            var charViewModel = ViewModel as VALVARIACharacterizationViewModel;
            if (charViewModel != null)
            {
                // Additional content is matched to a selected tab by equality between its
                // HeaderString and the tab's Header, not by index.
                foreach (var uiContent in charViewModel.AdditionalContents)
                {
                    foreach (var selectItem in e.AddedItems)
                    {
                        var selectedItem = selectItem as TabItem;
                        if (selectedItem != null && Equals(selectedItem.Header, uiContent.HeaderString))
                            uiContent.BuildDataToDisplay();
                    }
                }
            }

            // Tell AssayWatcher to refresh plot tab when user double-click or either unselect the plot page.
            var isPlotTabFound = false;
            object plotCont = null; // find the Characterziation plot tab
            // Finds the last tab whose Tag text contains "Plot". Tag.ToString() is used here, so a
            // non-string Tag can also match.
            foreach (var uiCont in tiAssayCharacterization.Items)
            {
                if ((uiCont as TabItem).Tag != null && (uiCont as TabItem).Tag.ToString().Contains("Plot"))
                {
                    isPlotTabFound = true;
                    plotCont = uiCont;
                }
            }

            // While a plot tab exists, every selection change publishes a refresh. Tag is "Plot"
            // when that tab is selected and "Unknown" otherwise.
            if (plotCont != null && isPlotTabFound && ViewModel != null)
            {
                var eArgs = new VALVARIARefreshAssayWatcherRibbonEventArgs();
                eArgs.AssayId = (ViewModel.Parent.GetDataObject() as IValvariaAssay).uuid;
                eArgs.Tag = (plotCont as TabItem).IsSelected ? "Plot" : "Unknown";
                (ViewModel as VALVARIACharacterizationViewModel).EventAggregator.GetEvent<VALVARIARefreshAssayWatcherRibbonEvents>().Publish(eArgs);
            }



            // **** show/hide top right show_input_output button according to the highlighted tab item. 
            foreach (var uiCont in tiAssayCharacterization.Items) // find the Characterziation Output tab
            {
                var tabItem = uiCont as TabItem;
                if (!Equals(tabItem.Header, VALVARIABasicScreensResource.Text_AssayCharacterizatonCtl_OutputSummary)) continue;

                if (tabItem.IsSelected)
                    btnShowInputOutput.Visibility = Visibility.Visible;
                else
                    btnShowInputOutput.Visibility = Visibility.Collapsed;
                break;
            }
        }

        /// <summary>
        /// Remove a tabbed-item
        /// </summary>
        /// <param name="TabItemTag"></param>
        public void RemoveTabItem(object TabItemTag)
        {
            TabItem removecont = null;
            foreach (var uiCont in tiAssayCharacterization.Items)
            {
                if (IsMatchTabItemTag(uiCont, TabItemTag))
                {
                    removecont = uiCont as TabItem;
                    break;
                }
            }
            if (removecont != null)
            {
                tiAssayCharacterization.Items.Remove(removecont);
                if (tiAssayCharacterization.Items.Count >= 1)
                    (tiAssayCharacterization.Items[0] as TabItem).IsSelected = true;
            }
        }

        /// <summary>
        /// Clear the view-model bindings from this control.
        /// </summary>
        public void ClearViewModelBindings()
		{
		}

        /// <summary>
        /// Update views
        /// </summary>
        public void UpdateViews()
        {
            setMessageHead((ViewModel.Parent.GetDataObject() as IValvariaAssay).Errors);
        }


        /// <summary>
        /// Is a tabitem selected.
        /// </summary>
        /// <param name="TabItemTag"></param>
        /// <returns></returns>
        public bool IsTabItemSelected(object TabItemTag)
        {
            var hasBeenFound = false;
            object selectuiCont = null;
            foreach (var uiCont in tiAssayCharacterization.Items)
            {
                if (IsMatchTabItemTag(uiCont, TabItemTag))
                {
                    hasBeenFound = true;
                    selectuiCont = uiCont;
                }
            }
            if (hasBeenFound)
            {
                return (selectuiCont as TabItem).IsSelected;
            }

            return false;
        }

        /// <summary>
        /// Can this control accept a tabitem.
        /// </summary>
        /// <param name="TabItemTag"></param>
        /// <returns></returns>
        public bool CanAcceptTabItem(object TabItemTag)
        {
            if (TabItemTag is string && (TabItemTag as string).Equals("Plot")) // try to open Plot page (Double Click plot node)
            {
                return true;
            } 

            return true;
        }

        // ******************************************** internal methods that will be called during above interface methods call ***********************************


        private bool IsMatchTabItemTag(object item, object tabitemtag)
        {
            return ((item as TabItem).Tag is string) && ((item as TabItem).Tag as string).Contains(tabitemtag as string);
        }

        /// <summary>
        /// Tabbed-item might be created dynamically at a later time, so set keyboard focus once we have a tab-item created.
        /// </summary>
        public void SetKeyboardFocus()
        {
            if (tiAssayCharacterization.Items == null || tiAssayCharacterization.Items.Count == 0)
                return;

            foreach (var item in tiAssayCharacterization.Items)
            {
                var selectedTabItem = item as TabItem;
                if (selectedTabItem != null && selectedTabItem.IsSelected)
                {
                    Keyboard.Focus(selectedTabItem);
                    break;
                }
            }
        }

        /// <summary>
        ///  Select a tab item.
        /// </summary>
        /// <param name="TabItemTag"></param>
        public void SelectTab(object TabItemTag)
        {
            string tabName = TabItemTag as string;
            foreach (var item in tiAssayCharacterization.Items)
            {
                var selectedTabItem = item as TabItem;
                if (selectedTabItem == null) continue;
                if (string.Equals(selectedTabItem.Header.ToString(), tabName))
                {
                    tiAssayCharacterization.SelectedItem = selectedTabItem;
                    Keyboard.Focus(selectedTabItem);
                    break;
                }
            }
        }

        /// <summary>
        /// Opens the flash assay window through the characterization view-model.
        /// </summary>
        public void btnFlashAssay_Click(object sender, RoutedEventArgs e)
		{
           ( ViewModel as VALVARIACharacterizationViewModel).ShowFlashAssayWindow();
		}

        private void btnShowMCProperty_Click(object sender, RoutedEventArgs e)
		{            
			// Runs the MC property command with no argument.
			ViewModel.RunCommand("ShowMCProperty", null);
		}

        /// <summary>
        /// The toggle has already flipped when this runs. Its new IsChecked value rebuilds the
        /// table, and then the mode is read back to update the text and tooltip. IsChecked is not
        /// set from the result.
        /// </summary>
        private void btnShowInputOutput_Click(object sender, RoutedEventArgs e)
        {
            var togglebutton = sender as ToggleButton;
            if (togglebutton == null) return;

            ViewModel.RunCommand("BuildCurrentTable", togglebutton.IsChecked);

            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
            ViewModel.RunCommand("GetShowInputOutput", result);
            if (result.Result is bool)
            {
                var bresult = (bool)result.Result;
                btnShowInputOutput.Content = bresult
                                                 ? VALVARIABasicScreensResource.TextShowResultsOnly
                                                 : VALVARIABasicScreensResource.TextShowResultsAndInputs;
                btnShowInputOutput.ToolTip = bresult
                                                 ? VALVARIABasicScreensResource.TooltipShowResultsOnlyButton
                                                 : VALVARIABasicScreensResource.TooltipShowResultsAndInputsButton;
            }
        }
	}
}
