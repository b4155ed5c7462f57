// Stand-in for the host's assay description: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain assay description; a new assay is input only.
    /// </summary>
    public class VALVARIAAssayDescription : IValvariaAssayDescription
    {
        /// <summary>
        /// The state of the assay's characterization.
        /// </summary>
        public ValvariaAssayStatus Status { get; set; } = ValvariaAssayStatus.ValvariaAssayInputOnly;

        /// <summary>
        /// The assay's name as its source gives it.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Free text describing the assay.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The sample's identifier.
        /// </summary>
        public string SampleId { get; set; }

        /// <summary>
        /// The assay's PIMS tag.
        /// </summary>
        public string PIMSTag { get; set; }

        /// <summary>
        /// The well or field the crude comes from.
        /// </summary>
        public string Well { get; set; }

        /// <summary>
        /// The country the crude comes from.
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// The region the crude comes from.
        /// </summary>
        public string Region { get; set; }

        /// <summary>
        /// The source the data were taken from.
        /// </summary>
        public string SourceReference { get; set; }

        /// <summary>
        /// The assay's date, as text.
        /// </summary>
        public string AssayDateAsString { get; set; }

        /// <summary>
        /// Notes on the assay.
        /// </summary>
        public string CharacterizationNotes { get; set; }

        /// <summary>
        /// The laboratory that analysed the sample.
        /// </summary>
        public string LaboratoryName { get; set; }

        /// <summary>
        /// The sample's date, as text.
        /// </summary>
        public string SampleDateAsString { get; set; }
    }
}
