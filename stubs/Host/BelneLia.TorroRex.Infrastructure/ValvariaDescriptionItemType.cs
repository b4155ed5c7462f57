// Stand-in for the host's kinds of assay description item.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The kinds of assay description item.
    /// </summary>
    public enum ValvariaDescriptionItemType
    {
        AssayDate,
        CharacterizationNote,
        CharacterizedBy,
        CharactizationDate,
        ConversionResult,
        Country,
        Description,
        Laboratory,
        ObservationDateTime,
        PIMSTag,
        Property,
        Region,
        SampleDate,
        SampleID,
        SourceRefNo,
        UOPK,
        ValueBasis,
        Well
    }
}
