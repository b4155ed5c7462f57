using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The fixed lists the assay report offers: the pure components of the summary block, and the
    /// general information items (stored in a template by their assay description name, shown by
    /// their display text).
    /// </summary>
    public static class AssayReportResources
    {
        /// <summary>
        /// The assay description names a template stores, each with the text the wizard shows.
        /// The names are those the report reads from an assay's description.
        /// </summary>
        private static readonly List<KeyValuePair<string, string>> _assayDescriptions = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("Name", "Name"),
            new KeyValuePair<string, string>("Assay ID", "Assay ID"),
            new KeyValuePair<string, string>("PIMS Code", "PIMS Code"),
            new KeyValuePair<string, string>("Country", "Country"),
            new KeyValuePair<string, string>("Region", "Region"),
            new KeyValuePair<string, string>("Oil Field", "Oil Field"),
            new KeyValuePair<string, string>("Source Reference", "Source Reference"),
            new KeyValuePair<string, string>("Lab Name", "Lab Name"),
            new KeyValuePair<string, string>("Sample ID", "Sample ID"),
            new KeyValuePair<string, string>("Sample Date", "Sample Date"),
            new KeyValuePair<string, string>("Assay Date", "Assay Date"),
            new KeyValuePair<string, string>("Characterized By", "Characterized By"),
            new KeyValuePair<string, string>("Last Characterized", "Last Characterized"),
            new KeyValuePair<string, string>("Notes", "Notes")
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
            get { return _assayDescriptions.Select(d => d.Value).ToList(); }
        }

        /// <summary>
        /// The display text of a stored assay description name; empty for an unknown name.
        /// </summary>
        public static string AssayDescriptionToDisplayText(string assayDescription)
        {
            foreach (KeyValuePair<string, string> description in _assayDescriptions)
            {
                if (string.Equals(description.Key, assayDescription))
                {
                    return description.Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The stored assay description name of a display text; empty for an unknown text.
        /// </summary>
        public static string DisplayTextToAssayDescription(string displayText)
        {
            foreach (KeyValuePair<string, string> description in _assayDescriptions)
            {
                if (string.Equals(description.Value, displayText))
                {
                    return description.Key;
                }
            }
            return string.Empty;
        }
    }
}
