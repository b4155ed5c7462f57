/*
 * Opens an assay-export wizard when RunCommand receives "ShowWizard". Assays read from raw CSV are
 * filtered out first, with a warning and no wizard if none remain. Otherwise a modal wizard gets
 * four steps in a fixed order: select assays, map components, map fixed properties, export files.
 * Each Add method builds a control and view model, lets the Unity container build them up, parents
 * the view model to the wizard, and registers a step builder. The steps are then linked by header
 * text. The filtered dictionary becomes the wizard's data object, which step view models read back
 * through Parent.GetDataObject.
 */
namespace BelneLia.TorroRex.BasicScreens
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;

  using BelneLia.TorroRex.Infrastructure;
  using BelneLia.TorroRex.Localization;
  using BelneLia.TorroRex.UI.Infrastructure;
  using BelneLia.TorroRex.Utility;

  using Microsoft.Practices.Unity;

  public class VALVARIAGeneratePIMSCSVFileViewModel : VALVARIAWizardWorkspaceBaseViewModel
  {
    public VALVARIAGeneratePIMSCSVFileViewModel()
      : base()
    {
    }

    /// <summary>
    /// The header strings serve both as each step's name and title and as the keys
    /// SetWizardNavigationRelationship matches against NavPaneItem.IndicatorText, so changing one
    /// resource string affects both.
    /// </summary>
    private string TextSelectAssaysHeader
    {
      get
      {
        return VALVARIABasicScreensResource.TextSelectAssaysStepHeader;
      }
    }

    private string TextMapComponentsHeader
    {
      get
      {
        return VALVARIABasicScreensResource.TextMapComponentsHeader;
      }
    }

    private string TextMapFixedPropertiesHeader
    {
      get
      {
        return VALVARIABasicScreensResource.TextMapPropertiesHeader;
      }
    }

    private string TextExportFilesHeader
    {
      get
      {
        return VALVARIABasicScreensResource.TextSelectFileLocationHeader;
      }
    }

    private string TextWizardHeader
    {
      get
      {
        return VALVARIABasicScreensResource.TextGeneratePIMSCSVFileWizardHeader;
      }
    }

    #region Command of export assay to PIMS CSV file
    /// <summary>
    /// Only "ShowWizard" is handled; any other command name falls through the switch and does
    /// nothing.
    /// </summary>
    public override void RunCommand(string commandname, object args)
    {
      switch (commandname)
      {
        case "ShowWizard":
          ////////Create and Show Wizard
          Dictionary<string, bool> exportedCSVAssaysArg = new Dictionary<string, bool>();
          // args is expected to map assay names to their tick state.
          Dictionary<string, bool> assayCheckDic = args as Dictionary<string, bool>;
          // Each name is looked up in the current case, and only assays not read from raw CSV are
          // kept with their tick. For example, {A: true (raw CSV), B: false, C: true} becomes {B:
          // false, C: true}.
          foreach (KeyValuePair<string, bool> sp in assayCheckDic)
          {
            IValvariaAssay valvariaAssay = this.ValvariaCase.FindAssay(sp.Key);
            if (!valvariaAssay.IsFromRawCSV())
            {
              exportedCSVAssaysArg.Add(sp.Key, sp.Value);
            }
          }

          // When every assay was filtered out, the user sees a warning and the wizard is not
          // built.
          if (null == exportedCSVAssaysArg || exportedCSVAssaysArg.Count == 0)
          {
            MessageBox.Show(
              VALVARIABasicScreensResource.MsgWarningOfExportAssaysToCSV,
              VALVARIAShellResource.Shell_ProductName);
            break;
          }

          VALVARIAWizardWindow wizardWindow = new VALVARIAWizardWindow();
          wizardWindow.Background = new SolidColorBrush(Colors.Black);
          wizardWindow.Owner = Application.Current.MainWindow;

          // The container must have a registration named "VALVARIAWizardViewModel" whose instance is
          // an VALVARIAWizardViewModel. Otherwise the cast yields null and the next line throws.
          VALVARIAWizardViewModel wizardVM = this.UnityContainer.Resolve<IValvariaViewModel>("VALVARIAWizardViewModel") as VALVARIAWizardViewModel;
          wizardVM.HeaderText = this.TextWizardHeader;

          List<VALVARIAWizardStep> steps = new List<VALVARIAWizardStep>();
          // Set before the steps exist; the base view model's WizardAssays and CheckedAssayNames
          // return this filtered dictionary through the step's Parent.
          wizardVM.SetDataObject(exportedCSVAssaysArg);
          ////Select Assays Step
          this.AddWizardSelectAssaysStep(wizardVM, steps, exportedCSVAssaysArg);
          ////Map Component Step
          this.AddWizardMapComponentsStep(wizardVM, steps);
          ////Map Property Step
          this.AddWizardMapFixedPropertiesStep(wizardVM, steps);
          ////Export Files Step
          this.AddWizardExportFilesStep(wizardVM, steps);


          // Runs after all four Add calls, because it finds the steps by searching this list.
          this.SetWizardNavigationRelationship(steps, exportedCSVAssaysArg);
          wizardVM.Steps = steps;
          // Each Add call always appends one step, so the list holds four entries and First has
          // something to return.
          wizardVM.CurrentStep = wizardVM.Steps.First<VALVARIAWizardStep>();

          wizardWindow.ViewModel = wizardVM;
          wizardWindow.MinHeight = 615;
          wizardWindow.MinWidth = 980;
          wizardWindow.Title = this.TextWizardHeader;
          wizardWindow.Owner = Application.Current.MainWindow;

          // ShowDialog blocks RunCommand until the wizard window closes.
          wizardWindow.ShowDialog();
          break;
      }
    }
    #endregion

    #region MapFixedProperties Step
    /// <summary>
    /// The fixed-properties mapping step shows and enables Next, Previous and Import.
    /// </summary>
    private void AddWizardMapFixedPropertiesStep(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps)
    {
      ImageSource mapPropertiesImage = ImageResources.WizardTriangle;
      VALVARIAMapFixedPropertiesForPIMSControl mapPropPIMSCtrl = new VALVARIAMapFixedPropertiesForPIMSControl();
      // BuildUp injects container dependencies into an object that was created with new rather
      // than resolved.
      this.UnityContainer.BuildUp(mapPropPIMSCtrl);

      VALVARIAMapFixedPropertiesForPIMSViewModel mapPropPIMSVM = new VALVARIAMapFixedPropertiesForPIMSViewModel();
      this.UnityContainer.BuildUp(mapPropPIMSVM);
      IValvariaDocument document = this.UnityContainer.Resolve<IValvariaDocument>();
      // Must run before the step is used, since the step view model reaches the wizard's data
      // object only through Parent.
      this.SetWizardParentChildrenRelationship(wizardVM, mapPropPIMSVM);

      mapPropPIMSCtrl.ViewModel = mapPropPIMSVM;
      VALVARIAWizardStepBuilder mapPropPIMSStepBuilder = new VALVARIAWizardStepBuilder
      {
        UnityContainer = this.UnityContainer,
        EventAggregator = this.EventAggregator,
        StepName = this.TextMapFixedPropertiesHeader,
        NavPaneItemImage = mapPropertiesImage,
        NavPaneTitle = this.TextMapFixedPropertiesHeader,
        WorkspaceCtrl = mapPropPIMSCtrl,
        WorkspaceVm = mapPropPIMSVM,
        VisiableButton = VALVARIAWizardButton.Next | VALVARIAWizardButton.Previous | VALVARIAWizardButton.Import,
        EnabledButton = VALVARIAWizardButton.Next | VALVARIAWizardButton.Previous | VALVARIAWizardButton.Import
      };
      wizardVM.AddWizardStep(mapPropPIMSStepBuilder);
      steps.Add(mapPropPIMSStepBuilder.GetWizardStep());
    }
    #endregion

    #region ExportFiles Step
    /// <summary>
    /// As the last step it has no Next; only Export and Previous are shown and enabled.
    /// </summary>
    private void AddWizardExportFilesStep(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps)
    {
      ImageSource exportFilesImage = ImageResources.WizardTriangle;
      VALVARIAExportFilesForPIMSControl expFilesCtrl = new VALVARIAExportFilesForPIMSControl();
      this.UnityContainer.BuildUp(expFilesCtrl);

      VALVARIAExportFilesForPIMSViewModel expFilesVM = new VALVARIAExportFilesForPIMSViewModel();
      this.UnityContainer.BuildUp(expFilesVM);
      IValvariaDocument document = this.UnityContainer.Resolve<IValvariaDocument>();
      this.SetWizardParentChildrenRelationship(wizardVM, expFilesVM);

      expFilesCtrl.ViewModel = expFilesVM;
      VALVARIAWizardStepBuilder expFilesStepBuilder = new VALVARIAWizardStepBuilder
      {
        UnityContainer = this.UnityContainer,
        EventAggregator = this.EventAggregator,
        StepName = this.TextExportFilesHeader,
        NavPaneItemImage = exportFilesImage,
        NavPaneTitle = this.TextExportFilesHeader,
        WorkspaceCtrl = expFilesCtrl,
        WorkspaceVm = expFilesVM,
        VisiableButton = VALVARIAWizardButton.Export | VALVARIAWizardButton.Previous,
        EnabledButton = VALVARIAWizardButton.Export | VALVARIAWizardButton.Previous
      };
      wizardVM.AddWizardStep(expFilesStepBuilder);
      steps.Add(expFilesStepBuilder.GetWizardStep());
    }
    #endregion

    #region Navigation between Step
    /// <summary>
    /// Gives each of the four steps an ActiveSteps list holding the other three. Steps are
    /// identified by comparing NavPaneItem.IndicatorText with the header strings. Steps without a
    /// NavPaneItem are skipped, and a header with no match leaves that variable null.
    /// </summary>
    private void SetWizardNavigationRelationship(List<VALVARIAWizardStep> steps, Dictionary<string, bool> assayCheckDic)
    {
      if (null == steps || steps.Count == 0)
      {
        return;
      }

      // FirstOrDefault takes the first step whose indicator text equals the header, so two steps
      // with the same header resolve to the earlier one.
      VALVARIAWizardStep selectAssaysStep = steps.FirstOrDefault(s => (null != s.NavPaneItem && s.NavPaneItem.IndicatorText == this.TextSelectAssaysHeader) ? true : false);
      VALVARIAWizardStep mapCompStep = steps.FirstOrDefault(s => (null != s.NavPaneItem && s.NavPaneItem.IndicatorText == this.TextMapComponentsHeader) ? true : false);
      VALVARIAWizardStep expFilesStep = steps.FirstOrDefault(s => (null != s.NavPaneItem && s.NavPaneItem.IndicatorText == this.TextExportFilesHeader) ? true : false);
      VALVARIAWizardStep mapPropStep = steps.FirstOrDefault(s => (null != s.NavPaneItem && s.NavPaneItem.IndicatorText == this.TextMapFixedPropertiesHeader) ? true : false);

      List<VALVARIAWizardStep> selectAssaysStepActives = new List<VALVARIAWizardStep>() { mapCompStep, expFilesStep, mapPropStep };
      if (null != selectAssaysStep)
      {
        selectAssaysStep.ActiveSteps = selectAssaysStepActives;
      }

      List<VALVARIAWizardStep> mapCompStepActives = new List<VALVARIAWizardStep>() { selectAssaysStep, expFilesStep, mapPropStep };
      if (null != mapCompStep)
      {
        mapCompStep.ActiveSteps = mapCompStepActives;
      }

      List<VALVARIAWizardStep> mapPropStepActives = new List<VALVARIAWizardStep>() { selectAssaysStep, mapCompStep, expFilesStep };
      if (null != mapPropStep)
      {
        mapPropStep.ActiveSteps = mapPropStepActives;
      }

      List<VALVARIAWizardStep> expStepActives = new List<VALVARIAWizardStep>() { selectAssaysStep, mapCompStep, mapPropStep };
      if (null != expFilesStep)
      {
        expFilesStep.ActiveSteps = expStepActives;
      }

      // If no assay is ticked, the select-assays step's nav pane is disabled. This matches the
      // disabled Next button set in AddWizardSelectAssaysStep.
      if (!assayCheckDic.Values.Contains(true))
      {
        selectAssaysStep.IsNavPanEnabled = false;
      }
    }
    #endregion

    #region SelectAssays Step
    /// <summary>
    /// The first step shows only Next, and whether Next is enabled depends on the ticks in source.
    /// </summary>
    private void AddWizardSelectAssaysStep(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps, Dictionary<string, bool> source)
    {
      ImageSource selectAssaysImage = ImageResources.WizardTriangle;
      VALVARIASelectAssaysForPIMSControl selectAssaysPIMSCtrl = new VALVARIASelectAssaysForPIMSControl();
      this.UnityContainer.BuildUp(selectAssaysPIMSCtrl);

      VALVARIASelectAssaysForPIMSViewModel selectAssaysPIMSVM = new VALVARIASelectAssaysForPIMSViewModel();
      this.UnityContainer.BuildUp(selectAssaysPIMSVM);
      IValvariaDocument document = this.UnityContainer.Resolve<IValvariaDocument>();
      this.SetWizardParentChildrenRelationship(wizardVM, selectAssaysPIMSVM);

      selectAssaysPIMSCtrl.ViewModel = selectAssaysPIMSVM;
      VALVARIAWizardStepBuilder selectAssaysPIMSStepBuilder = new VALVARIAWizardStepBuilder
      {
        UnityContainer = this.UnityContainer,
        EventAggregator = this.EventAggregator,
        StepName = this.TextSelectAssaysHeader,
        NavPaneItemImage = selectAssaysImage,
        NavPaneTitle = this.TextSelectAssaysHeader,
        WorkspaceCtrl = selectAssaysPIMSCtrl,
        WorkspaceVm = selectAssaysPIMSVM,
        VisiableButton = VALVARIAWizardButton.Next
      };
      // For example, {B: false, C: false} gives _NoButton, so the user cannot advance, while {B:
      // false, C: true} enables Next.
      if (!source.Values.Contains(true))
      {
        selectAssaysPIMSStepBuilder.EnabledButton = VALVARIAWizardButton._NoButton;
      }
      else
      {
        selectAssaysPIMSStepBuilder.EnabledButton = VALVARIAWizardButton.Next;
      }

      wizardVM.AddWizardStep(selectAssaysPIMSStepBuilder);
      steps.Add(selectAssaysPIMSStepBuilder.GetWizardStep());
    }
    #endregion

    #region MapComponent Step
    private void AddWizardMapComponentsStep(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps)
    {
      ImageSource mapComponentImage = ImageResources.WizardTriangle;
      VALVARIAMapComponentsForPIMSControl mapCompPIMSCtrl = new VALVARIAMapComponentsForPIMSControl();
      this.UnityContainer.BuildUp(mapCompPIMSCtrl);

      VALVARIAMapComponentsForPIMSViewModel mapCompPIMSVM = new VALVARIAMapComponentsForPIMSViewModel();
      this.UnityContainer.BuildUp(mapCompPIMSVM);
      IValvariaDocument document = this.UnityContainer.Resolve<IValvariaDocument>();
      this.SetWizardParentChildrenRelationship(wizardVM, mapCompPIMSVM);

      mapCompPIMSCtrl.ViewModel = mapCompPIMSVM;
      VALVARIAWizardStepBuilder mapCompPIMSStepBuilder = new VALVARIAWizardStepBuilder
      {
        UnityContainer = this.UnityContainer,
        EventAggregator = this.EventAggregator,
        StepName = this.TextMapComponentsHeader,
        NavPaneItemImage = mapComponentImage,
        NavPaneTitle = this.TextMapComponentsHeader,
        WorkspaceCtrl = mapCompPIMSCtrl,
        WorkspaceVm = mapCompPIMSVM,
        VisiableButton = VALVARIAWizardButton.Next | VALVARIAWizardButton.Previous | VALVARIAWizardButton.Import,
        EnabledButton = VALVARIAWizardButton.Next | VALVARIAWizardButton.Previous | VALVARIAWizardButton.Import
      };
      wizardVM.AddWizardStep(mapCompPIMSStepBuilder);
      steps.Add(mapCompPIMSStepBuilder.GetWizardStep());
    }
    #endregion

    #region Private Function
    /// <summary>
    /// Links a step view model to the wizard in both directions. A null stepVM is ignored, Children
    /// is created on first use, and the Contains check prevents the same view model from being
    /// added twice.
    /// </summary>
    private void SetWizardParentChildrenRelationship(VALVARIAWizardViewModel wizardVM, IValvariaViewModel stepVM)
    {
      if (null == stepVM)
      {
        return;
      }

      stepVM.Parent = wizardVM;
      if (null == wizardVM.Children)
      {
        wizardVM.Children = new System.Collections.ObjectModel.ObservableCollection<IValvariaViewModel>();
      }

      if (!wizardVM.Children.Contains(stepVM))
      {
        wizardVM.Children.Add(stepVM);
      }
    }

    /// <summary>
    /// Resolves the document on every read. When the document has no current case, it calls
    /// CreateNewCase(string.Empty) and re-reads the case only if that call returns true. The result
    /// is null when the document cannot be resolved or no case can be obtained.
    /// </summary>
    private IValvariaCase ValvariaCase
    {
      get
      {
        IValvariaCase valvariaCase = null;
        IValvariaDocument document = this.UnityContainer.Resolve<IValvariaDocument>();

        if (null != document)
        {
          valvariaCase = document.GetCurrentCase();
          if (null == valvariaCase)
          {
            if (document.CreateNewCase(string.Empty))
            {
              valvariaCase = document.GetCurrentCase();
            }
          }
        }

        return valvariaCase;
      }
    }
    #endregion
  }
}
