// Stand-in for the host's states of an assay.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The state of an assay's characterization.
    /// </summary>
    public enum ValvariaAssayStatus
    {
        ValvariaAssayInputOnly,
        ValvariaAssayInputChanged,
        ValvariaAssayCharacterized,
        ValvariaAssayCharacterizationFailed,
        ValvariaAssayCharacterizationRecommended,
        ValvariaAssayInvalidFluidPackage,
        /// <summary>Raw input, not yet characterized.</summary>
        Raw,
        /// <summary>The molecular profile was evaluated (run without regression).</summary>
        Evaluated,
        /// <summary>The molecular profile was regressed.</summary>
        Regressed,
        /// <summary>Molecular characterization: not analyzed yet.</summary>
        NotAnalyzed,
        /// <summary>Molecular characterization: the input changed since the last run.</summary>
        InPass,
        /// <summary>Molecular characterization: the last run passed.</summary>
        Pass,

        /// <summary>An assay taken from an assay library.</summary>
        Library,
        CharacterizationFailed,
        CharacterizationFailedInValidInput,
        CharacterizationFailedPlateRestore,
        /// <summary>Characterized with good results.</summary>
        Good,
        /// <summary>The characterization failed.</summary>
        Bad,
        /// <summary>Cut input changed since the last characterization.</summary>
        DirtyCut,
        /// <summary>Whole-crude input changed since the last characterization.</summary>
        DirtyWhole,

        IsStatusUncharacterized,
        IsMolecularCharacterizationUnrun,
        IsRecharacterizationRecommended,

        // Other files of the module name the same statuses otherwise; each name stands for the
        // status it is read as.
        /// <summary>Characterized with good results (the result screen's name).</summary>
        Understand = Good,
        /// <summary>Characterized (the characterization screen's, the assays list's and the plots' names).</summary>
        None = ValvariaAssayCharacterized,
        TBP = ValvariaAssayCharacterized,
        Succeeded = ValvariaAssayCharacterized,
        /// <summary>Characterized (the assay similarity window's name).</summary>
        Success = ValvariaAssayCharacterized,
        /// <summary>Characterized (the assay report's select step's name).</summary>
        Normal = ValvariaAssayCharacterized,
        /// <summary>Characterized with good results (the stream grid's name).</summary>
        valvariaAssayStatus_Prediction = Good,
        /// <summary>The characterization failed (the result screen's name).</summary>
        RegressFailed = Bad,
        /// <summary>Cut input changed since the last characterization (the result screen's name).</summary>
        CalculateNotYet = DirtyCut,
        /// <summary>Whole-crude input changed since the last characterization (the result screen's name).</summary>
        CalculateFailed = DirtyWhole
    }
}
