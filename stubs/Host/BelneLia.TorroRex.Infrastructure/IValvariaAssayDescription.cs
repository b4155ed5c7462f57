// Stand-in for the host's assay description interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The descriptive data of an assay.
    /// </summary>
    public interface IValvariaAssayDescription
    {
        /// <summary>
        /// The state of the assay's characterization.
        /// </summary>
        ValvariaAssayStatus Status { get; set; }

        /// <summary>
        /// The assay's name as its source gives it.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Free text describing the assay.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// The sample's identifier.
        /// </summary>
        string SampleId { get; set; }

        /// <summary>
        /// The assay's PIMS tag.
        /// </summary>
        string PIMSTag { get; set; }

        /// <summary>
        /// The well or field the crude comes from.
        /// </summary>
        string Well { get; set; }

        /// <summary>
        /// The country the crude comes from.
        /// </summary>
        string Country { get; set; }

        /// <summary>
        /// The region the crude comes from.
        /// </summary>
        string Region { get; set; }

        /// <summary>
        /// The source the data were taken from.
        /// </summary>
        string SourceReference { get; set; }

        /// <summary>
        /// The assay's date, as text.
        /// </summary>
        string AssayDateAsString { get; set; }

        /// <summary>
        /// Notes on the assay.
        /// </summary>
        string CharacterizationNotes { get; set; }

        /// <summary>
        /// The laboratory that analysed the sample.
        /// </summary>
        string LaboratoryName { get; set; }

        /// <summary>
        /// The sample's date, as text.
        /// </summary>
        string SampleDateAsString { get; set; }
    }
}
