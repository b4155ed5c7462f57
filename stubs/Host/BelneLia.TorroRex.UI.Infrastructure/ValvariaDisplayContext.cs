// Stand-in for the host's contexts in which a view model's data is shown.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Where a view model's data is shown.
    /// </summary>
    public enum ValvariaDisplayContext
    {
        AssayCut,
        BackBlend,
        Property,
        Inspect
    }
}
