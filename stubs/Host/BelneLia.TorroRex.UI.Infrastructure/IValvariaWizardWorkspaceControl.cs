// Stand-in for the host's wizard step control interface: what the host's wizard asks of a step.
using System.Collections.Generic;
using System.Windows.Controls;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A control shown as a step of the host's wizard.
    /// </summary>
    public interface IValvariaWizardWorkspaceControl
    {
        /// <summary>
        /// The buttons the step adds to the wizard's button bar.
        /// </summary>
        List<Button> CustomerizedButtons { get; set; }
    }
}
