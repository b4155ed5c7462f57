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

        /// <summary>
        /// The kind of the assay, such as a blend.
        /// </summary>
        ValvariaAssayType AssayType { get; set; }

        /// <summary>
        /// A new, empty table of property values by cut, named as given, for ReCut to fill.
        /// </summary>
        IValvariaPropertiesForCutsTable CreatePropertiesForCutsTable(string name);

        /// <summary>
        /// Fills the table's property values for its cuts from the assay.
        /// </summary>
        void ReCut(IValvariaPropertiesForCutsTable table);

        /// <summary>
        /// The regression's experimental values: the regressed properties by cut.
        /// </summary>
        IValvariaPropertiesForCutsTable RegressionExp { get; }

        /// <summary>
        /// The regression's estimated values, on the cuts of RegressionExp.
        /// </summary>
        IValvariaPropertiesForCutsTable RegressionEst { get; }

        /// <summary>
        /// The regression's errors, on the cuts of RegressionExp.
        /// </summary>
        IValvariaPropertiesForCutsTable RegressionErr { get; }

        /// <summary>
        /// Whether the molecular characterization fine-tunes the profile.
        /// </summary>
        bool MCFineTune { get; set; }

        /// <summary>
        /// Creates an empty input table under the name, kept in namedRawDataCuts.
        /// </summary>
        IValvariaPropertiesForCutsTable CreateRawDataTable(string name);

        /// <summary>
        /// How each of the assay's properties is matched in characterization.
        /// </summary>
        IValvariaPropertyBulkOptions PropertyBulkOptions { get; }

        /// <summary>
        /// The assay's initial boiling point.
        /// </summary>
        IValvariaPropertyValue InitialBoilingPoint { get; }

        /// <summary>
        /// The assay's final boiling point.
        /// </summary>
        IValvariaPropertyValue FinalBoilingPoint { get; }

        /// <summary>
        /// A new instance of the named property, in no table.
        /// </summary>
        IValvariaPropertyInstance CreatePropertyInstance(string propertyName);

        /// <summary>
        /// The assay's whole-crude value of the instance's property, or null.
        /// </summary>
        IValvariaPropertyValue BulkProperty(IValvariaPropertyInstance instance);

        /// <summary>
        /// How the assay was overwritten; -1 when it was not (as library assays).
        /// </summary>
        int OverWriteType { get; set; }

        /// <summary>
        /// Runs the characterization engine on the assay's input: fills Characterization,
        /// CharacterizedDistillation and CharacterizedComponents and sets the status.
        /// </summary>
        void Characterize();

        /// <summary>
        /// The characterized distillation by cut.
        /// </summary>
        IValvariaPropertiesForCutsTable CharacterizedDistillation { get; }

        /// <summary>
        /// The characterized components by cut.
        /// </summary>
        IValvariaPropertiesForCutsTable CharacterizedComponents { get; }

        /// <summary>
        /// Whether the assay is a single stream rather than a crude.
        /// </summary>
        bool IsSingleStream { get; set; }

        /// <summary>
        /// The assay's property table as exported to the simulator's input files, or null.
        /// </summary>
        IValvariaPropertiesForCutsTable GetAspenPlusPropertyTable();

        /// <summary>
        /// The cut's mid-point on the assay's distillation curve, in percent (by volume or by mass).
        /// </summary>
        double GetCentroidPercent(IValvariaCutDescription cut, bool isVolume);

        /// <summary>
        /// Whether the assay was read from a raw CSV file.
        /// </summary>
        bool IsFromRawCSV();

        /// <summary>
        /// The assay's flash data: new bulk values and distillation points to recharacterize with.
        /// </summary>
        IValvariaFlashAssay FlashAssay { get; }

        /// <summary>
        /// Whether the assay was taken from an assay library (its input is read-only until edit
        /// is enabled).
        /// </summary>
        bool IsFromLibrary { get; set; }

        /// <summary>
        /// The assay's properties by the cuts of its fluid package's hypothetical components.
        /// </summary>
        IValvariaPropertiesForCutsTable RefSYSPropertyTable { get; }

        /// <summary>
        /// The fluid package the assay is represented by.
        /// </summary>
        IRefsysFluidPackage RefsysFluidPkg { get; set; }

        /// <summary>
        /// The assay's advanced settings.
        /// </summary>
        VALVARIAAssayAdvSetting AdvSetting { get; }

        /// <summary>
        /// Whether the assay characterizes itself after each change.
        /// </summary>
        bool IsAutoCharacterize { get; set; }

        /// <summary>
        /// The messages of the last characterization, errors starting with "Error@ ".
        /// </summary>
        System.Collections.Generic.IList<string> Errors { get; }
    
        /// <summary>
        /// Whether the assay lives in a reference simulation environment.
        /// </summary>
        bool IsRefSYSSimEnv { get; set; }

        /// <summary>
        /// Whether the assay is the result of a back blending.
        /// </summary>
        bool IsBackBlend { get; set; }

        /// <summary>
        /// The streams of a back blending assay.
        /// </summary>
        IValvariaBackBlend BackBlend { get; }
    }
}
