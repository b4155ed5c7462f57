/*
 * Backs a three-column grid for choosing which assay properties take part in the MC regression:
 * each row holds a selected flag at index 0, a property name at index 1 and a standard deviation
 * percentage at index 2. The grid is kept in step with Assay.MolChar.ListRegData, the dictionary
 * of selected properties and their deviations. BuildData rebuilds the rows from the
 * supported-property list and then rescans the Input, component and distillation cut tables to
 * add, re-flag or drop rows. Cell edits arrive through RawData_PropertyChanged, and header check
 * box toggles arrive through Checkcol_PropertyChanged. Both write back to ListRegData and raise an
 * input-changed event, which CanBuildData ignores when it comes from a view model of this Type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

using Infragistics.Windows;

using BelneLia.TorroRex.DesignPatterns;
using BelneLia.TorroRex.Infrastructure;

using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls;

using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.LocalCommunication;

using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.DistillationCalulator;
using System.Windows.Controls.Primitives;

namespace BelneLia.TorroRex.BasicScreens
{
	/// <summary>
	/// Also validates the regression tolerance and maximum iteration inputs and shows a message box
	/// for each rejected value.
	/// </summary>
	public class RegressionGridViewModel : TabPartGridControlViewModelBasis, IAutoSetup
	{
		private bool _IsMCRegressionComplete = false;
		private bool _MCPropertySelectionCustomized = false;
		private VALVARIADataCollection _rawData = new VALVARIADataCollection();
		private string _RegTol = string.Empty;
		private string _RegMax = string.Empty;
		private CheckBoxColumn _checkCol = null;
		/// <summary>
		/// Direction of the next header check box toggle: null means not yet decided, true means
		/// the next toggle checks every row that has data points, and false means it clears every
		/// row. It flips after each toggle, so clicks alternate between select-all and clear-all.
		/// </summary>
		private bool? _IsToSelectAll = null;

		public RegressionGridViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
		{
			// CanBuildData compares against this same string, so input-changed events raised from
			// here do not trigger a rebuild of this grid.
			this.Type = "AFAMMCRegressionViewModel";
			// The handler ignores any event whose sender is not a VALVARIADataRecord, so only
			// per-record cell changes are acted on.
			RawData.PropertyChanged += new PropertyChangedEventHandler(RawData_PropertyChanged);
		}


		public bool IsMCRegressionComplete
		{
			get { return _IsMCRegressionComplete; }
			set
			{
				_IsMCRegressionComplete = value;
				OnPropertyChanged("IsMCRegressionComplete");
			}
		}

		public IValvariaOptions VALVARIAOption
		{
			get
			{
				return UnityContainer.Resolve<IValvariaOptions>();
			}
		}

		/// <summary>
		/// Once true, InitPropertiesToEngine stops auto-selecting properties, and the header toggle
		/// skips its default-based choice of direction. It is set whenever the user changes a row's
		/// check box or the header.
		/// </summary>
		public bool MCPropertySelectionCustomized
		{
			get
			{
				return _MCPropertySelectionCustomized;
			}
			set
			{
				if(_MCPropertySelectionCustomized != value)
				{
					_MCPropertySelectionCustomized = value;
				}
			}
		}

		public override void InitData()
		{
			base.InitData();

			InitPropertiesToEngine();
		}

		/// <summary>
		/// Auto-selects every supported property of the Input cut table, using its default
		/// deviation, when the user has not customised the selection.
		/// </summary>
		private void InitPropertiesToEngine()
		{
			if (MCPropertySelectionCustomized)
				return;

			
			// An existing selection is kept as it is when regression is enabled or when it holds
			// more than the cut-yield defaults. Otherwise the Input properties are added to it.
			if (Assay.MolChar.ListRegData.Count > 0)
			{				
				if (Assay.MolChar.EnableRegression)
					return;
				
				if (HasAdditionalEngineDefaultProperty())
					return;
			}

			

			// The key is checked before indexing, so an assay without an Input table leaves the
			// list unchanged.
			if (Assay.namedRawDataCuts.ContainsKey("Input"))
			{
				foreach (IValvariaPropertyInstance pi in Assay.namedRawDataCuts["Input"].Properties.PropertyInstances)
				{
					string propName = pi.Property.Name;
					//Check whether the property is supported
					if (!RegressProperty.IsSupport(propName))
						continue;

					//Check whether the property is already in list
					if (Assay.MolChar.ListRegData.ContainsKey(propName))
						continue;

					AddPropertyToListRegData(propName);
				}
			}

		}

		/// <summary>
		/// Returns false for an empty list or one holding only CutYieldByVol and/or CutYieldByWt.
		/// For example, {CutYieldByWt} gives false, but {CutYieldByWt, RVP} has a count of 2
		/// without both yields and gives true.
		/// </summary>
		private bool HasAdditionalEngineDefaultProperty()
		{
			if (Assay.MolChar.ListRegData.Count == 0)
				return false;

			if (Assay.MolChar.ListRegData.Count == 1 && (Assay.MolChar.ListRegData.ContainsKey("CutYieldByVol") || Assay.MolChar.ListRegData.ContainsKey("CutYieldByWt")))
			{
				return false;
			}

			if (Assay.MolChar.ListRegData.Count == 2 && Assay.MolChar.ListRegData.ContainsKey("CutYieldByVol") && Assay.MolChar.ListRegData.ContainsKey("CutYieldByWt"))
			{
				return false;
			}

			return true;
		}


		private void RemovePropertyFromListRegData(string propName)
		{
			if (Assay.MolChar.ListRegData.ContainsKey(propName))
				Assay.MolChar.ListRegData.Remove(propName);
		}

		private void AddPropertyToListRegData(string propName)
		{
			if (Assay.MolChar.ListRegData.ContainsKey(propName))
				return;

			double stdDevValue = RegressProperty.DefaultStdDevValue(propName);
		    Assay.MolChar.SetRegressionData(propName, stdDevValue);
		}


		public VALVARIADataCollection RawData
        {
            get { return _rawData; }
            private set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }


		/// <summary>
		/// The getter reloads the cache from the engine value on every read, so the setter compares
		/// the typed text against that value's ToString form.
		/// </summary>
		public string RegTol
        {
            get { _RegTol = Assay.MolChar.RegTol.ToString(); return _RegTol; }
            set
            {
                // Invalid text shows a message and returns early, without writing to the engine or
                // raising a change.
                if (value != _RegTol)
                {
                    if (!checkRegTol(value)) return;
                    _RegTol = value;
                    // Only text that differs from the current formatted value is written back. For
                    // example, "0.0010" differs from "0.001" and is stored as 0.001.
                    if (Assay.MolChar.RegTol.ToString() != value)                    
                    {
                        Assay.MolChar.RegTol = Convert.ToDouble(value);
                    }
                    OnPropertyChanged("RegTol");
                }
            }
        }

        /// <summary>
        /// Same read-through and validation pattern as RegTol, but for the iteration limit.
        /// checkRegMax has already limited the text to a value that fits Convert.ToInt16.
        /// </summary>
        public string RegMax
        {
            get { _RegMax = Assay.MolChar.RegMaxIter.ToString(); return _RegMax; }
            set
            {
                if (value != _RegMax)
                {
                    if (!checkRegMax(value)) return;
                    _RegMax = value;
                    if (Assay.MolChar.RegMaxIter.ToString() != value)
                    {
                        Assay.MolChar.RegMaxIter = Convert.ToInt16(value);
                    }
                    OnPropertyChanged("RegMax");
                }
            }
        }

        /// <summary>
        /// Accepts whole numbers from 1 to 9999. Text outside the short range, such as "40000",
        /// fails TryParse and gets the invalid-number message instead of the out-of-range one.
        /// </summary>
        private bool checkRegMax(string StrInput)
        {
            short iMax;
            bool bConvert = short.TryParse(StrInput, out iMax);
            if (!bConvert)
            {
                MessageBox.Show(VALVARIABasicScreensResource.Msg_MCInvalidIterationNumber, VALVARIAShellResource.Shell_ProductName,MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            // For example, "0" or "10000" parse successfully but are rejected here.
            if (iMax > 9999 || iMax < 1)
            {
                MessageBox.Show(VALVARIABasicScreensResource.Msg_MCIterationNumberOutOfRange, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            return true;
        }



		/// <summary>
		/// Accepts tolerances greater than 0.0000001 and up to 0.1. For example, "0.1" passes,
		/// while "0.0000001" itself is rejected.
		/// </summary>
		private bool checkRegTol(string StrInput)
        {
            double tolerance;
            bool bConvert = double.TryParse(StrInput, out tolerance);
            if (!bConvert)
            {
                MessageBox.Show(VALVARIABasicScreensResource.Msg_MCInvalidToleranceValue, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            // Parsing uses double.TryParse with the current culture's number format.
            if (tolerance > 0.1 || tolerance <= 0.0000001)
            {
                MessageBox.Show(VALVARIABasicScreensResource.Msg_MCToleranceValueOutOfRange, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            return true;
        }

		/// <summary>
		/// Accepts deviations greater than 0 and up to 100. Each failure shows its own message box,
		/// so a loop over several invalid rows shows one box per row.
		/// </summary>
		public bool checkRegStd(string StrInput)
        {
            double RegStd;
            bool bConvert = double.TryParse(StrInput, out RegStd);
            if (!bConvert)
            {
                MessageBox.Show(VALVARIABasicScreensResource.Msg_MCInvalidStdDevValue, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            if (RegStd > 100 || RegStd <= 0.0)
            {
                MessageBox.Show(VALVARIABasicScreensResource.Msg_MCStdDevValueOutOfRange, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            return true;
        }


		/// <summary>
		/// Moves the IsChecked listener from the previous header column to the new one, so only the
		/// current column drives the select-all logic.
		/// </summary>
		private CheckBoxColumn CheckCol
		{
			get
			{
				return _checkCol;
			}
			set
			{
				if (_checkCol != null)
					_checkCol.PropertyChanged -= Checkcol_PropertyChanged;

				if (value != null)
				{
					value.PropertyChanged += Checkcol_PropertyChanged;
				}

				_checkCol = value;
			}
		}

		/// <summary>
		/// Runs when the header check box changes. It decides whether to check or clear all rows,
		/// applies that to both the rows and ListRegData, and then sets the header to reflect the
		/// result.
		/// </summary>
		private void Checkcol_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals("IsChecked"))
			{
				int checkedCount = 0;
				bool? returnValue = false;
				CheckBoxColumn checkbox = sender as CheckBoxColumn;
				if (checkbox != null)
				{
					if (!MCPropertySelectionCustomized)
					{
						if (HasAdditionalEngineDefaultProperty())
						{
							// When the selection holds extra properties, a non-null header state
							// means clear and an indeterminate state means select all. The else
							// branch below uses the opposite mapping.
							if (!_IsToSelectAll.HasValue)
							{
								if (checkbox.IsChecked.HasValue)
									_IsToSelectAll = false;
								else
									_IsToSelectAll = true;
							}

						}
						else
						{
							if (!_IsToSelectAll.HasValue)
							{
								if (checkbox.IsChecked.HasValue)
									_IsToSelectAll = true;
								else
									_IsToSelectAll = false;

							}
						}
					}

					// Reached when the selection was already customised: a non-null header state
					// then means select all.
					if (!_IsToSelectAll.HasValue)
					{
						if (checkbox.IsChecked.HasValue)
							_IsToSelectAll = true;
						else
							_IsToSelectAll = false;
					}

					// Rows whose property has no cut table or no counted data points are skipped,
					// so they stay unchecked and out of the regression.
					if (_IsToSelectAll.Value)
					{
						foreach (VALVARIADataRecord data in RawData.DataRecords)
						{
							if (data.DataColumns.Count > 0)
							{
								// Column 1 holds the property name, which locates the cut table
								// and counts its data points.
								int? dataPointNumber = CheckWhetherPropertyHasDataPoint(data.DataColumns[1].ToString(), RegressProperty.GetCutTableContainsTheProperty(Assay, data.DataColumns[1].ToString()));
								if (dataPointNumber == null || dataPointNumber == 0)
									continue;		
								
								data.DataColumns[0] = true;
								UpdatePropertyListForRegression(true, data.DataColumns[1].ToString());								
							}
						}

						// After selecting, the next toggle clears.
						_IsToSelectAll = false;
					}
					else
					{
						foreach (VALVARIADataRecord data in RawData.DataRecords)
						{
							if (data.DataColumns.Count > 0)
							{
								data.DataColumns[0] = false;
								UpdatePropertyListForRegression(false, data.DataColumns[1].ToString());
							}
						}
						// After clearing, the next toggle selects.
						_IsToSelectAll = true;
					}

					foreach (VALVARIADataRecord data in RawData.DataRecords)
					{
						returnValue = data.DataColumns[0] as Nullable<bool>;
						if (returnValue.HasValue && returnValue.Value)
							checkedCount += 1;
					}

					// The listener is detached while the header value is set, so the assignment
					// does not re-enter this handler.
					if (_checkCol != null)
					{
						_checkCol.PropertyChanged -= Checkcol_PropertyChanged;
					}

					// Any partial count, including zero checked rows, leaves the header
					// indeterminate. Only a full count checks it.
					if (checkedCount != RawData.DataRecords.Count)
					{
						checkbox.IsChecked = null;
					}
					else
						checkbox.IsChecked = true;


					if (_checkCol != null)
					{
						_checkCol.PropertyChanged += Checkcol_PropertyChanged;
					}


					MCPropertySelectionCustomized = true;

				}


				// Raised for every IsChecked change, even when the sender is not a CheckBoxColumn.
				RaiseInputChangedEvent(null);
			}
		}

        /// <summary>
        /// Rows are rebuilt before the base step, and the checkable pass runs after it against the
        /// rows just built. The caches are then reloaded and the header is synced.
        /// </summary>
        public override void BuildData()
        {
			BuildBindingData();

			base.BuildData();

			UpdateRegressionTableWithCheckable();


            _RegTol = Assay.MolChar.RegTol.ToString();
            _RegMax = Assay.MolChar.RegMaxIter.ToString();

			// Sets the header from the final row states after the rescan.
			UpdateCheckStatus();
        }

		/// <summary>
		/// Rebuilds the rows from the supported-property list and prunes ListRegData to match. A
		/// property with no cut table or no values loses both its row and its selection. A property
		/// with zero counted data points keeps a read-only, unselected row.
		/// </summary>
		public DataTable BuildBindingData()
		{
			InitPropertiesToEngine();

			BindingDataTable dataTable = null;
			// The columns are created only once, and creating them also wires CheckCol's listener.
			if (Table == null)
			{
				Table = new BindingDataTable(CreateBindingFields());
			}
			dataTable = Table as BindingDataTable;

			VALVARIADataCollection tableRows = new VALVARIADataCollection();

			IValvariaPropertiesForCutsTable inputTable = Assay.namedRawDataCuts["Input"];
			if (inputTable == null)
				return null;

			List<string> propertyList = RegressProperty.GetAllSupportedMCPropertyNameList(Assay);
			//Remove the property instance which is not supported by Distillation engine in current setup.
			List<string> removedKeyList = new List<string>();
			// Unsupported keys are collected first and removed afterwards, because the dictionary
			// cannot change while it is enumerated.
			foreach (string propName in Assay.MolChar.ListRegData.Keys)
			{
				bool found = false;
				foreach (string supportedPropName in propertyList)
				{
					if (propName == supportedPropName)
					{
						found = true;
						break;
					}
				}

				if (!found)
					removedKeyList.Add(propName);
			}

			if (removedKeyList.Count > 0)
			{ 
				foreach (string propName in removedKeyList)
				{
					Assay.MolChar.ListRegData.Remove(propName);
				}
			}

			// Maps row positions to a read-only flag. The position is the row count before the row
			// is added.
			Dictionary<int, bool> readOnlyRows = new Dictionary<int, bool>();
			foreach (string propName in propertyList)
			{
				int? dataPointNumber = CheckWhetherPropertyHasDataPoint(propName, RegressProperty.GetCutTableContainsTheProperty(Assay, propName));
								
				if (dataPointNumber == null)
				{
					if (Assay.MolChar.ListRegData.ContainsKey(propName))
						Assay.MolChar.ListRegData.Remove(propName);
				}
				else
				{
					// Zero counted points means the cut table has defined values but none that
					// count. For example, "Distillation Vol @ X Pct" valued only on narrow cuts
					// gets a check box that cannot be ticked.
					if(dataPointNumber==0)
					{
						if (Assay.MolChar.ListRegData.ContainsKey(propName))
							Assay.MolChar.ListRegData.Remove(propName);
						readOnlyRows.Add(tableRows.DataRecords.Count, true);
					}
					VALVARIADataRecord row = new VALVARIADataRecord();



					row.DataColumns.Add(Assay.MolChar.ListRegData.ContainsKey(propName));
					row.DataColumns.Add(propName);

					// The deviation comes from the selection if present. Otherwise the previous
					// row for the same name is used, which keeps a typed value for unchecked rows
					// across rebuilds. Failing both, the default is used.
					if (Assay.MolChar.ListRegData.ContainsKey(propName))
					{
						row.DataColumns.Add(Assay.MolChar.ListRegData[propName].MCRegStdDev);
					}
					else
					{
						bool found = false;
						foreach (VALVARIADataRecord savedRow in RawData.DataRecords)
						{
							if (String.Equals(savedRow.DataColumns[1].ToString(), propName))
							{
								row.DataColumns.Add(savedRow.DataColumns[2]);
								found = true;
								break;
							}
						}

						if (!found)
						{
							row.DataColumns.Add(RegressProperty.DefaultStdDevValue(propName));
						}
					}

					// Composition properties listed in _HidePropertiesFromUIInRelease never get a
					// row.
					if (!_HidePropertiesFromUIInRelease.ContainsKey(propName))
						tableRows.DataRecords.Add(row);
				}
			}
			// The same collection is cleared and refilled instead of replaced, so the
			// constructor's PropertyChanged subscription stays on the object the grid binds to.
			RawData.Clear();
			foreach (VALVARIADataRecord row in tableRows.DataRecords)
			{
				RawData.DataRecords.Add(row);
			}

			dataTable.ItemsSource = RawData.DataRecords;

			if (RawData.DataRecords.Count > 0)
				_IsMCRegressionComplete = true;

			// Read-only flags and tooltips are applied by row position after ItemsSource is
			// assigned.
			foreach(int rowIndex in readOnlyRows.Keys)
			{
				dataTable.Rows[rowIndex][0].IsReadOnly=true;
				dataTable.Rows[rowIndex][0].Tooltip = VALVARIABasicScreensResource.TooltipPropertyHasNoDataPoint;
			}

			return dataTable;
		}



		/// <summary>
		/// Rescans the Input, component and distillation tables in that order. It adds rows for new
		/// supported properties, re-flags existing ones, and finally drops rows whose property has
		/// no instance in any of the three tables.
		/// </summary>
		public void UpdateRegressionTableWithCheckable()
        {
			// A snapshot of the names shown before the scan lets AddNewPropertyInstance tell which
			// shown rows the user left unchecked.
			List<string> addedPropertyNameLst = new List<string>();
			foreach (VALVARIADataRecord row in RawData.DataRecords)
			{
				addedPropertyNameLst.Add(row.DataColumns[1].ToString());
			}

			IValvariaPropertiesForCutsTable cutTable = null;
			IValvariaPropertyInstanceList inputProperties = null;
			IValvariaPropertyInstanceList componentProperties = null;
			IValvariaPropertyInstanceList distillationProperties = null;


			// Loop index 0 is the Input table, 1 is the component data and 2 is the distillation
			// data. The stored Properties lists feed the removal pass.
			for (int i = 0; i <= 2; i++)
			{
				if (i == 0)
				{
					cutTable = Assay.namedRawDataCuts["Input"];//ASSAY_DATA_NAME_INPUT           
				}
				else if (i == 1)
				{
					cutTable = Assay.ComponentData;//ASSAY_DATA_NAME_COMPONENT_DATA
				}
				else if (i == 2)
				{
					cutTable = Assay.DistillationData; //ASSAY_DATA_NAME_DISTILLATION
				}

				// Missing or empty tables are skipped, and their Properties list stays null for
				// the removal pass.
				if (cutTable == null
					|| cutTable.Properties == null
					|| cutTable.Properties.PropertyInstances == null
					|| cutTable.Properties.PropertyInstances.Count() == 0)

					continue;


				if (i == 0)
				{
					inputProperties = cutTable.Properties;
				}
				else if (i == 1)
				{
					componentProperties = cutTable.Properties;
				}
				else if (i == 2)
				{
					distillationProperties = cutTable.Properties;//ASSAY_DATA_NAME_DISTILLATION
				}


				foreach (IValvariaPropertyInstance pi in cutTable.Properties.PropertyInstances)
				{
					IEnumerable<IValvariaPropertyInstance> props = cutTable.Properties.PropertyInstancesForProperty(pi.Property.Name);
					// The result stays null when no instance of the property has a defined value.
					// For the Input and component tables it becomes true at the first defined
					// value.
					bool? hasData = null;
					foreach (IValvariaPropertyInstance pInstance in props)
					{
						foreach (KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue> kvp in cutTable.ValuesForProperty(pInstance))
						{
							if (kvp.Value == null)
								continue;

							if (kvp.Value.VType == ValvariaValueType.Undefined)
								continue;

							if (!hasData.HasValue)
							{
								hasData = false;
							}

							// In the distillation table, only the cut spanning IBP to FBP within
							// TOL counts. Defined values on other cuts leave hasData false, which
							// means the row is shown but unchecked.
							if (i == 2)
							{
								if (Math.Abs(kvp.Key.LowerTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.IBP) > VALVARIAPreDefineValue.TOL)
									continue;
								if (Math.Abs(kvp.Key.UpperTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.FBP) > VALVARIAPreDefineValue.TOL)
									continue;
							}

							hasData = true;
							break;
						}

						if (hasData.HasValue)
						{
							break;
						}
					}

					// A property with no defined values at all is neither added nor re-flagged
					// here.
					if (hasData.HasValue)
					{
						AddNewPropertyInstance(pi, hasData.Value, addedPropertyNameLst);

						if (i == 1)
						{	//Update the list once becaues there are duplicated property instance in object "componentData.Properties"
							break;
						}

					}
				}
			}

			//Remove
			RemoveDeletedPropertyInstance(inputProperties, componentProperties, distillationProperties);
		}

		/// <summary>
		/// Builds the three columns, each bound by an index path "[n]" into a record: an editable
		/// two-way check box, a read-only name column and an editable deviation column.
		/// </summary>
		private IEnumerable<BindingDataColumn> CreateBindingFields()
		{
			List<BindingDataColumn> list = new List<BindingDataColumn>();
			string defaultPath = string.Empty;

			defaultPath = string.Format("[{0}]", 0);
			CheckBoxColumn checkBoxColumn = new CheckBoxColumn(defaultPath)
			{
				Header = "",
				DefaultDataType = DataRow.BooleanType,
				Width = 100,
				Tag = null,
				IsColumnSelected = true,
				IsReadOnly = false,
				CellContentHorizontalAlignment = HorizontalAlignment.Center,
				Visibility = Visibility.Visible,
				BindingMode = BindingMode.TwoWay
			};
			// Assigning through the property attaches the header listener.
			CheckCol = checkBoxColumn;
			list.Add(CheckCol);


			defaultPath = string.Format("[{0}]", 1);
			BindingDataColumn dataType = new BindingDataColumn(defaultPath)
			{
				Header = VALVARIABasicScreensResource.TextDataType,
				DefaultDataType = DataRow.StringType,
				Width = 250,
				Tag = null,
				IsColumnSelected = true,
				IsReadOnly = true,
				BindingMode = BindingMode.TwoWay
			};
			list.Add(dataType);


			defaultPath = string.Format("[{0}]", 2);
			// The header shows the deviation as a percentage, which matches the 0 to 100 range
			// enforced by checkRegStd.
			BindingDataColumn value = new BindingDataColumn(defaultPath)
			{
				Header = VALVARIABasicScreensResource.TextStdDev + "(%)",
				DefaultDataType = DataRow.Double,
				Width = 150,
				Tag = null,
				IsColumnSelected = true,
				BindingMode = BindingMode.TwoWay,
				CellContentHorizontalAlignment = HorizontalAlignment.Right
			};
			list.Add(value);

			return list;
		}

		

		/// <summary>
		/// Handles an edit to any record cell by validating the deviation and then updating either
		/// the row's selection or its deviation in ListRegData.
		/// </summary>
		public  void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			VALVARIADataRecord data = sender as VALVARIADataRecord;
			if (data == null)
				return;

			// A negative index means the property name does not name a column, and the change is
			// ignored.
			int propertyIndex = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
			if (propertyIndex < 0)
				return;



			UpdateCheckStatus();

			// The deviation is validated on every column change, including the check box. An
			// invalid value marks the regression incomplete only when the row is checked, and
			// nothing is written to ListRegData.
			if (!checkRegStd (data.DataColumns[2].ToString()))
			{
				Nullable<bool> optional = data.DataColumns[0] as Nullable<bool>;
				if (optional.HasValue && optional.Value)
					IsMCRegressionComplete = false;
			}
			else
			{
				// The deviation is now valid. A non-check-box edit marks the regression complete,
				// while a check box change leaves that to UpdatePropertyListForRegression.
				if (propertyIndex>0)
				    IsMCRegressionComplete = true;
				// The cell holds a boxed bool, so comparing its text with "True" reads the check
				// state.
				bool isSelected = data.DataColumns[0].ToString().Equals(Boolean.TrueString);
				string propName = data.DataColumns[1].ToString();
				IValvariaPropertiesForCutsTable cutTable = RegressProperty.GetCutTableContainsTheProperty(Assay, propName);
				// Without a cut table the method returns before setting the status flag or raising
				// the event.
				if (cutTable == null)
					return;


				// A checked row is accepted only if some instance has a non-null value. For the
				// Distillation @ X Pct properties, that value must be on the IBP to FBP cut.
				// Otherwise the property is deselected.
				if (isSelected)
				{
					isSelected = false;
					IEnumerable<IValvariaPropertyInstance> props = cutTable.Properties.PropertyInstancesForProperty(propName);
					if (props!=null&&props.Count() > 0)
					{
						foreach (IValvariaPropertyInstance pInstance in props)
						{
							IEnumerable<KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue>> dictionary = cutTable.ValuesForProperty(pInstance);

							foreach (KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue> kvp in dictionary)
							{
								if (String.Equals(propName, "Distillation Mass @ X Pct") || String.Equals(propName, "Distillation Vol @ X Pct"))
								{
									if (Math.Abs(kvp.Key.LowerTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.IBP) > VALVARIAPreDefineValue.TOL)
										continue;
									if (Math.Abs(kvp.Key.UpperTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.FBP) > VALVARIAPreDefineValue.TOL)
										continue;
								}

								if (kvp.Value != null)
								{
									isSelected = true;
									break;
								}
							}

							if (isSelected)
							{
								break;
							}
						}
					}
				}

				// Column 0 changes the selection. Any other column only updates the deviation of a
				// property that is already selected.
				if (propertyIndex == 0)
				{
						UpdatePropertyListForRegression(isSelected, propName);
						MCPropertySelectionCustomized = true;
				}
				else
				{
					if (Assay.MolChar.ListRegData.ContainsKey(propName))
					{
						Assay.MolChar.ListRegData[propName].MCRegStdDev = Convert.ToDouble(data.DataColumns[2].ToString());
				}
				}

			    // The flag is set and the event raised only after a successful update.
			    Assay.MolChar.RegStatusFlag = 3;
				RaiseInputChangedEvent(null);
			}
		}

		/// <summary>
		/// Sets the header from the row states: false for none checked (including an empty grid),
		/// true for all, and indeterminate otherwise. The listener is detached while it is set.
		/// </summary>
		private void UpdateCheckStatus()
		{
			int checkedCount = 0;
			Nullable<bool> returnValue = false;
			foreach (VALVARIADataRecord data in RawData.DataRecords)
			{
				returnValue = data.DataColumns[0] as Nullable<bool>;
				if ( returnValue.HasValue && returnValue.Value)
					checkedCount += 1;
			}

			bool bNeedRestore = false;
			if (_checkCol != null)
			{
				_checkCol.PropertyChanged -= Checkcol_PropertyChanged;
				bNeedRestore = true;
			}

			if (checkedCount == 0)
				CheckCol.IsChecked = false;
			else if (checkedCount == RawData.DataRecords.Count)
				CheckCol.IsChecked = true;
			else
				CheckCol.IsChecked = null;

			if (_checkCol != null && bNeedRestore)
			{
				_checkCol.PropertyChanged += Checkcol_PropertyChanged;
			}
		}

		/// <summary>
		/// Adds a property to, or removes it from, ListRegData, and then recomputes
		/// IsMCRegressionComplete over every checked row.
		/// </summary>
		private void UpdatePropertyListForRegression(bool add, string propName)
		{
			// When the grid has a row for the property, that row's typed deviation overrides the
			// default. If several rows match, the last one wins.
			double defaultVarValue = RegressProperty.DefaultStdDevValue(propName);
			//Update property for MC regression			
			foreach (VALVARIADataRecord record in RawData.DataRecords)
			{
				if (String.Equals(record.DataColumns[1].ToString(), propName))
				{
					string varValue = record.DataColumns[2].ToString();
					defaultVarValue = Double.Parse(varValue);
				}
			}

			// Adding never overwrites an existing entry, so an already-selected property keeps its
			// stored deviation.
			if (add)
			{
				if (!Assay.MolChar.ListRegData.ContainsKey(propName))
			    Assay.MolChar.SetRegressionData(propName, defaultVarValue);
			}
			else
			{
				// After removal, the regressed parameters for this property are checked against
				// the resolved unit table.
				Assay.MolChar.ListRegData.Remove(propName);
				IValvariaUnitTable unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
				AFAMMCDataPointsAndRegresseParameterCheck.CheckRegressedParameters(this.Assay, propName, unitTable);
			}

			// The result starts as complete, and any checked row with an invalid deviation turns
			// it back to incomplete, showing a message per row.
			IsMCRegressionComplete = true;

			foreach (VALVARIADataRecord record in RawData.DataRecords)
			{
				Nullable<bool> optional = record.DataColumns[0] as Nullable<bool>;
				if (optional.HasValue && optional.Value)
				{
					if (!checkRegStd(record.DataColumns[2].ToString()))
					{
						IsMCRegressionComplete = false;
					}
				}
			}
		}


		#region For setup

		/// <summary>
		/// auto setup 
		/// </summary>
		public void AutoSetup(bool isBasicSetup)
		{
			// BuildUp injects the container's dependencies into the already-constructed
			// AutoSetupClass before Setup runs.
			AutoSetupClass autoSetup = new AutoSetupClass(Assay);
			UnityContainer.BuildUp<AutoSetupClass>(autoSetup);
			autoSetup.Setup(isBasicSetup);
			RaiseInputChangedEvent(null);
		}

		#endregion For setup

		/// <summary>
		/// Re-flags a property's existing row, or adds a new row for it and selects it for
		/// regression.
		/// </summary>
		public void AddNewPropertyInstance(IValvariaPropertyInstance pi, bool hasValue, List<string> AddedPropertyNameLst)
		{
			if (Table == null)
				return;

			if (!RegressProperty.IsSupport(pi.Property.Name))
				return;

			// A property that was shown but is not selected stays unselected, so a rescan does not
			// re-check rows the user cleared.
			if (AddedPropertyNameLst.Contains(pi.Property.Name) && !Assay.MolChar.ListRegData.ContainsKey(pi.Property.Name))
				return;

			
			//Check if already in grid

			int i = 0;
			// The row position found in RawData is used to index Table.Rows, so the two orders are
			// expected to match. An existing row only has its check cell updated and made
			// editable, and ListRegData is not touched.
			foreach (VALVARIADataRecord row in RawData.DataRecords)
			{
				if (row.DataColumns[1].ToString().Equals(pi.Property.Name))
				{
					if (!hasValue)
					{
						Table.Rows[i][0].Value = hasValue; //CheckStatus is false
						Table.Rows[i][0].IsReadOnly = false; //Checkable						
					}
					else
					{
						Table.Rows[i][0].Value = hasValue;
						
						if (pi.Property.Name.Equals("CutYieldByVol")
							|| pi.Property.Name.Equals("CutYieldByWt"))
							Table.Rows[i][0].IsReadOnly = false;
						else
							Table.Rows[i][0].IsReadOnly = false; //Checkable
					}
					return;
				}
				i++;
			}

			// The default deviation for a new row is 1, or 10 for KinematicViscosity and RVP.
			double defaultvar = 1;
			if (pi.Property.Name.Equals("KinematicViscosity") || pi.Property.Name.Equals("RVP"))
			{
				defaultvar = 10;
			}

			VALVARIADataRecord newRow = new VALVARIADataRecord();
			// A cut-yield row is inserted at the top, checked and fully editable, and is always
			// added to the regression.
			if (pi.Property.Name.Equals("CutYieldByVol")
				|| pi.Property.Name.Equals("CutYieldByWt"))
			{
				newRow.DataColumns.Add(true);
				newRow.DataColumns.Add(pi.Property.Name);
				newRow.DataColumns.Add(defaultvar);
				RawData.DataRecords.Insert(0, newRow);

				for (int k = 0; k < Table.Columns.Count; k++)
				{
					Table.Rows[0][k].IsReadOnly = false;
				}
			}
			else
			{
				// A row is checked, and its property regressed, when it has data, as an existing
				// row is above.
				newRow.DataColumns.Add(hasValue);
				newRow.DataColumns.Add(pi.Property.Name);
				newRow.DataColumns.Add(defaultvar);

				if(!_HidePropertiesFromUIInRelease.ContainsKey(pi.Property.Name))
				RawData.DataRecords.Add(newRow);
				if (!hasValue)
					return;
			}
			UpdatePropertyListForRegression(true, pi.Property.Name);
		}

		/// <summary>
		/// Drops every row whose property has no instance in any non-null list and deselects it. If
		/// all three lists are null, every row is dropped.
		/// </summary>
		public void RemoveDeletedPropertyInstance(IValvariaPropertyInstanceList inputProperties, 
			IValvariaPropertyInstanceList componentProperties
			, IValvariaPropertyInstanceList distillationProperties )
		{
			List<VALVARIADataRecord> removedRecordLst = new List<VALVARIADataRecord>();
			// Rows are collected first and removed afterwards, because RawData cannot change while
			// it is enumerated.
			foreach (VALVARIADataRecord record in RawData.DataRecords)
			{
				if (inputProperties != null)
				{
					var props = inputProperties.PropertyInstancesForProperty(record[1].ToString());

					if (props != null && props.Count() > 0)
					{
						//skip
						continue;
					}
				}

				if (componentProperties != null)
				{
					var props = componentProperties.PropertyInstancesForProperty(record[1].ToString());

					if (props != null && props.Count() > 0)
					{
						//skip
						continue;
					}
				}


				if (distillationProperties  != null)
				{
					var props = distillationProperties.PropertyInstancesForProperty(record[1].ToString());

					if (props != null && props.Count() > 0)
					{
						//skip
						continue;
					}
				}

				removedRecordLst.Add(record);

			}

			// Each row is removed before UpdatePropertyListForRegression runs, so that call finds
			// no row and uses the default deviation.
			foreach (VALVARIADataRecord data in removedRecordLst)
			{
				RawData.DataRecords.Remove(data);
				UpdatePropertyListForRegression(false, data.DataColumns[1].ToString());
			}
		}

		/// <summary>
		/// Removes from ListRegData any property that no longer appears as a supported property in
		/// the Input, component or distillation tables. Grid rows are not changed here.
		/// </summary>
		public void CheckSelectedPropertyListAfterAssayInputChanged()
		{
			List<string> supportPropertyList = new List<string>();
			IValvariaPropertiesForCutsTable cutTable = Assay.namedRawDataCuts["Input"];//ASSAY_DATA_NAME_INPUT           
			CheckCutTableSupportedProperty(cutTable, ref supportPropertyList);

			cutTable = Assay.ComponentData;//ASSAY_DATA_NAME_COMPONENT_DATA
			CheckCutTableSupportedProperty(cutTable, ref supportPropertyList);

			cutTable = Assay.DistillationData; //ASSAY_DATA_NAME_DISTILLATION
			CheckCutTableSupportedProperty(cutTable, ref supportPropertyList);

			//
            //Need to check whether existing list is consistant with original assay
			//            
            List<string> removedPropList = new List<string>();
            foreach (string propName in Assay.MolChar.ListRegData.Keys)
            {
                if (supportPropertyList.Contains(propName))
                    continue;
                removedPropList.Add(propName);
            }
            if (removedPropList.Count > 0)
            {
                foreach (string propName in removedPropList)
                    RemovePropertyFromListRegData(propName);                
            }

		}
		/// <summary>
		/// Appends each supported property name in the table once, skipping names already in the
		/// list. A null table adds nothing.
		/// </summary>
		private void CheckCutTableSupportedProperty(IValvariaPropertiesForCutsTable cutsTable, ref List<string> supportPropertyList)
        {
            if (cutsTable == null) return;
            foreach (IValvariaPropertyInstance pi in cutsTable.Properties.PropertyInstances)
            {
                string propname = pi.Property.Name;
                //Check whether the property is supported
                if (!RegressProperty.IsSupport(propname))
                    continue;

                if (supportPropertyList.Contains(propname))
                    continue;
                supportPropertyList.Add(propname);
            }
        }

		/// <summary>
		/// Returns null when there is no cut table or no defined value, and otherwise counts the
		/// values that qualify. For example, CutYieldByVol valued on the IBP to FBP cut and on two
		/// narrower cuts gives 2, because the whole-range cut is skipped.
		/// </summary>
		private int? CheckWhetherPropertyHasDataPoint(string propName, IValvariaPropertiesForCutsTable cutsTable)
		{

			if (cutsTable == null)
				return null;

			int? dataPointNumber = null;

			IEnumerable<IValvariaPropertyInstance> props = cutsTable.Properties.PropertyInstancesForProperty(propName);
			if (props != null && props.Count() > 0)
			{
				foreach (IValvariaPropertyInstance pInstance in props)
				{
					IEnumerable<KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue>> dictionary = cutsTable.ValuesForProperty(pInstance);

					foreach (KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue> kvp in dictionary)
					{
						if (kvp.Value == null)
							continue;

						if (kvp.Value.VType == ValvariaValueType.Undefined)
							continue;

						// For cut yields, the whole-range cut is skipped before the count is
						// started, so a yield valued only there returns null.
						if (propName.Equals("CutYieldByVol")
							|| propName.Equals("CutYieldByWt"))
						{
							if (Math.Abs(kvp.Key.LowerTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.IBP) <= VALVARIAPreDefineValue.TOL
								&& Math.Abs(kvp.Key.UpperTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.FBP) <= VALVARIAPreDefineValue.TOL)
								continue;
						}

						// The count starts at 0 at the first defined value, even if that value is
						// not counted later.
						if (!dataPointNumber.HasValue)
						{
							dataPointNumber = 0;
						}

						// For the Distillation @ X Pct properties, only the IBP to FBP cut is
						// counted, so values on other cuts give 0.
						if (string.Equals(propName, "Distillation Mass @ X Pct") || string.Equals(propName, "Distillation Vol @ X Pct"))
						{
							if (Math.Abs(kvp.Key.LowerTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.IBP) > VALVARIAPreDefineValue.TOL)
								continue;
							if (Math.Abs(kvp.Key.UpperTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.FBP) > VALVARIAPreDefineValue.TOL)
								continue;
						}

                        dataPointNumber = dataPointNumber.Value + 1;													
					}
				}
			}
			return dataPointNumber;
		}

		/// <summary>
		/// Allows a rebuild for a null source or any source other than an input change raised by a
		/// view model whose Type is "AFAMMCRegressionViewModel".
		/// </summary>
		public override bool CanBuildData(object changesource)
		{
			if (changesource == null)
				return true;

			if (changesource is InputChangedArgs)
			{
				InputChangedArgs arg = changesource as InputChangedArgs;
				IValvariaViewModel sender = arg.Sender as IValvariaViewModel;
				if (sender != null && string.Equals(sender.Type, "AFAMMCRegressionViewModel"))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Names of properties never shown as rows. Only the keys are read.
		/// </summary>
		private static Dictionary<string,string> _HidePropertiesFromUIInRelease = new Dictionary<string, string>
		{
			{"MassComposition","On"},
			{"VolumeComposition","On"},
			{"MoleComposition","On"},

		};

	}


}
