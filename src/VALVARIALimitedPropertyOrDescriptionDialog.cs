namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Content of a library grid's "add property or description" window: as
    /// VALVARIAPropertyOrDescriptionControl, without the cut (library columns are whole-crude).
    /// </summary>
    public class VALVARIALimitedPropertyOrDescriptionDialog : VALVARIAPropertyOrDescriptionControl
    {
        /// <summary>
        /// Initializes a new instance of the VALVARIALimitedPropertyOrDescriptionDialog class.
        /// </summary>
        /// <param name="propertyVM">The new column's view model.</param>
        /// <param name="descriptionVM">The description list.</param>
        public VALVARIALimitedPropertyOrDescriptionDialog(VALVARIALimitedCutPropertyVM propertyVM, VALVARIAAssayDescriptionVM descriptionVM)
            : base(propertyVM, descriptionVM)
        {
        }

        /// <summary>
        /// Gets false: no cut is offered.
        /// </summary>
        protected override bool WithCut
        {
            get { return false; }
        }
    }
}
