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
    /// Pure-component tab of the characterization output: the characterized composition of each
    /// component by cut (the assay's CharacterizedComponents), laid out as the pure-component
    /// input and read-only. Values that stray from the input by more than the assay's warning
    /// threshold are coloured.
    /// </summary>
    public class VALVARIACharacterizationGCDataViewModel : VALVARIAPureComponentViewModel
    {
        /// <summary>
        /// A characterized pure-component view model of the container.
        /// </summary>
        public VALVARIACharacterizationGCDataViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            Type = "VALVARIACharacterizationGCDataViewModel";
        }

        /// <summary>
        /// The assay's characterized components.
        /// </summary>
        public override IValvariaPropertiesForCutsTable ComponentsTable
        {
            get
            {
                IValvariaAssay assay = Assay;
                return (assay == null) ? null : assay.CharacterizedComponents;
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
        /// values anew. Other commands are the pure-component view model's.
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
        /// Colours yellow each characterized value whose difference from the input value of the
        /// same component and cut, relative to the characterized value, exceeds the assay's
        /// warning threshold (a percentage); clears the others.
        /// </summary>
        private void UpdateDeltaColor()
        {
            IValvariaAssay assay = Assay;
            if (Table == null || assay == null)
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
                    row[column].Background = IsBeyondThreshold(ComponentsTable, assay.ComponentData, rowTag.PropertyInstance, columnTag.CutDescription, warn)
                        ? System.Windows.Media.Brushes.Yellow
                        : null;
                }
            }
        }

        /// <summary>
        /// Whether the characterized value strays from the input value of the same component at a
        /// cut of the same bounds by more than warn (a fraction of the characterized value).
        /// </summary>
        public static bool IsBeyondThreshold(IValvariaPropertiesForCutsTable output, IValvariaPropertiesForCutsTable input, IValvariaPropertyInstance instance, IValvariaCutDescription cut, double warn)
        {
            if (output == null || input == null)
            {
                return false;
            }
            IValvariaPropertyValue outputValue = output[cut, instance];
            if (outputValue == null || outputValue.VType == ValvariaValueType.None || outputValue.VType == ValvariaValueType.vaf_UNKNOWN)
            {
                return false;
            }

            foreach (IValvariaPropertyInstance inputInstance in input.Properties.PropertyInstances)
            {
                if (!object.ReferenceEquals(inputInstance, instance) && !VALVARIAUtility.ComparePropertyInstance(inputInstance, instance))
                {
                    continue;
                }
                foreach (IValvariaCutDescription inputCut in input.Cuts.Cuts)
                {
                    if (!object.ReferenceEquals(inputCut, cut) && !VALVARIAUtility.IsSameCut(inputCut, cut))
                    {
                        continue;
                    }
                    IValvariaPropertyValue inputValue = input[inputCut, inputInstance];
                    if (inputValue == null || inputValue.VType == ValvariaValueType.None || inputValue.VType == ValvariaValueType.vaf_UNKNOWN)
                    {
                        return false;
                    }
                    if (Math.Abs(inputValue.ValueSI) <= VALVARIAPreDefineValue.TOL || Math.Abs(outputValue.ValueSI) <= VALVARIAPreDefineValue.TOL)
                    {
                        return false;
                    }
                    return Math.Abs((inputValue.ValueSI - outputValue.ValueSI) / outputValue.ValueSI) > warn;
                }
            }
            return false;
        }
    }
}
