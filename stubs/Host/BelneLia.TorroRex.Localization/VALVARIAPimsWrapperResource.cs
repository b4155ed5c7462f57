// Stand-in for the host's strings of its planning (PIMS) wrapper: the strings the module shows.
namespace BelneLia.TorroRex.Localization
{
    /// <summary>
    /// The planning wrapper's strings.
    /// </summary>
    public static class VALVARIAPimsWrapperResource
    {
        /// <summary>
        /// The tool tip of a cell opened for editing by a double click.
        /// </summary>
        public static string TooltipDoubleClickEdit
        {
            get { return "Double-click to edit"; }
        }
    }
}
