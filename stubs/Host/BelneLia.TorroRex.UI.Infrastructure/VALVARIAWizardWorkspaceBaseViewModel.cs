// Stand-in for the host's VALVARIAWizardWorkspaceBaseViewModel: the base of a wizard step's view
// model (and of the view models that open wizards). It adds to the basic view model the wizard's
// button clicks, which a step acts on when it is the current step. Free of WPF types.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The base of wizard step view models.
    /// </summary>
    public class VALVARIAWizardWorkspaceBaseViewModel : VALVARIABasicViewModel
    {
        /// <summary>
        /// A click on the wizard's button bar; the base does nothing with it.
        /// </summary>
        public virtual void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
        }
    }
}
