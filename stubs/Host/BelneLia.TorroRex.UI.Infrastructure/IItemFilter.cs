// Stand-in for the host's filter of a picker's items (the component picker of a grid): the
// groups and items a view model offers.
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Tells a picker which groups and items to show.
    /// </summary>
    public interface IItemFilter
    {
        /// <summary>
        /// The groups to show.
        /// </summary>
        List<object> GetDisplayGroup();

        /// <summary>
        /// The items to show.
        /// </summary>
        List<object> GetDisplayItems();

        /// <summary>
        /// The caller's own items of that kind; null when there are none.
        /// </summary>
        List<object> GetCustomerizedItems(VALVARIAFilterItemType itemType);
    }
}
