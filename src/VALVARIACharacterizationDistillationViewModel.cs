using System;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Distillation tab of the characterization output: the characterized distillation curves by
    /// cut (the assay's CharacterizedDistillation), laid out as the distillation input and
    /// read-only. Values that stray from the input by more than the assay's warning threshold are
    /// coloured.
    /// </summary>
    internal class VALVARIACharacterizationDistillationViewModel : VALVARIADistillationViewModel
    {
        /// <summary>
        /// A characterized distillation view model of the container.
        /// </summary>
        public VALVARIACharacterizationDistillationViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            Type = "VALVARIACharacterizationDistillationViewModel";
        }

        /// <summary>
        /// The assay's characterized distillation.
        /// </summary>
        public override IValvariaPropertiesForCutsTable DistillationTable
        {
            get
            {
                IValvariaAssay assay = Assay;
                return (assay == null) ? null : assay.CharacterizedDistillation;
            }
        }

        /// <summary>
        /// Builds the table, then colours the values that stray from the input.
        /// </summary>
        public override void BuildData()
        {
            base.BuildData();
            UpdateDeltaColor();
        }

        /// <summary>
        /// Every cell is read-only: the output is not edited here.
        /// </summary>
        public override void SetGridReadOnlyProperty()
        {
            if (Table == null)
            {
                return;
            }
            foreach (DataRow row in Table.Rows)
            {
                foreach (DataColumn column in Table.Columns)
                {
                    row[column].IsReadOnly = true;
                }
            }
        }

        /// <summary>
        /// "SetAssay" also drops the table of the former assay; "UpdateDeltaColor" colours the
        /// values anew. Other commands are the distillation view model's.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "SetAssay":
                    base.RunCommand(commandname, args);
                    ClearData();
                    return;
                case "UpdateDeltaColor":
                    UpdateDeltaColor();
                    return;
                default:
                    base.RunCommand(commandname, args);
                    return;
            }
        }

        /// <summary>
        /// Colours yellow each characterized value whose difference from the input value (asked
        /// of the input's distillation view model, in SI) exceeds the assay's warning threshold
        /// relative to the characterized value; clears the others.
        /// </summary>
        private void UpdateDeltaColor()
        {
            IValvariaAssay assay = Assay;
            IValvariaPropertiesForCutsTable output = DistillationTable;
            IValvariaViewModel inputDistillation = GetInputDistillationViewModel();
            if (Table == null || assay == null || output == null)
            {
                return;
            }

            double warn = assay.AdvSetting.WarningThreshold / 100d;
            foreach (DataRow row in Table.Rows)
            {
                BindingDataRow bindingRow = row as BindingDataRow;
                VALVARIADataRecord record = bindingRow == null ? null : bindingRow.DataItem as VALVARIADataRecord;
                VALVARIADataTag rowTag = record == null ? null : record.Tag as VALVARIADataTag;
                if (rowTag == null || rowTag.PropertyInstance == null)
                {
                    continue;
                }

                foreach (DataColumn column in Table.Columns)
                {
                    VALVARIADataTag columnTag = column.Tag as VALVARIADataTag;
                    if (columnTag == null || columnTag.CutDescription == null)
                    {
                        continue;
                    }

                    bool beyond = false;
                    IValvariaPropertyValue value = output[columnTag.CutDescription, rowTag.PropertyInstance];
                    if (inputDistillation != null && value != null && value.VType != ValvariaValueType.None && value.VType != ValvariaValueType.vaf_UNKNOWN)
                    {
                        VALVARIACommandComplexResult args = new VALVARIACommandComplexResult();
                        args.Parameters.Add(rowTag.PropertyInstance);
                        args.Parameters.Add(columnTag.CutDescription);
                        args.Parameters.Add("SI");
                        inputDistillation.RunCommand("GetDistillationInputData", args);
                        double? input = args.Results.Count > 0 ? args.Results[0] as double? : null;
                        if (input.HasValue && Math.Abs(input.Value) > VALVARIAPreDefineValue.TOL && Math.Abs(value.ValueSI) > VALVARIAPreDefineValue.TOL)
                        {
                            beyond = Math.Abs((input.Value - value.ValueSI) / value.ValueSI) > warn;
                        }
                    }
                    row[column].Background = beyond ? System.Windows.Media.Brushes.Yellow : null;
                }
            }
        }

        /// <summary>
        /// The distillation view model of the assay's input node, or null.
        /// </summary>
        private IValvariaViewModel GetInputDistillationViewModel()
        {
            if (Parent == null)
            {
                return null;
            }
            VALVARIAInputModel input = Parent.GetChildByType("VALVARIAInputViewModel") as VALVARIAInputModel;
            return input == null ? null : input.DistillationData;
        }
    }
}
