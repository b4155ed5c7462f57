// Stand-in for the host's component mapping helpers. The host maps the labels that data files use
// for pure components through its component map; this stand-in matches a label against the
// components' names and display names, ignoring case.
using System;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Finds pure components by the labels data files use for them.
    /// </summary>
    public static class VALVARIAComponentmapUtility
    {
        /// <summary>
        /// The component of the list whose name or display name is the label, or null.
        /// </summary>
        public static IValvariaComponent FindComponentByLabel(IValvariaComponentList compList, string label)
        {
            if (compList == null || string.IsNullOrEmpty(label))
            {
                return null;
            }

            foreach (IValvariaComponent component in compList.Components)
            {
                if (string.Equals(component.Name, label, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(component.DisplayName, label, StringComparison.OrdinalIgnoreCase))
                {
                    return component;
                }
            }

            return null;
        }
    }
}
