// Stand-in for the host's arguments of the navigation event: a plain holder of what callers set
// and read.
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The path of the node to select: node ids (DataId as text) from the top.
    /// </summary>
    public class VALVARIANavigatorToEventArgs
    {
        private readonly List<string> _path = new List<string>();

        /// <summary>
        /// The node ids of the path.
        /// </summary>
        public List<string> Path
        {
            get { return _path; }
        }
    }
}
