// Stand-in for the host shell's screen state: the state a screen is restored with.
namespace BelneLia.Visualisation.CommonShell
{
    /// <summary>
    /// The state a screen is opened or restored with.
    /// </summary>
    public class ScreenState
    {
    }
}
