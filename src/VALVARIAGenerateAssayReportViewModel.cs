/*
 * Builds the assay report wizard and shows it as a modal window when RunCommand receives
 * "ShowWizard". A VALVARIAAssayReportContainer is prepared first. When AssayReportTemplate.json
 * sits beside the executing assembly, the container comes from that file; otherwise it is filled
 * from the current case. Six step methods then each create a view and view model, have Unity build
 * them up, hang the view model under the wizard view model, register a step builder, and append
 * the built step to one shared list. Navigation links are wired by matching each step's nav pane
 * text. The list then becomes wizardVM.Steps, its first entry becomes the current step, and the
 * window opens. CutItem and CutPropertyItem are plain property bags.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Plain data holder with settable properties and no validation; IVT and FVT are kept as
    /// strings, not numbers.
    /// </summary>
    public class CutItem
    {
        public string CutName { get; set; }
        public string IVT { get; set; }
        public string FVT { get; set; }
        public string Type { get; set; }
        public bool BuildIn { get; set; }
    }

    /// <summary>
    /// Links one property parameter to one cut, with a selection flag; nothing here keeps Cut or
    /// PropertyParameter non-null.
    /// </summary>
    public class CutPropertyItem
    {
        public VALVARIAPropertyParameter PropertyParameter { get; set; }
        public CutItem Cut { get; set; }
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// Opens the assay report wizard on "ShowWizard". All six steps share one
    /// VALVARIAAssayReportContainer, which is set as the wizard's data object.
    /// </summary>
    public class VALVARIAGenerateAssayReportViewModel:VALVARIAWizardWorkspaceBaseViewModel
    {
        #region Wizard Steps Title
        /// <summary>
        /// These localized titles serve twice: as each step's NavPaneTitle and as the key
        /// SetWizardNavigationRelationship matches against NavPaneItem.IndicatorText. Both uses
        /// read the same property, so a step is only found if its nav pane text equals that
        /// property.
        /// </summary>
        private string WizardHeaderText { get { return VALVARIABasicScreensResource.HeaderWzdAssayReport; } }
        private string WizardSelectAssay { get { return VALVARIABasicScreensResource.TextSelectAssayStepTitle; } }
        private string WizardSetGeneralInformation { get { return VALVARIABasicScreensResource.TextSetGeneralInformationStepTitle; } }
        private string WizardSetWholeCrude { get { return VALVARIABasicScreensResource.TextSetWholeCrudeStepTitle; } }
        private string WizardSetCutProperty { get { return VALVARIABasicScreensResource.TextSetCutPropertyStepTitle; } }
        private string WizardDefineCutPropertyMap { get { return VALVARIABasicScreensResource.TextDefineCutPropertyMapStepTitle; } }
        private string WizardGenerateReport { get { return VALVARIABasicScreensResource.TextGenerateAssayReport; } }
        #endregion

        public VALVARIAGenerateAssayReportViewModel() { }

        /// <summary>
        /// Only "ShowWizard" does anything; a null or empty name returns at once, and any other
        /// name falls to the default branch and is ignored.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname)) { return; }

            switch (commandname)
            {
                case "ShowWizard":
                    {
                        // A new window and a new container are built on every "ShowWizard", so
                        // nothing entered in an earlier run carries over.
                        VALVARIAWizardWindow wizard = new VALVARIAWizardWindow();
                        wizard.Background = new SolidColorBrush(Colors.Black);
                        wizard.Owner = Application.Current.MainWindow;

                        // The named registration must resolve to a VALVARIAWizardViewModel. The
                        // "as" cast gives null otherwise, and the next line would then throw.
                        VALVARIAWizardViewModel wizardVM = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAWizardViewModel") as VALVARIAWizardViewModel;
                        wizardVM.HeaderText = this.WizardHeaderText;
                        wizardVM.HelpId = "547";

                        VALVARIAAssayReportContainer cont = new VALVARIAAssayReportContainer();
                        //read json file
                        string path = Assembly.GetExecutingAssembly().Location;
                        string directory = Path.GetDirectoryName(path);
                        string filepath = string.Format("{0}\\AssayReportTemplate.json",directory);
                        // A missing template is not an error: the user sees an information message
                        // and the wizard still opens, with a container built from the current
                        // case.
                        if (!File.Exists(filepath))
                        {
                            MessageBox.Show(VALVARIABasicScreensResource.Message_AssayReportTempalteMissing, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                            cont = new VALVARIAAssayReportContainer();
                            // The ValvariaCase getter below may create a new case when none is
                            // current; it can also return null if no document resolves or creation
                            // fails.
                            cont.FillNewTemplateContainer(this.ValvariaCase, cont);
                        }
                        else
                        {
                            // The container is passed by ref, so this call may replace cont with a
                            // different instance; everything after this line must use the final
                            // cont.
                            cont.GetFinalProperTemplateContainer(this.ValvariaCase,ref cont, filepath, this._container, filepath, false);
                        }
                        List<VALVARIAWizardStep> wizardSteps = new List<VALVARIAWizardStep>();

                        // The data object is set before any step is created, so the container
                        // chosen above, including a ref-replaced one, is what each step view model
                        // parented directly under wizardVM reaches through its Parent.
                        wizardVM.SetDataObject(cont);

                        // Call order fixes the order of wizardVM.Steps, and with it which step
                        // opens first at the CurrentStep line.
                        this.AddWizardSelectAssayStep(wizardVM, wizardSteps);
                        this.AddWizardSetGeneralInfoStep(wizardVM, wizardSteps);
                        this.AddWizardSetWholeCrudeStep(wizardVM, wizardSteps);
                        this.AddWizardSetCutProperty(wizardVM, wizardSteps, cont);
                        this.AddWizardDefineCutPropertyMap(wizardVM, wizardSteps);
                        this.AddWizardGenerateReport(wizardVM, wizardSteps);
                        // This must run after all six steps are added, because it finds each step
                        // in the list by its title.
                        this.SetWizardNavigationRelationship(wizardSteps);

                        wizardVM.Steps = wizardSteps;
                        // First() throws on an empty list; that cannot happen here, because all
                        // six add methods run unconditionally above.
                        wizardVM.CurrentStep = wizardVM.Steps.First();

                        wizard.ViewModel = wizardVM;

                        wizard.MinHeight = 615;
                        wizard.MinWidth = 980;
                        wizard.Title = this.WizardHeaderText;
                        wizard.Owner = Application.Current.MainWindow;

                        // ShowDialog blocks until the wizard closes; because Owner is the main
                        // window, the dialog stays tied to that window.
                        wizard.ShowDialog();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Set wizard step navigation relationship: which step can be navigated after this step
        /// </summary>
        private void SetWizardNavigationRelationship(List<VALVARIAWizardStep> steps)
        {
            // With a null or empty list there is nothing to link, so no step's ActiveSteps is
            // changed.
            if (steps == null || steps.Count == 0) { return; }

            //WizardStep
            VALVARIAWizardStep wzdSelectAssay = steps.FirstOrDefault(s => { if (s.NavPaneItem != null && s.NavPaneItem.IndicatorText == this.WizardSelectAssay) { return true; } else { return false; } });
            // Each lookup returns the first step whose nav pane item exists and whose
            // IndicatorText equals the title. A step without a nav pane item, or with other text,
            // yields null.
            VALVARIAWizardStep wzdSetGeneralInformation = steps.FirstOrDefault(s => { if (s.NavPaneItem != null && s.NavPaneItem.IndicatorText == this.WizardSetGeneralInformation) { return true; } else { return false; } });
            VALVARIAWizardStep wzdSetWholeCrude = steps.FirstOrDefault(s => { if (s.NavPaneItem != null && s.NavPaneItem.IndicatorText == this.WizardSetWholeCrude) { return true; } else { return false; } });
            VALVARIAWizardStep wzdSetCutProperty = steps.FirstOrDefault(s => { if (s.NavPaneItem != null && s.NavPaneItem.IndicatorText == this.WizardSetCutProperty) { return true; } else { return false; } });
            VALVARIAWizardStep wzdDefineCutPropertyMap = steps.FirstOrDefault(s => { if (s.NavPaneItem != null && s.NavPaneItem.IndicatorText == this.WizardDefineCutPropertyMap) { return true; } else { return false; } });
            VALVARIAWizardStep wzdGenerateReport = steps.FirstOrDefault(s => { if (s.NavPaneItem != null && s.NavPaneItem.IndicatorText == this.WizardGenerateReport) { return true; } else { return false; } });

            // Every step gets a list of the other five steps, so any step may jump straight to any
            // other; for example, from Select Assay the targets are the five later steps. A step
            // that was not found still appears as a null entry in the other lists.
            List<VALVARIAWizardStep> activeStepsWhenSelectAssay = new List<VALVARIAWizardStep>()
            {
                wzdSetGeneralInformation,
                wzdSetWholeCrude,
                wzdSetCutProperty,
                wzdDefineCutPropertyMap,
                wzdGenerateReport,
            };
            // The assignment is skipped when the step was not found, so a missing step never
            // throws here.
            if (wzdSelectAssay != null) { wzdSelectAssay.ActiveSteps = activeStepsWhenSelectAssay; }

            List<VALVARIAWizardStep> activeStepsWhenSetGeneralInformation = new List<VALVARIAWizardStep>()
            {
                wzdSelectAssay,
                wzdSetWholeCrude,
                wzdSetCutProperty,
                wzdDefineCutPropertyMap,
                wzdGenerateReport,
            };
            if (wzdSetGeneralInformation != null)
            { wzdSetGeneralInformation.ActiveSteps = activeStepsWhenSetGeneralInformation; }

            List<VALVARIAWizardStep> activeStepsWhenSetWholeCrude = new List<VALVARIAWizardStep>()
            {
                wzdSelectAssay,
                    wzdSetGeneralInformation,
                wzdSetCutProperty,
                wzdDefineCutPropertyMap,
                wzdGenerateReport,
            };
            if (wzdSetWholeCrude != null)
            {
                wzdSetWholeCrude.ActiveSteps = activeStepsWhenSetWholeCrude;
            }

            List<VALVARIAWizardStep> activeStepsWhenSetCutProperty = new List<VALVARIAWizardStep>()
            {
                wzdSelectAssay,
                    wzdSetGeneralInformation,
                wzdSetWholeCrude,
                wzdDefineCutPropertyMap,
                wzdGenerateReport,
            };
            if (wzdSetCutProperty != null)
            { wzdSetCutProperty.ActiveSteps = activeStepsWhenSetCutProperty; }

            List<VALVARIAWizardStep> activeStepsWhenDefineCutPropertyMap = new List<VALVARIAWizardStep>()
            {
                wzdSelectAssay,
                    wzdSetGeneralInformation,
                wzdSetWholeCrude,
                wzdSetCutProperty,
                wzdGenerateReport,
            };
            if (wzdDefineCutPropertyMap != null) { wzdDefineCutPropertyMap.ActiveSteps = activeStepsWhenDefineCutPropertyMap; }

            // The last step lists all five earlier steps, so the user can return from the report
            // step to any of them.
            List<VALVARIAWizardStep> activeStepsWhenGenerateReport = new List<VALVARIAWizardStep>()
            {
                wzdSelectAssay,
                wzdSetGeneralInformation,
                wzdSetWholeCrude,
                wzdSetCutProperty,
                wzdDefineCutPropertyMap,
            };
            if (wzdGenerateReport != null) { wzdGenerateReport.ActiveSteps = activeStepsWhenGenerateReport; }
        }

        #region Add Wizard Steps
        /// <summary>
        /// Add the Select Assay Wizard step
        /// </summary>
        private void AddWizardSelectAssayStep(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps)
        {
            // Every step uses the same WizardTriangle image; only the title tells the steps apart.
            string navPaneTitle = WizardSelectAssay;
            ImageSource navPaneItemImage = ImageResources.WizardTriangle;
            VALVARIASelectAssayControl view = new VALVARIASelectAssayControl();
            // Unity's BuildUp injects dependencies into an instance that was created with new,
            // instead of resolving a fresh one.
            UnityContainer.BuildUp(view);

            //Select Assay ViewModel
            VALVARIASelectAssayViewModel viewModel = new VALVARIASelectAssayViewModel();
            UnityContainer.BuildUp(viewModel);

            var valvariaDoc = UnityContainer.Resolve<IValvariaDocument>();

            // Parenting happens before the view receives its view model and before the step is
            // registered, so the view model already has wizardVM and its data object as Parent.
            this.SetWizardParentChildrenRelationship(wizardVM, viewModel);
            // resolve view's data context
            view.ViewModel = viewModel;

            //Add Wizard Step
            VALVARIAWizardStepBuilder stepBuilder = new VALVARIAWizardStepBuilder
            {
                UnityContainer = this.UnityContainer,
                EventAggregator = this.EventAggregator,

                StepName = navPaneTitle,
                NavPaneItemImage = navPaneItemImage,
                NavPaneTitle = navPaneTitle,
                WorkspaceCtrl = view,
                WorkspaceVm = viewModel,
                VisiableButton = VALVARIAWizardButton.Next |
                                 VALVARIAWizardButton.Save,
                EnabledButton = VALVARIAWizardButton.Next |
                                 VALVARIAWizardButton.Save
            };

            // The step is registered with the wizard view model first; the built step is then also
            // kept in the local list, which the navigation wiring and wizardVM.Steps use.
            wizardVM.AddWizardStep(stepBuilder);

            steps.Add(stepBuilder.GetWizardStep());
        }

        /// <summary>
        /// Follows the same create, build up, parent and register pattern as the first step, adding
        /// Back because a step precedes it.
        /// </summary>
        private void AddWizardSetGeneralInfoStep(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps)
        {
            string navPaneTitle = WizardSetGeneralInformation;
            ImageSource navPaneImage = ImageResources.WizardTriangle;
            VALVARIAWizardNavPaneItem navPaneItem = new VALVARIAWizardNavPaneItem(navPaneImage, navPaneTitle);

            VALVARIASetGeneralInfoControl view = new VALVARIASetGeneralInfoControl();
            UnityContainer.BuildUp(view);

            VALVARIASetGeneralInfoViewModel viewModel = new VALVARIASetGeneralInfoViewModel();
            UnityContainer.BuildUp(viewModel);

            this.SetWizardParentChildrenRelationship(wizardVM, viewModel);

            // resolve view's data context
            view.ViewModel = viewModel;

            //Add Wizard Step
            VALVARIAWizardStepBuilder stepBuilder = new VALVARIAWizardStepBuilder
            {
                UnityContainer = this.UnityContainer,
                EventAggregator = this.EventAggregator,

                StepName = navPaneTitle,
                NavPaneItemImage = navPaneImage,
                NavPaneTitle = navPaneTitle,
                WorkspaceCtrl = view,
                WorkspaceVm = viewModel,
                VisiableButton = VALVARIAWizardButton.Next |
                                 VALVARIAWizardButton.Back |
                                 VALVARIAWizardButton.Save,
                EnabledButton = VALVARIAWizardButton.Next |
                                VALVARIAWizardButton.Back |
                                VALVARIAWizardButton.Save
            };

            wizardVM.AddWizardStep(stepBuilder);

            steps.Add(stepBuilder.GetWizardStep());
        }

        /// <summary>
        /// This step owns two nested view models besides its own, forming a two-level tree under
        /// the wizard.
        /// </summary>
        private void AddWizardSetWholeCrudeStep(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps)
        {
            string navPaneTitle = WizardSetWholeCrude;
            ImageSource navPaneImage = ImageResources.WizardTriangle;
            VALVARIAWizardNavPaneItem navPaneItem = new VALVARIAWizardNavPaneItem(navPaneImage, navPaneTitle);

            VALVARIASetWholeCrudeControl view = new VALVARIASetWholeCrudeControl();
            UnityContainer.BuildUp(view);

            VALVARIASetWholeCrudeViewModel viewModel = new VALVARIASetWholeCrudeViewModel();
            UnityContainer.BuildUp(viewModel);

            VALVARIAPureComponentDefineViewModel pureDefineVM = new VALVARIAPureComponentDefineViewModel();
            UnityContainer.BuildUp(pureDefineVM);

            VALVARIAWholeCrudePropertyDefineViewModel propertyDefineVM = new VALVARIAWholeCrudePropertyDefineViewModel();
            UnityContainer.BuildUp(propertyDefineVM);

            // The nested models hang under the step's view model, not under wizardVM. This makes
            // wizardVM their grandparent, which is where RunCommandOnSteps looks for the list of
            // steps.
            this.SetWizardParentChildrenRelationship(viewModel, pureDefineVM);
            this.SetWizardParentChildrenRelationship(viewModel, propertyDefineVM);
            // The step view model is attached to wizardVM last, after its own children are in
            // place.
            this.SetWizardParentChildrenRelationship(wizardVM, viewModel);

            // resolve view's data context
            view.ViewModel = viewModel;

            //Add Wizard Step
            VALVARIAWizardStepBuilder stepBuilder = new VALVARIAWizardStepBuilder
            {
                UnityContainer = this.UnityContainer,
                EventAggregator = this.EventAggregator,

                StepName = navPaneTitle,
                NavPaneItemImage = navPaneImage,
                NavPaneTitle = navPaneTitle,
                WorkspaceCtrl = view,
                WorkspaceVm = viewModel,
                VisiableButton = VALVARIAWizardButton.Next |
                                 VALVARIAWizardButton.Back |
                                 VALVARIAWizardButton.Save,
                EnabledButton = VALVARIAWizardButton.Next |
                                VALVARIAWizardButton.Back |
                                VALVARIAWizardButton.Save
            };

            wizardVM.AddWizardStep(stepBuilder);

            steps.Add(stepBuilder.GetWizardStep());
        }

        /// <summary>
        /// The template container is passed in, but the step still gets its data through the
        /// wizard's data object set earlier.
        /// </summary>
        private void AddWizardSetCutProperty(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps, VALVARIAAssayReportContainer templatecontainer)
        {
            string navPaneTitle = WizardSetCutProperty;
            ImageSource navPaneImage = ImageResources.WizardTriangle;
            VALVARIAWizardNavPaneItem navPaneItem = new VALVARIAWizardNavPaneItem(navPaneImage, navPaneTitle);

            VALVARIASetCutPropertyControl view = new VALVARIASetCutPropertyControl();
            UnityContainer.BuildUp(view);

            VALVARIASetCutPropertyViewModel viewModel = new VALVARIASetCutPropertyViewModel();
            UnityContainer.BuildUp(viewModel);

            VALVARIACutDefineViewModel cutDefineVM = new VALVARIACutDefineViewModel();
            UnityContainer.BuildUp(cutDefineVM);

            VALVARIAPropertyDefineViewModel propertyDefineVM = new VALVARIAPropertyDefineViewModel();
            UnityContainer.BuildUp(propertyDefineVM);

            // As in the whole crude step, the cut and property definition models become children
            // of the step's view model, two levels below wizardVM.
            this.SetWizardParentChildrenRelationship(viewModel, cutDefineVM);
            this.SetWizardParentChildrenRelationship(viewModel, propertyDefineVM);
            this.SetWizardParentChildrenRelationship(wizardVM, viewModel);

            // resolve view's data context
            view.ViewModel = viewModel;

            //Add Wizard Step
            VALVARIAWizardStepBuilder stepBuilder = new VALVARIAWizardStepBuilder
            {
                UnityContainer = this.UnityContainer,
                EventAggregator = this.EventAggregator,

                StepName = navPaneTitle,
                NavPaneItemImage = navPaneImage,
                NavPaneTitle = navPaneTitle,
                WorkspaceCtrl = view,
                WorkspaceVm = viewModel,
                VisiableButton = VALVARIAWizardButton.Next |
                                 VALVARIAWizardButton.Back |
                                 VALVARIAWizardButton.Save,
                EnabledButton = VALVARIAWizardButton.Next |
                                VALVARIAWizardButton.Back |
                                VALVARIAWizardButton.Save
            };

            wizardVM.AddWizardStep(stepBuilder);

            steps.Add(stepBuilder.GetWizardStep());
        }

        /// <summary>
        /// A single view model hung directly under wizardVM, with Next, Back and Save like the
        /// middle steps.
        /// </summary>
        private void AddWizardDefineCutPropertyMap(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps)
        {
            string navPaneTitle = WizardDefineCutPropertyMap;
            ImageSource navPaneImage = ImageResources.WizardTriangle;
            VALVARIAWizardNavPaneItem navPaneItem = new VALVARIAWizardNavPaneItem(navPaneImage, navPaneTitle);

            VALVARIADefineCutPropertyMapControl view = new VALVARIADefineCutPropertyMapControl();
            UnityContainer.BuildUp(view);

            VALVARIADefineCutPropertyMapViewModel viewModel = new VALVARIADefineCutPropertyMapViewModel();
            UnityContainer.BuildUp(viewModel);

            this.SetWizardParentChildrenRelationship(wizardVM, viewModel);

            // resolve view's data context
            view.ViewModel = viewModel;

            //Add Wizard Step
            VALVARIAWizardStepBuilder stepBuilder = new VALVARIAWizardStepBuilder
            {
                UnityContainer = this.UnityContainer,
                EventAggregator = this.EventAggregator,

                StepName = navPaneTitle,
                NavPaneItemImage = navPaneImage,
                NavPaneTitle = navPaneTitle,
                WorkspaceCtrl = view,
                WorkspaceVm = viewModel,
                VisiableButton = VALVARIAWizardButton.Next |
                                 VALVARIAWizardButton.Back |
                                 VALVARIAWizardButton.Save,
                EnabledButton = VALVARIAWizardButton.Next |
                                VALVARIAWizardButton.Back |
                                VALVARIAWizardButton.Save
            };

            wizardVM.AddWizardStep(stepBuilder);

            steps.Add(stepBuilder.GetWizardStep());
        }

        /// <summary>
        /// The final step shows only Back and Generate; Next and Save are left out.
        /// </summary>
        private void AddWizardGenerateReport(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps)
        {
            string navPaneTitle = WizardGenerateReport;
            ImageSource navPaneImage = ImageResources.WizardTriangle;
            VALVARIAWizardNavPaneItem navPaneItem = new VALVARIAWizardNavPaneItem(navPaneImage, navPaneTitle);

            VALVARIAGenerateReportControl view = new VALVARIAGenerateReportControl();
            UnityContainer.BuildUp(view);

            VALVARIAGenerateReportViewModel viewModel = new VALVARIAGenerateReportViewModel();
            UnityContainer.BuildUp(viewModel);

            var valvariaDoc = UnityContainer.Resolve<IValvariaDocument>();

            this.SetWizardParentChildrenRelationship(wizardVM, viewModel);
            // resolve view's data context
            view.ViewModel = viewModel;

            //Add Wizard Step
            VALVARIAWizardStepBuilder stepBuilder = new VALVARIAWizardStepBuilder
            {
                UnityContainer = this.UnityContainer,
                EventAggregator = this.EventAggregator,

                StepName = navPaneTitle,
                NavPaneItemImage = navPaneImage,
                NavPaneTitle = navPaneTitle,
                WorkspaceCtrl = view,
                WorkspaceVm = viewModel,
                VisiableButton = VALVARIAWizardButton.Back |
                                 VALVARIAWizardButton.Generate,
                EnabledButton = VALVARIAWizardButton.Back |
                                 VALVARIAWizardButton.Generate
            };

            wizardVM.AddWizardStep(stepBuilder);

            steps.Add(stepBuilder.GetWizardStep());
        }

        /// <summary>
        /// Sets the step's Parent and adds it to the parent's Children. A null step is ignored,
        /// while wizardVM must not be null.
        /// </summary>
        private void SetWizardParentChildrenRelationship(IValvariaViewModel wizardVM, IValvariaViewModel stepVM)
        {
            if (stepVM == null) { return; }

            stepVM.Parent = wizardVM;

            // Children is created lazily, on the first child added to this parent.
            if (wizardVM.Children == null)
            {
                wizardVM.Children = new System.Collections.ObjectModel.ObservableCollection<IValvariaViewModel>();
            }

            // The Contains check keeps a repeated call from adding the same child twice, but
            // Parent is still reassigned on every call.
            if (!wizardVM.Children.Contains(stepVM))
            {
                wizardVM.Children.Add(stepVM);
            }
        }

        #endregion

        /// <summary>
        /// Unlike a plain lookup, this getter creates a new case when the document has none
        /// current. It returns null when no document resolves or creation fails.
        /// </summary>
        private IValvariaCase ValvariaCase
        {
            get
            {
                IValvariaCase valvariaCase = null;
                IValvariaDocument valvariaDocument = UnityContainer.Resolve<IValvariaDocument>();
                if (valvariaDocument != null)
                {
                    valvariaCase = valvariaDocument.GetCurrentCase();

                    if (valvariaCase == null)
                    {
                        // CreateNewCase is given an empty name; the current case is read again
                        // only when it reports success.
                        if (valvariaDocument.CreateNewCase(string.Empty))
                        {
                            valvariaCase = valvariaDocument.GetCurrentCase();
                        }
                    }
                }

                return valvariaCase;
            }
        }
    }
}
