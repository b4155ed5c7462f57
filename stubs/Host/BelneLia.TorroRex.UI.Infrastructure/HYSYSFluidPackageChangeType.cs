// Stand-in for the host's kinds of fluid package change, as the module names them.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The kinds of fluid package change.
    /// </summary>
    public enum HYSYSFluidPackageChangeType
    {
        Created,
        RenamedByUser,
        RenamedByHySys,
        Removed,
        Copied,
        CaseFPAdded,
        CaseFPUpdated,
        CaseFPRenamed,
        CaseFPDeleted
    }
}
