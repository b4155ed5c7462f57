using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Shows the characterization output alone: one value per property and cut, as the view
    /// model's grid base builds it from the characterized cuts table. Edits go through the view
    /// model's own handling.
    /// </summary>
    public class VALVARIACharacterizationWithoutInputDisplayService : IValvariaShowCharacterizationDataService
    {
        /// <summary>
        /// The characterization view model whose table is shown.
        /// </summary>
        public VALVARIACharacterizationViewModel ViewModel { get; set; }

        /// <summary>
        /// Builds the records and the table, then makes the property column read-only where the
        /// view model says and colours the values that stray from the input.
        /// </summary>
        public virtual void BuildData()
        {
            if (ViewModel == null)
            {
                return;
            }

            BuildRawData();
            ViewModel.Table = CreateTable();
            ViewModel.IsDirty = false;
            ViewModel.SetGridReadOnlyProperty();
            ViewModel.RunCommand("SetDeltaColor", ViewModel.Table as BindingDataTable);
            ViewModel.RaiseRebuildDataTable();
        }

        /// <summary>
        /// Makes the records from the characterized cuts table.
        /// </summary>
        public virtual void BuildRawData()
        {
            ViewModel.RebuildRawData();
        }

        /// <summary>
        /// Makes the grid's table over the records.
        /// </summary>
        protected virtual DataTable CreateTable()
        {
            return ViewModel.CreateTable();
        }

        /// <summary>
        /// Edits of the records are written to the cuts table by the view model's grid base.
        /// </summary>
        public virtual void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIACommandComplexResult args = new VALVARIACommandComplexResult();
            args.Parameters.Add(sender);
            args.Parameters.Add(e);
            ViewModel.RunCommand("RawData_PropertyChanged", args);
        }

        /// <summary>
        /// Nothing goes after a cut's value when copying: each cut takes one column.
        /// </summary>
        public virtual string GetTab()
        {
            return string.Empty;
        }

        /// <summary>
        /// Copies a cell's text as it is; an empty cell adds nothing.
        /// </summary>
        public virtual void AppendCellDataToLine(StringBuilder line, string cellValue)
        {
            if (line != null && cellValue != null)
            {
                line.Append(cellValue);
            }
        }

        /// <summary>
        /// Adds a cut of that name (bounds not given yet) and gives the grid columns made for it
        /// and the add-cut column after it.
        /// </summary>
        public virtual List<DataColumn> AddNewCut(string cutName)
        {
            List<DataColumn> columns = new List<DataColumn>();
            if (ViewModel == null || ViewModel.CutsTable == null)
            {
                return columns;
            }

            ViewModel.RunCommand("AddCut", new VALVARIACutData() { CutName = cutName, ColIndex = ViewModel.DataFields.Count - 1 });

            DataTable table = ViewModel.Table;
            if (table != null && table.Columns.Count >= 2)
            {
                columns.Add(table.Columns[table.Columns.Count - 2]);
                columns.Add(table.Columns[table.Columns.Count - 1]);
            }
            return columns;
        }

        /// <summary>
        /// Removes the cut from the cuts table through the view model's column of it.
        /// </summary>
        public virtual void RemoveCut(IValvariaCutDescription cut)
        {
            if (ViewModel == null || cut == null)
            {
                return;
            }

            ViewModel.UpdateDataWhenNeed();
            for (int i = 0; i < ViewModel.DataFields.Count; i++)
            {
                VALVARIADataTag tag = ViewModel.DataFields[i].Tag as VALVARIADataTag;
                if (tag != null && tag.CutDescription != null && tag.CutDescription.uuid.Equals(cut.uuid))
                {
                    ViewModel.RunCommand("RemoveCut", (int?)i);
                    return;
                }
            }
        }

        /// <summary>
        /// Shows the cut's changed name or bounds.
        /// </summary>
        public virtual void UpdateCutData(IValvariaCutDescription cut)
        {
            if (ViewModel != null && cut != null)
            {
                ViewModel.UpdateCutData(cut);
            }
        }
    }
}
