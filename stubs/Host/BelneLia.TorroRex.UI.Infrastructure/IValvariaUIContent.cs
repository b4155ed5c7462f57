// Stand-in for the host's interface of an extra piece of a screen (such as a plot tab) that a view
// model carries: the members the module calls.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// An extra piece of a screen, shown as a tab of its own.
    /// </summary>
    public interface IValvariaUIContent
    {
        /// <summary>
        /// The position of its tab among the screen's tabs.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// The text of its tab's header.
        /// </summary>
        string HeaderString { get; }

        /// <summary>
        /// The element the tab shows.
        /// </summary>
        object UIContent { get; }

        /// <summary>
        /// Releases the element from where it was shown before.
        /// </summary>
        void CloseUIContent();

        /// <summary>
        /// Builds the data the element shows; called when its tab is selected.
        /// </summary>
        void BuildDataToDisplay();
    }
}
