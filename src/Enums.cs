/*
 * Declares the enumerations shared by the basic screens: data categories, mapping states, value
 * kinds, message severities, table-update kinds, distribution statuses, parser formats and
 * property classes. Each member has an explicit integer value. A stored or cast number therefore
 * keeps naming the same member, and reordering or renumbering members would change that mapping.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    public enum VALVARIACruDatumType
    {
        Control = 0,
        General = 1,
        WholeCrude = 2,
        LightEnds = 3,
        GasChromatography = 4,
        Distillate = 5,
        Residue = 6,
    }

    public enum VALVARIACruMappingType
    {
        /// <summary>
        /// Mapped is 0, so an unassigned field or default(...) of this type reads as Mapped.
        /// </summary>
        Mapped = 0,
        Unmapped = 1,
        Excluded = 2,
    }

    public enum VALVARIACruPropertyValueType
    {
        String = 0,
        Double = 1,
    }

    public enum VALVARIACruReportMessageType
    {
        Warning = 0,
        Error = 1,
    }

    public enum VALVARIAImportMessageType
    {
        Successful = 0,
        Warning = 1,
        Errorneous = 2,
    }

    public enum VALVARIAPropsForCutsTableInfoUpdateItemType
    {
        Cut = 0,
        Property = 1,
    }

    public enum VALVARIAPropsForCutsTableInfoUpdateType
    {
        Add = 0,
        Remove = 1,
    }

    /// <summary>
    /// These member names are lower-case, unlike the other enums, and ToString and Enum.Parse use
    /// them exactly as written.
    /// </summary>
    public enum ClassMolecularDistributionStatus
    {
        complete = 0,
        incomplete = 1,
        warning = 2,
        noInputData = 3,
    }

    public enum ESIType
    {
        HCOONOH4 = 0,
        POS = 1,
        NEG = 2,
        ALL = 3,
    }

    public enum ParserType
    {
        /// <summary>
        /// Unidentified is 0, so a default ParserType value means no parser was identified.
        /// </summary>
        Unidentified = 0,
        CUP_FT_ICR = 1,
        CUP_GC_ToF = 2,
        RIPP_FT_ICR = 3,
        RIPP_GC_ToF = 4,
        RIPP_GC_ToF_Sat_Arom = 5,
        SA_FT_ICR_Sat_Arom = 6,
        SA_FT_ICR_StandardFormat = 7,
        NOISEData_GC_ToF = 8,
    }

    public enum PropertyClassEnum
    {
        General = 0,
        TotalNitrogen = 1,
        BasicNitrogen = 2,
        Sulfur = 3,
        Sulfide = 4,
        Thiophene = 5,
        MercaptanSulfur = 6,
        NapththenicAcid = 7,
        TAN = 8,
        Viscosity = 9,
        Nickel = 10,
        Vanadium = 11,
        Olefin = 12,
        Sulfoxide = 13,
    }
}
