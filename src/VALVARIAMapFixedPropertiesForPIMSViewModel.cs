using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The planning CSV wizard's Map Fixed Properties step: the PIMS tag of each property the
    /// checked assays' cut tables hold, by the label GetProperNameForMapping gives it.
    /// </summary>
    public class VALVARIAMapFixedPropertiesForPIMSViewModel : VALVARIAPIMSMappingViewModel
    {
        /// <summary>
        /// The Map Fixed Properties step.
        /// </summary>
        public VALVARIAMapFixedPropertiesForPIMSViewModel()
        {
            Type = "VALVARIAMapFixedPropertiesForPIMSViewModel";
            TextStepTitle = VALVARIABasicScreensResource.TextMapPropertiesHeader;
        }

        /// <summary>
        /// "Property".
        /// </summary>
        protected override string NameHeader
        {
            get { return "Property"; }
        }

        /// <summary>
        /// The labels of the properties of the checked assays' cut tables.
        /// </summary>
        protected override IEnumerable<string> GetNames()
        {
            List<string> labels = new List<string>();
            HYSYSPropertyTableData propertyTable = new HYSYSPropertyTableData();
            IValvariaCase valvariaCase = VALVARIACase;
            if (valvariaCase == null)
            {
                return labels;
            }
            foreach (string assayName in CheckedAssayNames)
            {
                IValvariaAssay assay = valvariaCase.FindAssay(assayName);
                if (assay == null)
                {
                    continue;
                }
                foreach (IValvariaPropertyInstance instance in assay.RefSYSPropertyTable.Properties.PropertyInstances)
                {
                    string label = GetProperNameForMapping(assay, propertyTable, instance);
                    if (!labels.Contains(label))
                    {
                        labels.Add(label);
                    }
                }
            }
            return labels;
        }
    }
}
