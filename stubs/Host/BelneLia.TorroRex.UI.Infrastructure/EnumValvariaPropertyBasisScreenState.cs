// Stand-in for the host's states of the property basis screens: the shell's main window holds the
// state (PropertyBasisScreenState) that the property manager's ribbon group follows.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The state of the property basis screens.
    /// </summary>
    public enum EnumValvariaPropertyBasisScreenState
    {
        /// <summary>
        /// Properties are edited as usual.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// The library's properties are being reviewed.
        /// </summary>
        LibraryReview = 1
    }
}
