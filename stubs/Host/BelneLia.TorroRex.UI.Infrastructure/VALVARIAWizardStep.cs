// Stand-in for the host's VALVARIAWizardStep: one step of a wizard, its control, view model,
// navigation entry, buttons and the steps the navigation pane may jump to from it. Free of WPF
// types (the control is kept as an object).
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// One step of a wizard.
    /// </summary>
    public class VALVARIAWizardStep
    {
        /// <summary>
        /// A step that may be reached from the navigation pane until told otherwise.
        /// </summary>
        public VALVARIAWizardStep()
        {
            IsNavPanEnabled = true;
            ActiveSteps = new List<VALVARIAWizardStep>();
        }

        /// <summary>
        /// The step's name.
        /// </summary>
        public string StepName { get; set; }

        /// <summary>
        /// The step's entry in the navigation pane.
        /// </summary>
        public VALVARIAWizardNavPaneItem NavPaneItem { get; set; }

        /// <summary>
        /// The control shown while the step is current (an IValvariaWizardWorkspaceControl).
        /// </summary>
        public object WorkspaceCtrl { get; set; }

        /// <summary>
        /// The step's view model.
        /// </summary>
        public IValvariaViewModel WorkspaceVm { get; set; }

        /// <summary>
        /// The buttons shown while the step is current.
        /// </summary>
        public VALVARIAWizardButton VisiableButton { get; set; }

        /// <summary>
        /// The buttons enabled while the step is current.
        /// </summary>
        public VALVARIAWizardButton EnabledButton { get; set; }

        /// <summary>
        /// The steps the navigation pane may go to from this one (entries may be null).
        /// </summary>
        public List<VALVARIAWizardStep> ActiveSteps { get; set; }

        /// <summary>
        /// Whether the step may be reached from the navigation pane.
        /// </summary>
        public bool IsNavPanEnabled { get; set; }
    }
}
