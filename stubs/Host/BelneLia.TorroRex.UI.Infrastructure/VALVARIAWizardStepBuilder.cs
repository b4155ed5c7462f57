// Stand-in for the host's VALVARIAWizardStepBuilder: gathers what a step is made of and builds
// the step once. Free of WPF types (image and control are kept as objects).
using Microsoft.Practices.Composite.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Builds one wizard step.
    /// </summary>
    public class VALVARIAWizardStepBuilder
    {
        private VALVARIAWizardStep _step;

        /// <summary>
        /// The container the step's parts were built up from.
        /// </summary>
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// The event aggregator of the step's parts.
        /// </summary>
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// The step's name.
        /// </summary>
        public string StepName { get; set; }

        /// <summary>
        /// The image of the step's navigation pane entry (an ImageSource).
        /// </summary>
        public object NavPaneItemImage { get; set; }

        /// <summary>
        /// The text of the step's navigation pane entry.
        /// </summary>
        public string NavPaneTitle { get; set; }

        /// <summary>
        /// The control shown while the step is current.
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
        /// The step, built on the first call from the values set; later calls give the same step.
        /// </summary>
        public VALVARIAWizardStep GetWizardStep()
        {
            if (_step == null)
            {
                _step = new VALVARIAWizardStep
                {
                    StepName = StepName,
                    NavPaneItem = new VALVARIAWizardNavPaneItem(NavPaneItemImage, NavPaneTitle),
                    WorkspaceCtrl = WorkspaceCtrl,
                    WorkspaceVm = WorkspaceVm,
                    VisiableButton = VisiableButton,
                    EnabledButton = EnabledButton
                };
            }
            return _step;
        }
    }
}
