using System.Collections.Generic;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The fixed lists the assay report offers: the pure components of the summary block, and the
    /// general information items (stored in a template and shown by their assay description
    /// name).
    /// </summary>
    public static class AssayReportResources
    {
        /// <summary>
        /// The assay description names a template stores, in the order the wizard lists them; the
        /// wizard shows each item under its name. The names are those the report reads from an
        /// assay's description.
        /// </summary>
        private static readonly List<string> _assayDescriptions = new List<string>
        {
            "Name", "Assay ID", "PIMS Code", "Country", "Region", "Oil Field", "Source Reference",
            "Lab Name", "Sample ID", "Sample Date", "Assay Date", "Characterized By", "Last Characterized", "Notes"
        };

        /// <summary>
        /// The pure components the report's summary block can show, lightest first.
        /// </summary>
        public static readonly List<string> PureComponentList = new List<string>
        {
            "Hydrogen", "Nitrogen", "Oxygen", "CO2", "H2S", "Methane", "Ethane", "Ethylene", "Propane", "Propene",
            "i-Butane", "n-Butane", "i-Pentane", "n-Pentane", "Cyclopentane", "n-Hexane", "Benzene", "Toluene"
        };

        /// <summary>
        /// The display texts of the general information items, in the order the wizard lists them.
        /// </summary>
        public static List<string> AssayDescriptionDisplayTextList
        {
            get { return new List<string>(_assayDescriptions); }
        }

        /// <summary>
        /// The display text of a stored assay description name; empty for an unknown name.
        /// </summary>
        public static string AssayDescriptionToDisplayText(string assayDescription)
        {
            return _assayDescriptions.Contains(assayDescription) ? assayDescription : string.Empty;
        }

        /// <summary>
        /// The stored assay description name of a display text; empty for an unknown text.
        /// </summary>
        public static string DisplayTextToAssayDescription(string displayText)
        {
            return _assayDescriptions.Contains(displayText) ? displayText : string.Empty;
        }
    }
}
