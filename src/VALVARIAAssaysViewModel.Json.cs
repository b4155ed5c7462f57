/*
 * Reacts to fluid package change events for this view model's own case, and exports the assay grid
 * as JSON. OnHandleHYSYSFluidPackageChangedEvent filters events by case, then updates assay fluid
 * packages and rebuilds the fluid package column setting. ExportTableToJson fills a TableModel
 * through ExportTableModel and serializes it. Columns come from DataFields and rows from
 * RawData.DataRecords, matched by position. Blank and untagged fields are skipped in both, and a
 * hidden key ID column is appended last. ValvariaUnitTable resolves its table from the Unity
 * container on first use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
   public partial class VALVARIAAssaysViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IValvariaPlotForTargetAssays, IValvariaPlotData
   {
      private void OnHandleHYSYSFluidPackageChangedEvent(AFAMHYSYSFluidPackageEventArgs args)
      {
         // Events for other cases are ignored; with no parent case, the event's CaseId is compared
         // against Guid.Empty.
         var parentcase = VALVARIAUtility.GetParentCase(this);
         var caseId = parentcase == null ? Guid.Empty : parentcase.uuid;
         if (!Equals(args.CaseId, caseId))
         {
            return;
         }
         // Copied and any unlisted change type do no work here, but still reach the property
         // change notifications below.
         switch (args.ChangeType)
         {
         case HYSYSFluidPackageChangeType.Created:
         {
            MakeFluidPackageClmSetting(Table as BindingDataTable);
            break;
         }
         case HYSYSFluidPackageChangeType.RenamedByUser:
         case HYSYSFluidPackageChangeType.RenamedByHySys:
         {
            // The bool tells the update whether HYSYS, rather than the user, did the rename.
            UpdateAssayFPWhenCaseFPUpdated(args.FluidPackageID, args.ChangeType == HYSYSFluidPackageChangeType.RenamedByHySys, args.OldFluidPackageName);
            MakeFluidPackageClmSetting(Table as BindingDataTable);
            break;
         }
         case HYSYSFluidPackageChangeType.Removed:
         {
            RemoveFPFromAssayWhenFPRemoved(args.OldFluidPackageName);
            MakeFluidPackageClmSetting(Table as BindingDataTable);
            break;
         }
         case HYSYSFluidPackageChangeType.Copied:
         {
            break;
         }
         }
         OnPropertyChanged("FluidPackages");
         OnPropertyChanged("SelectFluidPackage");
      }

      public string ExportTableToJson(BindingDataTable table)
      {
         TableModel model = new TableModel();
         ExportTableModel(table, model);
         return model.ExportToJsonString();
      }

      private void ExportTableModel(BindingDataTable table, TableModel model)
      {
         model.Type = this.Type;
         // Holds DataFields positions whose cells are dropped from every row, so each row's cells
         // line up with model.Columns.
         List<int> blankIndexs = new List<int>();
         int index = 0;
         foreach (VALVARIADataField field in this.DataFields)
         {
            if (string.Equals(VALVARIABasicScreensResource.TextBlankColumn, field.Header))
            {
               blankIndexs.Add(index);
               index++;
               continue;
            }
            // index is bumped before the tag check, so index - 1 below is this field's position;
            // for fields [A, blank, B], blankIndexs becomes {1} and the columns are A, B.
            index++;
            Column newColumn = new Column();
            newColumn.Header = field.Header;
            newColumn.Type = field.DefaultDataType.ToString();

            newColumn.IsKey = false;
            newColumn.IsVisible = true;
            newColumn.IsFrozen = field.IsFrozen;
            VALVARIADataTag tag = field.Tag as VALVARIADataTag;
            // A field with no VALVARIADataTag is not added to model.Columns, and its cell is
            // dropped from every row like a blank column's.
            if (tag == null)
            {
               blankIndexs.Add(index - 1);
               continue;
            }
            VALVARIACutPropertyVM vm = tag.CustomizedObject as VALVARIACutPropertyVM;
            if (vm != null)
            {
               // Later matching flags overwrite earlier ones; if both IsAssayName and
               // IsAssayStatus are set, Field ends as "Status". Only when none of the four flags
               // is set does the description fallback apply. With no VALVARIACutPropertyVM, Field
               // stays unset.
               if(vm.IsAssayName)
                  newColumn.Field = "AssayName";
               if (vm.IsCharacterizationMethod)
                  newColumn.Field = "CharacterizationMode";
               if (vm.IsAssayStatus)
                  newColumn.Field = "Status";
               if (vm.IsAssayFromSource)
                  newColumn.Field = "Source";
               if (string.IsNullOrEmpty(newColumn.Field))
               {
                  if (vm.IsAssayDescriptionProp)
                     newColumn.Field = "Assay Description";
                  else
                     newColumn.Field = "Cut Description";
               }
            }

            if (!string.IsNullOrEmpty(field.ValueDisplayFormat))
            {
               newColumn.Format = field.ValueDisplayFormat;
            }
            model.Columns.Add(newColumn);
         }

         // Appended after all data columns, so it lines up with the ID value added at the end of
         // each tagged row.
         Column IdColumn = new Column();
         IdColumn.Header = "ID";
         IdColumn.Type = typeof(string).ToString();
         IdColumn.IsKey = true;
         IdColumn.IsVisible = false;
         model.Columns.Add(IdColumn);

         // Cells are skipped by their position in record.DataColumns, which relies on that order
         // matching DataFields.
         foreach (var record in RawData.DataRecords)
         {
            Row newRow = new Row();
            index = 0;
            foreach (object value in record.DataColumns)
            {
               if (blankIndexs.Contains(index))
               {
                  index++;
                  continue;
               }
               index++;
               // Null cells become empty strings, so each kept column still gets exactly one cell.
               if (value != null)
                  newRow.RowData.Add(value.ToString());
               else
                  newRow.RowData.Add(String.Empty);
            }
            // Every row gets a RowTag, which stays empty when the record has no VALVARIADataTag.
            Tag rowTag = new Tag();
            rowTag.Name = "RowTag";
            var runtimeTag = record.Tag as VALVARIADataTag;
            if (runtimeTag != null)
            {
               var viewModel = runtimeTag.CustomizedObject as IValvariaViewModel;
               // Only rows carrying a VALVARIADataTag get an ID value.
               newRow.RowData.Add(viewModel.DataId.ToString());
               if (runtimeTag.PropertyParameter != null)
               {
                  string json = runtimeTag.PropertyParameter.ExportJsonDataString();
                  rowTag.TagDatas.Add(new TagData() { Name = "PropertyParameter", DataName = "PropertyParameter", DataValue = json});
               }
               // For assays, the PIMS tag and a blend flag ("True" or "False" from bool.ToString)
               // are stored as tag data.
               var assay = viewModel.GetDataObject() as IValvariaAssay;
               if (assay != null)
               {
                  string pimsTagValue = assay.Description.PIMSTag;
                  rowTag.TagDatas.Add(new TagData(){Name = "PimsCode", DataName = "PimsCode", DataValue = pimsTagValue});
                  bool isBlend = assay.AssayType == ValvariaAssayType.Blend ? true : false;
                  rowTag.TagDatas.Add(new TagData(){Name = "IsBlend", DataName = "IsBlend", DataValue = isBlend.ToString()});
               }
            }
            newRow.RowTag = rowTag;
            model.Rows.Add(newRow);
         }
      }

      public IValvariaUnitTable ValvariaUnitTable
      {
         get
         {
            // The first access resolves the table from UnityContainer, and later accesses return
            // the cached _valvariaUnitTable.
            if (_valvariaUnitTable == null)
            {
               _valvariaUnitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            }
            return _valvariaUnitTable;
         }
      }

   }
}
