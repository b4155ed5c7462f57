// Stand-in for the host's buttons of its message box.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The buttons a message box shows.
    /// </summary>
    public enum VALVARIAMessageBoxWindowButton
    {
        OK,
        OKButton,
        YesNo
    }
}
