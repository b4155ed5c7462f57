/*
 * Drives the whole-crude step of an assay report wizard: the constructor sets the step's Type key,
 * title and introduction text. ButtonGroupClick reacts only to events tagged with that Type, and
 * only to Cancel, by asking the parent wizard to close. BuildData passes the build request down to
 * each child view model, and GetDataObject hands back the parent's data object, so the step holds
 * no data of its own.
 */
using System;

using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using System.Windows;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIASetWholeCrudeViewModel : VALVARIAAssayReportBaseViewModel
    {
        #region Constructor

        public VALVARIASetWholeCrudeViewModel()
        {
            // ButtonGroupClick compares this value with the event's CurrentStepVMType, so it must
            // match the name the wizard uses for this step.
            this.Type = "VALVARIASetWholeCrudeViewModel";
            TextStepTitle = VALVARIABasicScreensResource.TextSetWholeCrudeStepTitle;
            WizardIntroduction = VALVARIABasicScreensResource.TextInstructionalForWholeCrudeStep;
        }
        #endregion Constructor

        #region Public Method

        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            // The wizard raises button clicks to every step, so events for other steps are ignored
            // here.
            if (!String.Equals(e.CurrentStepVMType, Type))
                return;
            VALVARIAWizardViewModel wizardVM = Parent as VALVARIAWizardViewModel;
            // Only Cancel is handled; any other button leaves this step without effect.
            if (e.ClickedButton == VALVARIAWizardButton.Cancel)
            {
                if (wizardVM != null)
                {
                    wizardVM.RaiseCloseWizard(e.ClickedButton);
                }
            }
        }

        public override void BuildData()
        {
            if (Children.Count == 0)
                return;

            foreach (IValvariaViewModel vm in Children)
            {
                vm.BuildData();
            }
        }

        public override object GetDataObject()
        {
            if (Parent != null)
            {
                // Returns null when the step has no parent, which callers must tolerate.
                return Parent.GetDataObject();
            }
            return null;
        }
        #endregion Public Method
    }
}
