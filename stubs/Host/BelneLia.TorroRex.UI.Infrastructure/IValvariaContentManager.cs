// Stand-in for the host's interface of view models that carry extra pieces of their screen: the
// members the module calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A view model that carries extra pieces (tabs) of its screen.
    /// </summary>
    public interface IValvariaContentManager
    {
        /// <summary>
        /// The extra pieces, in the order they were added.
        /// </summary>
        IEnumerable<IValvariaUIContent> AdditionalContents { get; }

        /// <summary>
        /// Adds an extra piece.
        /// </summary>
        void InsertUIItem(IValvariaUIContent content);

        /// <summary>
        /// Removes an extra piece.
        /// </summary>
        void RemoveUIItem(IValvariaUIContent content);
    }
}
