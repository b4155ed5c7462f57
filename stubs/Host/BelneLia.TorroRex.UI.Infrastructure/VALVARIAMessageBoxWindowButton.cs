// Stand-in for the host's buttons of its message box.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The buttons a message box shows.
    /// </summary>
    public enum VALVARIAMessageBoxWindowButton
    {
        /// <summary>
        /// An OK button.
        /// </summary>
        OK,

        /// <summary>
        /// OK and Cancel: the module asks its confirmations with it and goes on only on OK.
        /// </summary>
        OKButton,

        /// <summary>
        /// Yes and No.
        /// </summary>
        YesNo
    }
}
