// Stand-in for the host's assay: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain assay.
    /// </summary>
    public class VALVARIAAssay : IValvariaAssay
    {
        private readonly VALVARIAPropertiesForCutsTable _characterization = new VALVARIAPropertiesForCutsTable();
        private readonly VALVARIAAssayMolChar _molChar = new VALVARIAAssayMolChar();

        /// <summary>
        /// Creates an assay with the given name.
        /// </summary>
        public VALVARIAAssay(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The assay's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The cut property values of the assay.
        /// </summary>
        public IValvariaPropertiesForCutsTable Characterization
        {
            get { return _characterization; }
        }

        /// <summary>
        /// The molecular characterization data of the assay.
        /// </summary>
        public IValvariaAssayMolChar MolChar
        {
            get { return _molChar; }
        }

        private readonly System.Guid _uuid = System.Guid.NewGuid();
        private readonly VALVARIAAssayDescription _description = new VALVARIAAssayDescription();
        private readonly System.Collections.Generic.Dictionary<string, IValvariaPropertiesForCutsTable> _namedRawDataCuts = new System.Collections.Generic.Dictionary<string, IValvariaPropertiesForCutsTable>
        {
            { "Input", new VALVARIAPropertiesForCutsTable() }
        };
        private readonly VALVARIAPropertiesForCutsTable _componentData = new VALVARIAPropertiesForCutsTable();
        private readonly VALVARIAPropertiesForCutsTable _distillationData = new VALVARIAPropertiesForCutsTable();

        /// <summary>
        /// The assay's identity, new for each assay.
        /// </summary>
        public System.Guid uuid
        {
            get { return _uuid; }
        }

        /// <summary>
        /// The assay's descriptive data.
        /// </summary>
        public IValvariaAssayDescription Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Whether the assay is characterized by molecular methods.
        /// </summary>
        public bool MolecularCharacterization { get; set; }

        /// <summary>
        /// Whether the characterization adjusts to the whole crude bulk properties.
        /// </summary>
        public bool AdjustBulk { get; set; }

        /// <summary>
        /// The input tables by name; "Input" exists from the start.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, IValvariaPropertiesForCutsTable> namedRawDataCuts
        {
            get { return _namedRawDataCuts; }
        }

        /// <summary>
        /// The pure component (GC) input table.
        /// </summary>
        public IValvariaPropertiesForCutsTable ComponentData
        {
            get { return _componentData; }
        }

        /// <summary>
        /// The distillation input table.
        /// </summary>
        public IValvariaPropertiesForCutsTable DistillationData
        {
            get { return _distillationData; }
        }

        private readonly VALVARIAPropertiesForCutsTable _mergedRawData = new VALVARIAPropertiesForCutsTable();
        private readonly VALVARIAPropertiesForCutsTable _microCuts = new VALVARIAPropertiesForCutsTable();

        /// <summary>
        /// The merged raw data table: whole crude and cut properties as entered.
        /// </summary>
        public IValvariaPropertiesForCutsTable MergedRawData
        {
            get { return _mergedRawData; }
        }

        /// <summary>
        /// The micro cuts table: yields and properties by narrow cut.
        /// </summary>
        public IValvariaPropertiesForCutsTable MicroCuts
        {
            get { return _microCuts; }
        }

        /// <summary>
        /// Whether the assay's input may be edited.
        /// </summary>
        public bool IsEditInput { get; set; } = true;

        /// <summary>
        /// The host derives the engine's data of a converted assay here; the stand-in keeps the
        /// tables as they were read, so there is nothing to prepare.
        /// </summary>
        public void PrepareChevronAssay()
        {
        }

        /// <summary>
        /// Stores the amount in ComponentData at its first cut (a whole-crude cut from IBP to FBP
        /// is made when it has none), converted from the instance's unit. The host's meaning of
        /// <paramref name="flag"/> is not modelled: the stand-in ignores it.
        /// </summary>
        public void ChevronSetPureComponent(IValvariaPropertyInstance instance, IValvariaComponent component, double value, bool flag)
        {
            IValvariaCutDescription wholeCrude = _componentData.Cuts.Length > 0 ? _componentData.Cuts[0] : null;
            if (wholeCrude == null)
            {
                wholeCrude = _componentData.Cuts.CreateCut();
                wholeCrude.Name = "WholeCrude";
                wholeCrude.LowerTemperature.ValueSI = UI.Infrastructure.VALVARIAPreDefineValue.IBP;
                wholeCrude.UpperTemperature.ValueSI = UI.Infrastructure.VALVARIAPreDefineValue.FBP;
            }
            IValvariaPropertyValue propertyValue = _componentData[wholeCrude, instance] ?? _componentData.CreateAt(wholeCrude, instance);
            propertyValue.SetValueInUnits(value, instance.UnitValue);
        }
    }
}
