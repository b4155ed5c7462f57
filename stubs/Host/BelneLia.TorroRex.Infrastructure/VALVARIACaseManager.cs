// Stand-in for the host's case manager: holds the current case and makes plain cases.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain case manager.
    /// </summary>
    public class VALVARIACaseManager : IValvariaCaseManager
    {
        /// <summary>
        /// The case the program works on, or null.
        /// </summary>
        public IValvariaCase CurrentCase { get; set; }

        /// <summary>
        /// Makes a new, empty case.
        /// </summary>
        public IValvariaCase NewCase()
        {
            return new VALVARIACase();
        }
    }
}
