// Stand-in for the host's assay model interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// An assay: its name and its characterization table (cuts by properties).
    /// </summary>
    public interface IValvariaAssay
    {
        /// <summary>
        /// The assay's name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The cut property values of the assay.
        /// </summary>
        IValvariaPropertiesForCutsTable Characterization { get; }

        /// <summary>
        /// The molecular characterization data of the assay.
        /// </summary>
        IValvariaAssayMolChar MolChar { get; }

        /// <summary>
        /// The assay's identity.
        /// </summary>
        System.Guid uuid { get; }

        /// <summary>
        /// The assay's descriptive data.
        /// </summary>
        IValvariaAssayDescription Description { get; }

        /// <summary>
        /// Whether the assay is characterized by molecular methods.
        /// </summary>
        bool MolecularCharacterization { get; set; }

        /// <summary>
        /// Whether the characterization adjusts to the whole crude bulk properties.
        /// </summary>
        bool AdjustBulk { get; set; }

        /// <summary>
        /// The input tables by name; "Input" holds the whole crude and cut properties.
        /// </summary>
        System.Collections.Generic.IDictionary<string, IValvariaPropertiesForCutsTable> namedRawDataCuts { get; }

        /// <summary>
        /// The pure component (GC) input table.
        /// </summary>
        IValvariaPropertiesForCutsTable ComponentData { get; }

        /// <summary>
        /// The distillation input table.
        /// </summary>
        IValvariaPropertiesForCutsTable DistillationData { get; }

        /// <summary>
        /// The merged raw data table: whole crude and cut properties as entered.
        /// </summary>
        IValvariaPropertiesForCutsTable MergedRawData { get; }

        /// <summary>
        /// The micro cuts table: yields and properties by narrow cut.
        /// </summary>
        IValvariaPropertiesForCutsTable MicroCuts { get; }

        /// <summary>
        /// Whether the assay's input may be edited.
        /// </summary>
        bool IsEditInput { get; set; }

        /// <summary>
        /// Prepares an assay read from a converter workbook for use.
        /// </summary>
        void PrepareChevronAssay();

        /// <summary>
        /// Sets a pure component's amount, given in the instance's unit.
        /// </summary>
        void ChevronSetPureComponent(IValvariaPropertyInstance instance, IValvariaComponent component, double value, bool flag);
    }
}
