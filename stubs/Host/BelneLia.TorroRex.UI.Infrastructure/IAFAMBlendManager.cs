// Stand-in for the host's blend manager interface, which the module implements: the member the
// host calls.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Opens the blend tab.
    /// </summary>
    public interface IAFAMBlendManager
    {
        /// <summary>
        /// Opens the blend tab on the given source assays.
        /// </summary>
        void GenerateBlendManager(List<Guid> assayIDs);
    }
}
