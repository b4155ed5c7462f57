using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The planning CSV wizard's Map Components step: the PIMS tag of each component, the
    /// components of the case's component list.
    /// </summary>
    public class VALVARIAMapComponentsForPIMSViewModel : VALVARIAPIMSMappingViewModel
    {
        /// <summary>
        /// The Map Components step.
        /// </summary>
        public VALVARIAMapComponentsForPIMSViewModel()
        {
            Type = "VALVARIAMapComponentsForPIMSViewModel";
            TextStepTitle = VALVARIABasicScreensResource.TextMapComponentsHeader;
        }

        /// <summary>
        /// "Component".
        /// </summary>
        protected override string NameHeader
        {
            get { return "Component"; }
        }

        /// <summary>
        /// The components' names.
        /// </summary>
        protected override IEnumerable<string> GetNames()
        {
            IValvariaComponentList components = VALVARIAComplist;
            return components == null ? Enumerable.Empty<string>() : components.Components.Select(c => c.Name).ToList();
        }
    }
}
