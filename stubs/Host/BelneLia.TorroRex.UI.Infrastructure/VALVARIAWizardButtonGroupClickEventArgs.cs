// Stand-in for the host's VALVARIAWizardButtonGroupClickEventArgs: which wizard button was
// clicked and on which step.
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A click on the wizard's button bar, handed to every step view model.
    /// </summary>
    public class VALVARIAWizardButtonGroupClickEventArgs : EventArgs
    {
        /// <summary>
        /// The button clicked.
        /// </summary>
        public VALVARIAWizardButton ClickedButton { get; set; }

        /// <summary>
        /// The Type of the current step's view model, so that only that step acts.
        /// </summary>
        public string CurrentStepVMType { get; set; }
    }
}
