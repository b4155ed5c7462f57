/*
 * Handles the command layer of an assays summary view model. CanRunCommand gates the two
 * characterization commands on a license check published through the event aggregator and on
 * IsSummaryVMReady. RunCommand dispatches command-name strings to actions on SelectedAssays and on
 * the cut-property columns, which AddedCutProperty and DataFields track together. Many commands
 * hand values back by writing into a result object passed as args. SID and IsMatchSID build and
 * compare an XML identity for the view, and GetDataString and ExportTableToXml export selection
 * status and table data.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Views;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using System.ComponentModel;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls.Bindings;
using System.Windows.Input;
using WpfControls = System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure.Utility;
namespace BelneLia.TorroRex.BasicScreens
{
	public partial class VALVARIAAssaysViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IValvariaPlotForTargetAssays, IValvariaPlotData
	{
		/// <summary>
		/// Returns true when at least one selected assay counts as ready. Mixed assays never count,
		/// and when AdjustingCommand is true molecular-characterization assays are skipped too. For
		/// example, with a selection of one mixed assay and one assay whose cut yields are complete
		/// with a valid Fp, the count is 1 and the result is true.
		/// </summary>
		private bool IsSummaryVMReady(bool AdjustingCommand = false)
		{
			if (this.SelectedAssays == null || this.SelectedAssays.Count == 0)
			{
				return false;
			}
			int cnt = this.SelectedAssays.Count(a =>
			{
				if (AdjustingCommand && a != null && a.MolecularCharacterization)
				{
					return false;
				}
				if (a.AssayType == ValvariaAssayType.MixedAssay)
				{
					return false;
				}
				// A non-back-blend molecular assay whose view model has type
				// "VALVARIAAssayViewModel" is judged by its first molecular-characterization
				// child's ability to run regress or evaluation. If there is no such child, it
				// falls through to the cut-yield and Fp check.
				var vm = GetAssayVMByGuid(a.uuid);
				if (vm != null)
				{
					// Molecular Type Assay + Linked Crude Assay + Molecular Regressed Data state
					if (!a.IsBackBlend && (a.MolecularCharacterization) && vm.Type == "VALVARIAAssayViewModel")
					{
						foreach (var subVm in vm.Children)
						{
							if (subVm.Type == "VALVARIAMolecularCharacterizationViewModel")
							{
								return subVm.CanRunCommand("ExecuteRegressOrEvaluationCommand", null);
							}
						}
					}
				}
				return VALVARIAUtility.IsCutYieldCompleted(this.UnityContainer, a) && VALVARIAUtility.IsWithValidFp(this.UnityContainer, a);
			});
			return cnt > 0;
		}

		/// <summary>
		/// Only "GenerateNodeContextCommand" can be replaced, and it returns false for any other
		/// name.
		/// </summary>
		public override bool ResetCommand(string commandname, ICommand cmd)
		{
			if (string.Equals("GenerateNodeContextCommand", commandname))
			{
				this.GenerateNodeContextCommand = cmd;
				return true;
			}
			else
				return false;
		}
		/// <summary>
		/// An empty name, or any name other than the two characterization commands, is reported as
		/// runnable.
		/// </summary>
		public override bool CanRunCommand(string commandname, object args)
		{
			if (string.IsNullOrEmpty(commandname))
				return true;
			switch (commandname)
			{
				case "CharacterMatchCut":
					{
						VALVARIACheckLicenseEventArgs e = new VALVARIACheckLicenseEventArgs();
						// e.Result is read right after Publish, so the check depends on a
						// subscriber having set it during the publish call.
						this.EventAggregator.GetEvent<VALVARIACheckLicenseEvent>().Publish(e);
						if (!e.Result)
						{
							return false;
						}
						return IsSummaryVMReady();
					}

				case "CharacterMatchWholeCrude":
					{
						VALVARIACheckLicenseEventArgs e = new VALVARIACheckLicenseEventArgs();
						this.EventAggregator.GetEvent<VALVARIACheckLicenseEvent>().Publish(e);
						if (!e.Result)
						{
							return false;
						}
						// Passing true keeps molecular-characterization assays from counting
						// toward whole-crude readiness.
						return IsSummaryVMReady(true);
					}

				default:
					break;
			}
			return true;
		}
			
		public override void RunCommand(string commandname, object args)
		{
			if (string.IsNullOrEmpty(commandname))
				return;

			// The first two branches accept either the localized menu text or the fixed command
			// name, so menu items and buttons reach the same handler.
			if (commandname.Equals(VALVARIABasicScreensResource.MenuItem_CharacterizeAllAssaysCutProperties) ||
			    commandname.Equals("CharacterMatchCut"))
			{
				this.ExecuteCharacterizeAllCommand(args);
			}
			else if (commandname.Equals(VALVARIABasicScreensResource.MenuItem_CharacterizeAllAssaysBulkProperties) ||
				     commandname.Equals("CharacterMatchWholeCrude"))
			{
				this.ExecuteCharacterizeAllAdjustBulkPropertyCommand(args);
			}
			else if (String.Equals("SelectAssay", commandname))
			{
				// The selection is replaced by the data objects of the given view models that are
				// assays, and any others are dropped. If args has the wrong type, the current
				// selection is left unchanged.
				var assets = args as IEnumerable<IValvariaViewModel>;
				if (assets == null)
					return;
				SelectedAssays.Clear();
				foreach (var asset in assets)
				{
					var assay = asset.GetDataObject() as IValvariaAssay;
					if (assay != null)
					{
						SelectedAssays.Add(assay);
					}
				}
			}
			else if (String.Equals("GetTable", commandname))
			{
				var result = args as VALVARIACommandGeneralResult;
				if (result != null)
				{
					result.Result = Table;
				}
			}
			else if (String.Equals("ExportTableModel", commandname))
			{
				var result = args as VALVARIACommandGeneralResult;
				if (result != null)
				{
					// Raw data is rebuilt first so the exported TableModel reflects current data
					// rather than a stale table.
					RebuildRawData();
					var tableModel = new UI.Infrastructure.TableModel();
					ExportTableModel(Table as BindingDataTable, tableModel);
					result.Result = tableModel;
				}
			}
			else if (string.Equals(commandname, "GetAssayDescriptionDisplaySetting"))
			{
				var vrResult = args as VALVARIACommandGeneralResult;
				// When no DescriptionVM exists yet, a fresh one built with a null argument
				// supplies the description list.
				var descVm = DescriptionVM ?? new VALVARIAAssayDescriptionVM(null);
				vrResult.Result = descVm.GetAssayDescriptions();
			}
			else if (string.Equals(commandname, "SetAssayDescriptionDisplaySetting"))
			{
				var vrResult = args as VALVARIACommandGeneralResult;
				var descVm = new VALVARIAAssayDescriptionVM(null);
				if (AddedCutProperty.Count == 0)
				{
					// always keep DataFields and AddedCutProperty count in sync, else it will cause bug in setting changes of columns.
					RebuildRawData();
				}
				var currentIndex = vrResult.Parameter as int?;
				var upLimit = DataFields.Count() - 1;
				// The insert index defaults to the last DataFields index, and a Parameter in range
				// replaces it. For example, with 5 fields, a Parameter of 2 gives 2, while a
				// Parameter of 7 or null gives 4.
				if (currentIndex != null && currentIndex <= upLimit && currentIndex > -1) upLimit = currentIndex.Value;
				descVm.SetAssayDescriptions(vrResult.Result as List<VALVARIAAssayDescriptionInfo>);
				InsertAssayDescription(upLimit, descVm);
			}
			else if (string.Equals(commandname, "SetCutPropertyDisplaySetting"))
			{
				var vrResult = args as VALVARIACommandGeneralResult;
				if (AddedCutProperty.Count == 0)
				{
					// always keep DataFields and AddedCutProperty count in sync, else it will cause bug in setting changes of columns.
					RebuildRawData();
				}
				var currentIndex = vrResult.Parameter as int?;
				// The new column is bound to the last DataFields index.
				var dc = DataFields.Count() - 1;
				VALVARIACutPropertyVM newPropVM = new VALVARIACutPropertyVM(PropertyGroups, CurrentUnits, CompList, false, dc,
					new VALVARIAComponentMap(UnityContainer));
				// If ParseJsonString fails, no column is added and LastEditCutProperty keeps its
				// old value.
				var succ = newPropVM.ParseJsonString(vrResult.Result.ToString());
				if (succ)
				{
					AddNewCutProperty(dc, newPropVM);
					LastEditCutProperty = newPropVM;
				}				
			}
			else if (string.Equals(commandname, "EditCutPropertyDisplaySetting"))
			{
				var vrResult = args as VALVARIACommandGeneralResult;
				if (AddedCutProperty.Count == 0)
				{
					RebuildRawData();	
				}
				var currentIndex = vrResult.Parameter as int?;
				var dc = DataFields.Count() - 1;
				// This clamp works the same way as in SetAssayDescriptionDisplaySetting: the
				// Parameter is used only if it lies between 0 and the last DataFields index.
				if (currentIndex != null && currentIndex <= dc && currentIndex > -1) dc = currentIndex.Value;
				VALVARIACutPropertyVM newPropVM = new VALVARIACutPropertyVM(PropertyGroups, CurrentUnits, CompList, false, 
					dc, new VALVARIAComponentMap(UnityContainer));
				var succ = newPropVM.ParseJsonString(vrResult.Result.ToString());
				if (succ)
				{
					// The existing column at dc is removed, and its replacement is added at dc -
					// 1.
					VALVARIACutPropertyVM cpp = GetCutPropVM(dc);
					RemoveCutProperty(cpp);
					AddNewCutProperty(dc - 1, newPropVM);
					LastEditCutProperty = newPropVM;
				}
			}
			else if (String.Equals("RemoveColumnInAssaysSummary", commandname))
			{
				// Only a boxed int is accepted, and any other args value is ignored.
				var columnindex = args as int?;
				if (columnindex == null)
					return;
				RemoveColumnInAssaysSummary((int)columnindex);
			}
			else if (String.Equals("SetUnitOfCutUnit", commandname))
			{
				var vrResult = args as VALVARIACommandComplexResult;
				// Parameters[0] is the property name the header's unit selector sends and
				// Parameters[1] is the unit name. Every column of that property gets the new unit.
				string propertyName = (vrResult.Parameters as List<object>)[0] as string;
				string unit = (vrResult.Parameters as List<object>)[1] as string;
				foreach (var item in this.AddedCutProperty)
				{
					// Every column whose selected property matches gets the new unit, resolved
					// through the property's unit dimension. BuildData then runs once, after all
					// the columns are updated.
					if (String.Equals(item.PropSelectItem, propertyName))
					{
						item.CutProperty.Property.UnitValue = item.CutProperty.Property.UnitDimension.FindValue(unit);
						item.PropUnitSelectItem = unit;
					}
				}
				this.BuildData();
			}
			else if (String.Equals("HasDuplicatedPropertyVM", commandname))
			{
				// Result is set to true when another, non-description column with a different
				// BindColumnIndex has the same selected property. Otherwise Result is left as the
				// caller set it.
				var vrResult = args as VALVARIACommandGeneralResult;
				VALVARIACutPropertyVM cpp = vrResult.Parameter as VALVARIACutPropertyVM;
				if (cpp == null)
					return;
				foreach (var item in this.AddedCutProperty)
				{
					if (item.IsAssayDescriptionProp)
						continue;
					if (item.BindColumnIndex == cpp.BindColumnIndex)
						continue;
					if (String.Equals(item.PropSelectItem, cpp.PropSelectItem))
					{
						vrResult.Result = true;
						break;
					}
				}
			}
			else if (String.Equals("GetComponentDisplayName", commandname))
			{
				var vrResult = args as VALVARIACommandGeneralResult;
				// The lookup runs only when the caller has pre-set a non-null Result and passed a
				// string Parameter. In that case Result is overwritten with the component name
				// found for the display name.
				if (vrResult.Result != null && vrResult.Parameter is string)
				{
					IValvariaComponentList componentList = this.UnityContainer.Resolve<IValvariaComponentList>();
					vrResult.Result = componentList.GetComponentNameByDisplayName(vrResult.Parameter as string);
				}
			}
			else if (String.Equals("SetAssayCharacterizeMethod", commandname))
			{
				// This switches the bulk-property options of every selected assay, and any other
				// param value does nothing.
				string param = args as string;
				if (String.Equals("CharacterMatchCut", param))
				{
					foreach (var assay in this.SelectedAssays)
					{
						assay.PropertyBulkOptions.SetPropsToByCut();
					}
				}
				else if (String.Equals("CharacterMatchWholeCrude", param))
				{
					foreach (var assay in this.SelectedAssays)
					{
						assay.PropertyBulkOptions.SetPropsToWholeCrude();
					}
				}
			}
			else if (string.Equals("GetFirstSelectedMCAssay", commandname))
			{
				var vrResult = args as VALVARIACommandGeneralResult;
				if (vrResult != null)
					vrResult.Result = SelectedAssays.FirstOrDefault(assay => assay.MolecularCharacterization);
			}
		}

		public void RemoveColumnInAssaysSummary(int columnindex)
		{
			// An index with no column view model does nothing.
			VALVARIACutPropertyVM cp = GetCutPropVM(columnindex);
			if (cp == null)
				return;

			// A description column is removed by unchecking its description type and rebuilding
			// the description columns at that index. Other columns are removed directly.
			if (cp.IsAssayDescriptionProp)
			{
				VALVARIAAssayDescriptionVM desvm = null;
				if (DescriptionVM == null)
				{
					desvm = new VALVARIAAssayDescriptionVM(null);
				}
				else
				{
					desvm = DescriptionVM;
				}
				UncheckDescriptionVM(desvm, cp.DescriptionType);
				InsertAssayDescription(columnindex, desvm);
			}
			else
				RemoveCutProperty(cp);

			BackupUserSettingOnOldColumns();
		}

		private void UncheckDescriptionVM(VALVARIAAssayDescriptionVM desvm, ValvariaDescriptionItemType desType)
		{
			// Every entry of the given type is unchecked, not just the first one.
			desvm.AssayDescriptions.ToList().ForEach(ad =>
			{
				if (ad.DescriptionType == desType)
					ad.IsChecked = false;
			});
		}

		/// <summary>
		/// Builds a "ViewModel" element whose ObjectId is the parent case uuid and whose Type is
		/// this view's type. Under it is "AllColumnsSetting", holding the filter-header flag and
		/// one "ColumSetting" per stored user column setting. Any Visibility other than Visible is
		/// written as "0".
		/// </summary>
		public override string SID
		{
			get
			{
				VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
				XmlElement root = helper.CreateElement("ViewModel");
				// The parent's data object must be an IValvariaCase for the uuid to be read.
				var caseGuid = (Parent.GetDataObject() as IValvariaCase).uuid.ToString();
				root.SetAttribute("ObjectId", caseGuid);
				root.SetAttribute("Type", this.Type);

				XmlElement elemSetting = helper.CreateElement("AllColumnsSetting");
				elemSetting.SetAttribute("FilterHeaderVisibility",
				                         (this.FilterHeaderVisibility == Visibility.Visible ? "1" : "0"));
				if (_UserSettingOnColumns != null && _UserSettingOnColumns.Count > 0)
				{
					foreach (var cs in _UserSettingOnColumns)
					{
						XmlElement elemCol = helper.CreateElement("ColumSetting");
						elemCol.SetAttribute("Header", cs.Header);
						elemCol.SetAttribute("IsFrozen", (cs.IsFrozen ? "1" : "0"));
						elemCol.SetAttribute("Visibility", (cs.Visibility == Visibility.Visible ? "1" : "0"));
						elemCol.SetAttribute("BindingPath", cs.BindingPath);
						elemCol.SetAttribute("DescriptionItemType", cs.DescriptionItemType.ToString());
						elemSetting.AppendChild(elemCol);
					}
				}
				
				root.AppendChild(elemSetting);
				return root.OuterXml;
			}
		}

		/// <summary>
		/// Only Type and ObjectId are compared, and the column settings in the string are ignored.
		/// A root that is null or not "ViewModel" gives false.
		/// </summary>
		public override bool IsMatchSID(string sid)
		{
			VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
			XmlElement root = helper.ParseElement(sid);
			if (root != null && String.Equals(root.Name, "ViewModel"))
			{
				var type = helper.GetAttributesValue(root, "Type");
				var objid = helper.GetAttributesValue(root, "ObjectId");
				var caseGuid = (Parent.GetDataObject() as IValvariaCase).uuid.ToString();
				return String.Equals(type, this.Type) && String.Equals(objid, caseGuid);
			}
			return false;
		}

		/// <summary>
		/// Unlike ClearData, this also clears every child and drops the EventAggregator reference,
		/// while Table is left unchanged.
		/// </summary>
		public override void Clear()
		{
			foreach (var child in this.Children)
			{
				child.Clear();
			}
			RawData.Clear();
			EventAggregator = null;
		}

		/// <summary>
		/// Resets the table and raw data but keeps children and the event aggregator.
		/// </summary>
		public override void ClearData()
		{
			Table = null;
			RawData.Clear();
		}

		public override string GetCommandString(string commandname)
		{
			switch (commandname)
			{
				case "CharacterMatchCut":
					// If any selected assay lacks molecular characterization, the cut-properties
					// label is shown. If all have it, the plain characterize label is shown. With
					// no selection, the cut-properties label is shown.
					if (this.SelectedAssays != null && this.SelectedAssays.Count > 0)
					{
						foreach (var assay in this.SelectedAssays)
						{
							if (!assay.MolecularCharacterization)
								return VALVARIAShellResource.Shell_ButtonCharacterizeAssayCutProperties;
						}
						return VALVARIAShellResource.Shell_ButtonCharacterizeAssay;
					}
					return VALVARIAShellResource.Shell_ButtonCharacterizeAssayCutProperties;

				case "CharacterMatchWholeCrude":
					return VALVARIAShellResource.Shell_ButtonCharacterizeAssayWithoutAdjusting;

				default:
					break;
			}
			return string.Empty;
		}

		public override string GetDataString(object datasetting)
		{
			// A null setting exports the table as JSON. "SelectAssay" returns a bracketed list of
			// each selected assay's child "AssayStatus" string, each preceded by a newline and
			// with no separators, so two assays give "[\nA\nB]". Assays with no matching child are
			// skipped. Any other setting returns an empty string.
			if (datasetting == null)
				return ExportTableToJson(Table as BindingDataTable);
			else if (String.Equals("SelectAssay", datasetting.ToString()))
			{
				var result = new List<string>();
				foreach (var assay in this.SelectedAssays)
				{
					var asset = this.Children.FirstOrDefault(v =>
					{
						var va = v.GetDataObject() as IValvariaAssay;
						if (va != null)
							return object.Equals(va.uuid, assay.uuid);
						return false;
					});
					if (asset != null)
						result.Add(asset.GetDataString("AssayStatus"));
				}
				StringBuilder builder = new StringBuilder();
				builder.Append("[");
				foreach (var assetStatus in result)
				{
					builder.Append(Environment.NewLine);
					builder.Append(assetStatus);
				}
				builder.Append("]");
				return builder.ToString();
			}
			return String.Empty;
		}

		/// <summary>
		/// Writes a root element named by Type, with one Column per table column carrying its
		/// header and default type. Row values come from RawData.DataRecords rather than from the
		/// table, so RawData is expected to match the table's columns.
		/// </summary>
		public string ExportTableToXml(BindingDataTable table)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement(this.Type);

			doc.AppendChild(root);

			XmlElement element = doc.CreateElement("Columns");
			root.AppendChild(element);
			foreach (DataColumn column in table.Columns)
			{
				XmlElement columnElement = doc.CreateElement("Column");
				columnElement.SetAttribute("Header", column.Header as string);
				columnElement.SetAttribute("Type", column.DefaultDataType.ToString());
				element.AppendChild(columnElement);

				VALVARIADataTag tag = column.Tag as VALVARIADataTag;
				if (tag == null)
					continue;
				else if (tag.DataType == VALVARIADataColumnType.CutProperty && tag.CutDescription != null)
				{
					// An invalid temperature is written as an empty DataValue, and a valid one is
					// converted to the cut's own temperature unit. Upper is written before Lower
					// here.
					string valueUp = (tag.CutDescription.UpperTemperature.VType == VALVARIATemperature.ValueType.Invalid) ? string.Empty : tag.CutDescription.UpperTemperature.GetValueInUnits(tag.CutDescription.TemperatureUnit).ToString();
					string valueDown = (tag.CutDescription.LowerTemperature.VType == VALVARIATemperature.ValueType.Invalid) ? string.Empty : tag.CutDescription.LowerTemperature.GetValueInUnits(tag.CutDescription.TemperatureUnit).ToString();

					XmlElement tagNode = doc.CreateElement("Tag");

					XmlElement subelement = doc.CreateElement("TagData");
					subelement.SetAttribute("DataName", "Upper");
					subelement.SetAttribute("DataValue", valueUp);
					tagNode.AppendChild(subelement);

					subelement = doc.CreateElement("TagData");
					subelement.SetAttribute("DataName", "Lower");
					subelement.SetAttribute("DataValue", valueDown);
					tagNode.AppendChild(subelement);

					columnElement.AppendChild(tagNode);
				}

				else if (tag.DataType == VALVARIADataColumnType.AssayDescription)
				{
					// Description columns carry fixed Lower and Upper labels plus a Type
					// attribute, which the cut-property tag lacks.
					XmlElement tagNode = doc.CreateElement("Tag");
					tagNode.SetAttribute("Type", tag.DataType.ToString());

					XmlElement subelement = doc.CreateElement("TagData");
					subelement.SetAttribute("DataName", "Lower");
					subelement.SetAttribute("DataValue", "Initial Temperature");
					tagNode.AppendChild(subelement);

					subelement = doc.CreateElement("TagData");
					subelement.SetAttribute("DataName", "Upper");
					subelement.SetAttribute("DataValue", "Final Temperature");
					tagNode.AppendChild(subelement);

					columnElement.AppendChild(tagNode);
				}
			}

			element = doc.CreateElement("Rows");
			root.AppendChild(element);

			foreach (var row in RawData.DataRecords)
			{
				XmlElement rowElement = doc.CreateElement("Row");
				foreach (var rowData in row.DataColumns)
				{
					XmlElement subelement = doc.CreateElement("RowData");
					// Null cells become empty strings, so every row keeps one RowData per column.
					if (rowData != null)
						subelement.SetAttribute("DataValue", rowData.ToString());
					else
						subelement.SetAttribute("DataValue", string.Empty);
					rowElement.AppendChild(subelement);
				}
				// Each row ends with an empty RowTag element.
				XmlElement tagElement = doc.CreateElement("RowTag");
				rowElement.AppendChild(tagElement);
				element.AppendChild(rowElement);
			}

			return doc.InnerXml;
		}
	}
}
