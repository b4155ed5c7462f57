// Stand-in for the host's document interface: the members the module calls.
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The open document: its current case and that case's view model.
    /// </summary>
    public interface IValvariaDocument
    {
        /// <summary>
        /// The current case, or null.
        /// </summary>
        IValvariaCase GetCurrentCase();

        /// <summary>
        /// The view model of the current case (the case tree), or null.
        /// </summary>
        IValvariaViewModel GetCurrentCaseModel();
    }
}
