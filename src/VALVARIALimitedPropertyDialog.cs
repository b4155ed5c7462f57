namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Dialog editing a library grid column's property: as VALVARIACutPropertyDialog, with group,
    /// property, unit and component, no cut.
    /// </summary>
    public class VALVARIALimitedPropertyDialog : VALVARIACutPropertyDialog
    {
        /// <summary>
        /// Initializes a new instance of the VALVARIALimitedPropertyDialog class.
        /// </summary>
        /// <param name="viewModel">The column's view model.</param>
        public VALVARIALimitedPropertyDialog(VALVARIALimitedCutPropertyVM viewModel)
            : base(viewModel, false)
        {
        }
    }
}
