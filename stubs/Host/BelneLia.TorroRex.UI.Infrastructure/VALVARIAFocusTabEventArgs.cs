// Stand-in for the arguments of the host's event: to bring a tab of the screens of some assays to the front.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The arguments of the event published to bring a tab of the screens of some assays to the front.
    /// </summary>
    public class VALVARIAFocusTabEventArgs
    {
        /// <summary>
        /// The ids of the assays whose screens take the tab.
        /// </summary>
        public System.Collections.Generic.List<System.Guid> AllAssayNameList { get; set; }

        /// <summary>
        /// The tab.
        /// </summary>
        public string TabName { get; set; }

        /// <summary>
        /// A view model of the kind of screen concerned.
        /// </summary>
        public IValvariaViewModel ViewModel { get; set; }
    }
}
