// Stand-in for the host's saved property settings record: a plain serializable holder.
using System;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// One property's saved settings.
    /// </summary>
    [Serializable]
    public class VALVARIAPropertyData
    {
    }
}
