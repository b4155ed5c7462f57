// Stand-in for the host's VALVARIAWizardViewModel: steps through a wizard's steps. It keeps the
// steps and the current one, builds a step's data when it becomes current, hands each button
// click to every step view model, moves on Next and back on Back/Previous, and asks its window to
// close on Cancel/Close. The object set with SetDataObject is what the steps share. Free of WPF.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The view model of a wizard.
    /// </summary>
    public class VALVARIAWizardViewModel : VALVARIAWizardWorkspaceBaseViewModel
    {
        private List<VALVARIAWizardStep> _steps = new List<VALVARIAWizardStep>();
        private VALVARIAWizardStep _currentStep;

        /// <summary>
        /// A wizard with no steps.
        /// </summary>
        public VALVARIAWizardViewModel()
        {
            Type = "VALVARIAWizardViewModel";
        }

        /// <summary>
        /// Raised when a step asks the wizard to close; the argument is the button that did so.
        /// </summary>
        public event EventHandler<VALVARIAWizardButtonGroupClickEventArgs> CloseWizard;

        /// <summary>
        /// Raised when another step becomes current.
        /// </summary>
        public event EventHandler CurrentStepChanged;

        /// <summary>
        /// The wizard's title.
        /// </summary>
        public string HeaderText { get; set; }

        /// <summary>
        /// The help topic of the wizard.
        /// </summary>
        public string HelpId { get; set; }

        /// <summary>
        /// The steps, in order.
        /// </summary>
        public List<VALVARIAWizardStep> Steps
        {
            get { return _steps; }
            set
            {
                _steps = value ?? new List<VALVARIAWizardStep>();
                OnPropertyChanged("Steps");
            }
        }

        /// <summary>
        /// The step shown; setting it builds that step's data.
        /// </summary>
        public VALVARIAWizardStep CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                if (_currentStep != null && _currentStep.WorkspaceVm != null)
                {
                    _currentStep.WorkspaceVm.BuildData();
                }
                OnPropertyChanged("CurrentStep");
                EventHandler handler = CurrentStepChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Adds the step the builder makes, once.
        /// </summary>
        public void AddWizardStep(VALVARIAWizardStepBuilder stepBuilder)
        {
            if (stepBuilder == null)
            {
                return;
            }
            VALVARIAWizardStep step = stepBuilder.GetWizardStep();
            if (!_steps.Contains(step))
            {
                _steps.Add(step);
            }
        }

        /// <summary>
        /// A click on the button bar: every step view model hears it (each acts only when it is the
        /// current step); then Next and Back/Previous move through the steps and Cancel/Close close.
        /// </summary>
        public void ClickButton(VALVARIAWizardButton button)
        {
            VALVARIAWizardButtonGroupClickEventArgs args = new VALVARIAWizardButtonGroupClickEventArgs
            {
                ClickedButton = button,
                CurrentStepVMType = (_currentStep != null && _currentStep.WorkspaceVm != null) ? _currentStep.WorkspaceVm.Type : null
            };
            foreach (VALVARIAWizardStep step in _steps)
            {
                VALVARIAWizardWorkspaceBaseViewModel stepVm = step.WorkspaceVm as VALVARIAWizardWorkspaceBaseViewModel;
                if (stepVm != null)
                {
                    stepVm.ButtonGroupClick(this, args);
                }
            }

            int index = _steps.IndexOf(_currentStep);
            if (button == VALVARIAWizardButton.Next && index >= 0 && index < _steps.Count - 1)
            {
                CurrentStep = _steps[index + 1];
            }
            else if ((button == VALVARIAWizardButton.Back || button == VALVARIAWizardButton.Previous) && index > 0)
            {
                CurrentStep = _steps[index - 1];
            }
            else if (button == VALVARIAWizardButton.Cancel || button == VALVARIAWizardButton.Close)
            {
                RaiseCloseWizard(button);
            }
        }

        /// <summary>
        /// Asks the wizard's window to close.
        /// </summary>
        public void RaiseCloseWizard(VALVARIAWizardButton button)
        {
            EventHandler<VALVARIAWizardButtonGroupClickEventArgs> handler = CloseWizard;
            if (handler != null)
            {
                handler(this, new VALVARIAWizardButtonGroupClickEventArgs { ClickedButton = button });
            }
        }
    }
}
