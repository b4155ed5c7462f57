// Stand-in for the host's interface of a screen's content control: the members the module's
// controls implement.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The content control of a screen: shows a view model, holds tab items.
    /// </summary>
    public interface IValvariaCommonControl
    {
        /// <summary>
        /// Shows the view model (and the view model watching the assay).
        /// </summary>
        void SetupControlByViewModel(IValvariaViewModel viewModel, IValvariaViewModel assayWatcherViewModel);

        /// <summary>
        /// Adds a tab item.
        /// </summary>
        void AddTabItem(object itemControl);

        /// <summary>
        /// Removes the tab item with the tag.
        /// </summary>
        void RemoveTabItem(object tabItemTag);

        /// <summary>
        /// Whether the tab item with the tag is shown.
        /// </summary>
        bool IsTabItemSelected(object tabItemTag);

        /// <summary>
        /// Whether the control has a tab item with the tag.
        /// </summary>
        bool CanAcceptTabItem(object tabItemTag);

        /// <summary>
        /// Refreshes the views.
        /// </summary>
        void UpdateViews();

        /// <summary>
        /// Lets go of the view model.
        /// </summary>
        void ClearViewModelBindings();

        /// <summary>
        /// Gives the control the keyboard focus.
        /// </summary>
        void SetKeyboardFocus();

        /// <summary>
        /// Shows the tab item with the tag.
        /// </summary>
        void SelectTab(object tabItemTag);
    }
}
