using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Base for assay report step view models. It exposes the wizard's shared template container,
    /// plus title and guidance text.
    /// </summary>
    public class VALVARIAAssayReportBaseViewModel:VALVARIAWizardWorkspaceBaseViewModel
    {
        private string _textStepTitle = string.Empty;
        private string _wizardIntroduction = string.Empty;
        private IValvariaCase _valvariaCase = null;

        public VALVARIAAssayReportBaseViewModel() { }

        /// <summary>
        /// Current Template Container
        /// </summary>
        public VALVARIAAssayReportContainer TemplateContainer
        {
            // Read from Parent on every access. Returns null without a Parent, or when the
            // parent's data object is not a VALVARIAAssayReportContainer.
            get
            {
                VALVARIAAssayReportContainer _templ = null;

                if (this.Parent != null)
                {
                    _templ = this.Parent.GetDataObject() as VALVARIAAssayReportContainer;

                }

                return _templ;
            }
        }
        /// <summary>
        /// Wizard Step Title
        /// </summary>
        public string TextStepTitle
        {
            get
            {
                return _textStepTitle;
            }
            set
            {
                _textStepTitle = value;
                base.OnPropertyChanged("TextStepTitle");
            }
        }

        /// <summary>
        /// Wizard Step Guidance
        /// </summary>
        public string WizardIntroduction
        {
            get
            {
                return _wizardIntroduction;
            }
            set
            {
                _wizardIntroduction = value;
                base.OnPropertyChanged("WizardIntroduction");
            }
        }

        public IValvariaCase ValvariaCase
        {
            // Never creates a case. When no document resolves, it returns the case from the last
            // successful read, which is null before any.
            get
            {
                IValvariaDocument valvariaDocument = UnityContainer.Resolve<IValvariaDocument>();
                if (valvariaDocument == null) { return _valvariaCase; }
                _valvariaCase = valvariaDocument.GetCurrentCase();
                return _valvariaCase;
            }
        }

        /// <summary>
        /// The text a grid shows for a property parameter in the case's units; the property name
        /// when it cannot be built.
        /// </summary>
        protected string GetPropertyDescription(VALVARIAPropertyParameter param)
        {
            try
            {
                return VALVARIAUtility.GetDescriptionStringFromParameter(param, ValvariaCase.CurrentUnits);
            }
            catch (System.Exception)
            {
                return param.PropertyName;
            }
        }

        /// <summary>
        /// Runs the commands, in order, on every step of the wizard (the children of this view
        /// model's grandparent); nothing without one.
        /// </summary>
        protected void RunCommandOnSteps(params string[] commandnames)
        {
            if (Parent == null || Parent.Parent == null || Parent.Parent.Children == null)
            {
                return;
            }
            foreach (IValvariaViewModel viewModel in Parent.Parent.Children)
            {
                foreach (string commandname in commandnames)
                {
                    viewModel.RunCommand(commandname, null);
                }
            }
        }
    }
}
