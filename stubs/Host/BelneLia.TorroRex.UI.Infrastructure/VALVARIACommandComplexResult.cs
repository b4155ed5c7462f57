// Stand-in for the host's VALVARIACommandComplexResult: the argument of a RunCommand call that
// carries several parameters in and a result back.
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A command's parameters and the result the command hands back.
    /// </summary>
    public class VALVARIACommandComplexResult
    {
        private readonly List<object> _parameters = new List<object>();

        /// <summary>
        /// What the caller hands to the command, in order.
        /// </summary>
        public List<object> Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// What the command hands back.
        /// </summary>
        public object Result { get; set; }

        private readonly List<object> _results = new List<object>();

        /// <summary>
        /// What the command hands back when it gives several results, in order.
        /// </summary>
        public List<object> Results
        {
            get { return _results; }
        }
    }
}
