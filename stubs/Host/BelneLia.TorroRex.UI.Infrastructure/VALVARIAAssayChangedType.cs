// Stand-in for the host's kinds of assay change.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// What changed about the assays.
    /// </summary>
    public enum VALVARIAAssayChangedType
    {
        AddAssay,
        AddNewAssays,
        AssayCharacteried,
        AssayEditor,
        AssayTableY,
        Assay_Add,
        Assay_Rename,
        AssaysNameChanged,
        BlendOutput,
        Changed,
        Charactered,
        CharacterizationMethodChanged,
        Characterize,
        CharactorizedAssay,
        CutDescriptionChanged,
        CutPointAssayChanged,
        Data,
        Delete,
        DeleteAssays,
        Edit,
        Editor,
        EvaluateCalculationEnd,
        EvaluateSuccessfully,
        FluidPackageChanged,
        InputChangedAssay,
        InputPropertyChanged,
        InputPropertyClear,
        Items,
        LoadTBP,
        Name,
        PPAConversion,
        PropertyEditor,
        PropertyMatchSetting,
        RegressCalculationEnd,
        RegressSuccessfully,
        Rename,
        ReorderAssays,
        Select,
        SynCharacterize,
        SyncBlend,
        SyncGenerateBlend,
        UPDATECUTS,
        VALVARIAAssayModified
    }
}
