// Stand-in for the host's modes of running the program.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The mode the program runs in.
    /// </summary>
    public enum VALVARIARunMode
    {
        Standalone,
        AspenMode,
        ASPENAFAMUPSTREAM,
        Addin,
        RegressAssay,
        UNIT,
        User,
        UserAssayLibrary,
        View
    }
}
