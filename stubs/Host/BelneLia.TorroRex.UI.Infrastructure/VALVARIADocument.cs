// Stand-in for the host's document: the open document holds the case the user works on. The host
// also keeps the case's view model (the case tree); this stand-in has none.
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A plain document holding its current case.
    /// </summary>
    public class VALVARIADocument : IValvariaDocument
    {
        /// <summary>
        /// The case the user works on, or null.
        /// </summary>
        public IValvariaCase CurrentCase { get; set; }

        /// <summary>
        /// The current case, or null.
        /// </summary>
        public IValvariaCase GetCurrentCase()
        {
            return CurrentCase;
        }

        /// <summary>
        /// The view model of the current case; none in this stand-in.
        /// </summary>
        public IValvariaViewModel GetCurrentCaseModel()
        {
            return null;
        }
    }
}
