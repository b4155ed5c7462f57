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

        /// <summary>
        /// The property instances of the assay's whole crude (bulk) values.
        /// </summary>
        IValvariaPropertyInstanceList DetailProperties { get; }

        /// <summary>
        /// The whole crude value of the instance, or null when the assay has none.
        /// </summary>
        IValvariaPropertyValue DetailBulkValue(IValvariaPropertyInstance instance);

        /// <summary>
        /// The state of the assay's molecular characterization.
        /// </summary>
        ValvariaAssayStatus MCStatus { get; set; }

        /// <summary>
        /// The molecular profile the assay uses.
        /// </summary>
        string ProfileName { get; set; }

        /// <summary>
        /// The text of a description item of the assay (empty when it has none).
        /// </summary>
        string GetDescriptionItemText(ValvariaDescriptionItemType item);

        /// <summary>
        /// Removes the instance and its whole crude value from the assay.
        /// </summary>
        void RemoveDetailProperty(IValvariaPropertyInstance instance);

        /// <summary>
        /// Where the assay's data came from.
        /// </summary>
        string FromSource { get; set; }

        /// <summary>
        /// Who characterized the assay.
        /// </summary>
        string CharacterizedBy { get; set; }

        /// <summary>
        /// When the assay was last characterized, as text.
        /// </summary>
        string CharacterizationDateAsString { get; set; }
    
        /// <summary>
        /// The regions an assay can be given.
        /// </summary>
        System.Collections.Generic.IEnumerable<string> Regions { get; }

        /// <summary>
        /// The countries an assay can be given.
        /// </summary>
        System.Collections.Generic.IEnumerable<string> Countries { get; }

        /// <summary>
        /// The blend details of a back blend assay.
        /// </summary>
        string BlendDetails { get; set; }

        /// <summary>
        /// The number of measured points behind the instance's whole crude value.
        /// </summary>
        int DetailNumberOfPoints(IValvariaPropertyInstance instance);

        /// <summary>
        /// Counts again the measured points behind each whole crude value from the assay's input.
        /// </summary>
        void UpdateDetailNPoints(IValvariaAssay assay);
    }
}
