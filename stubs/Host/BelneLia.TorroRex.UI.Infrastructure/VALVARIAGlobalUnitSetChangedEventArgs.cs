// Stand-in for the host's arguments of the unit set event: a plain holder of what callers set and
// read.
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Which case's units changed, and from where.
    /// </summary>
    public class VALVARIAGlobalUnitSetChangedEventArgs
    {
        /// <summary>
        /// The id of the case.
        /// </summary>
        public Guid CaseId { get; set; }

        /// <summary>
        /// Whether the change was made on the case itself.
        /// </summary>
        public bool ChangeFromCase { get; set; }
    }
}
