// Stand-in for the host's interface of view models whose data the plot gallery can show.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A view model whose data the plots can show.
    /// </summary>
    public interface IValvariaPlotData
    {
        /// <summary>
        /// The object the plots draw, such as a list of assays.
        /// </summary>
        object GetPlotDataObject();

        /// <summary>
        /// The plots offered for it, or null.
        /// </summary>
        ObservableCollection<Infragistics.Windows.Ribbon.GalleryItem> GetPlotItems();

        /// <summary>
        /// Further data handed to the plots, such as the ids of the assays.
        /// </summary>
        IEnumerable<object> GetPlotAttachedData();
    }
}
