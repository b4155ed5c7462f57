// Stand-in for the host's marker of view models whose plots are drawn for chosen assays.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A view model whose plots are drawn for the assays chosen in it.
    /// </summary>
    public interface IValvariaPlotForTargetAssays
    {
    }
}
