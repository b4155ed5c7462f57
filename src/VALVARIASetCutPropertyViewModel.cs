using System;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Wizard step for the report's cuts and cut properties. Its children, the cut grid
    /// (VALVARIACutDefineViewModel) and the property grid (VALVARIAPropertyDefineViewModel), reach
    /// the template through this step, which passes GetDataObject on to the wizard.
    /// </summary>
    public class VALVARIASetCutPropertyViewModel : VALVARIAAssayReportBaseViewModel
    {
        /// <summary>
        /// The cut property step.
        /// </summary>
        public VALVARIASetCutPropertyViewModel()
        {
            Type = "VALVARIASetCutPropertyViewModel";
            TextStepTitle = VALVARIABasicScreensResource.TextSetCutPropertyStepTitle;
            WizardIntroduction = VALVARIABasicScreensResource.TextInstructionalForSetCutPropertyStep;
        }

        /// <summary>
        /// Cancel, while this step is current, closes the wizard.
        /// </summary>
        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            if (!String.Equals(e.CurrentStepVMType, Type))
            {
                return;
            }
            VALVARIAWizardViewModel wizardVM = Parent as VALVARIAWizardViewModel;
            if (e.ClickedButton == VALVARIAWizardButton.Cancel && wizardVM != null)
            {
                wizardVM.RaiseCloseWizard(e.ClickedButton);
            }
        }

        /// <summary>
        /// Builds both grids.
        /// </summary>
        public override void BuildData()
        {
            if (Children == null)
            {
                return;
            }
            foreach (IValvariaViewModel vm in Children)
            {
                vm.BuildData();
            }
        }

        /// <summary>
        /// The wizard's template container; null without a wizard.
        /// </summary>
        public override object GetDataObject()
        {
            if (Parent != null)
            {
                return Parent.GetDataObject();
            }
            return null;
        }
    }
}
