using System;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The molecular characterization (MC) of one assay: owns the view models of the MC screen's
    /// tab parts (regression data, algorithm, profile, class weights, viscosity, residuals and
    /// summary), hands them the assay and listens to their input changes, and runs the host's
    /// regression or evaluation on the assay.
    /// </summary>
    public class VALVARIAMolecularCharacterizationViewModel : TabPartViewModelBasis
    {
        #region Fields

        private bool _screenOpened = false;
        private DelegateCommand<object> _regressOrEvaluationCommand = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the view model; the tab-part view models are made when an assay is set.
        /// </summary>
        public VALVARIAMolecularCharacterizationViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            Type = "VALVARIAMolecularCharacterizationViewModel";
            EventAggregator = eventAggregator;
            _regressOrEvaluationCommand = new DelegateCommand<object>(ExecuteRegressOrEvaluationCommand, CanExecuteRegressOrEvaluationCommand);
        }

        #endregion

        #region Child view models

        /// <summary>
        /// The regression data selection of the input tab.
        /// </summary>
        public RegressionGridViewModel MCRegressionGridViewModel { get; private set; }

        /// <summary>
        /// The algorithm settings of the input tab.
        /// </summary>
        public TabPartAlgorithmViewModel MCTabPartAlgorithmViewModel { get; private set; }

        /// <summary>
        /// The molecular profile of the input tab.
        /// </summary>
        public TabPartProfileControlViewModel MCTabPartProfileControlViewModel { get; private set; }

        /// <summary>
        /// The class weights of the parameters tab.
        /// </summary>
        public MolecularSpecificationSummaryGridControlViewModel MCMolecularSpecificationSummaryGridControlViewModel { get; private set; }

        /// <summary>
        /// The viscosity parameters of the parameters tab.
        /// </summary>
        public ViscosityGridControlViewModel MCViscosityGridControlViewModel { get; private set; }

        /// <summary>
        /// The residuals of the residual and summary tab.
        /// </summary>
        public ResidualAndSummaryGridControlViewModel MCResidualAndSummaryGridControlViewModel { get; private set; }

        /// <summary>
        /// The regression summary of the residual and summary tab.
        /// </summary>
        public TabPartSummaryViewModel MCTabPartSummaryViewModel { get; private set; }

        /// <summary>
        /// The tab-part view models that exist, in tab order.
        /// </summary>
        public IEnumerable<TabPartViewModelBasis> ChildViewModels
        {
            get
            {
                TabPartViewModelBasis[] children = { MCRegressionGridViewModel, MCTabPartAlgorithmViewModel, MCTabPartProfileControlViewModel,
                    MCMolecularSpecificationSummaryGridControlViewModel, MCViscosityGridControlViewModel,
                    MCResidualAndSummaryGridControlViewModel, MCTabPartSummaryViewModel };
                foreach (TabPartViewModelBasis child in children)
                {
                    if (child != null)
                    {
                        yield return child;
                    }
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Whether the MC screen is open; only an open screen rebuilds on assay changes.
        /// </summary>
        public bool ScreenOpened
        {
            get { return _screenOpened; }
            set
            {
                _screenOpened = value;
                OnPropertyChanged("ScreenOpened");
            }
        }

        /// <summary>
        /// Set while an assay change event this view model published is on its way, so that the
        /// screen does not rebuild for the view model's own change.
        /// </summary>
        public bool IsSendAssayInputChangeEventBySelf { get; set; }

        /// <summary>
        /// Runs the regression (regression enabled) or the evaluation of the assay.
        /// </summary>
        public ICommand RegressOrEvaluationCommand
        {
            get { return _regressOrEvaluationCommand; }
        }

        /// <summary>
        /// The node shows the view model's name and opens the MC screen on this view model.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig()
                {
                    MainFactoryKey = VALVARIAMolecularCharacterizationScreen.FactoryKey,
                    MainSubject = new VALVARIAScreenSubject() { ViewModel = this },
                    NodeDisplayText = Name
                };
            }
            set
            {
            }
        }

        #endregion

        #region Setting up

        /// <summary>
        /// Sets the assay and makes the tab-part view models for it.
        /// </summary>
        public void InitializeControlViewModels(IValvariaAssay assay)
        {
            if (assay == null)
            {
                return;
            }
            Assay = assay;
            SetAssayToChildren();
        }

        /// <summary>
        /// Hands the assay to every tab-part view model, making those not made yet (resolved by
        /// their registered names) and listening to their input changes.
        /// </summary>
        public void SetAssayToChildren()
        {
            if (Assay == null)
            {
                return;
            }
            MCRegressionGridViewModel = MCRegressionGridViewModel ?? CreateChild<RegressionGridViewModel>("RegressionGridViewModel");
            MCTabPartAlgorithmViewModel = MCTabPartAlgorithmViewModel ?? CreateChild<TabPartAlgorithmViewModel>("TabPartAlgorithmViewModel");
            MCTabPartProfileControlViewModel = MCTabPartProfileControlViewModel ?? CreateChild<TabPartProfileControlViewModel>("TabPartProfileControlViewModel");
            MCMolecularSpecificationSummaryGridControlViewModel = MCMolecularSpecificationSummaryGridControlViewModel ?? CreateChild<MolecularSpecificationSummaryGridControlViewModel>("MolecularSpecificationSummaryGridControlViewModel");
            MCViscosityGridControlViewModel = MCViscosityGridControlViewModel ?? CreateChild<ViscosityGridControlViewModel>("ViscosityGridControlViewModel");
            MCResidualAndSummaryGridControlViewModel = MCResidualAndSummaryGridControlViewModel ?? CreateChild<ResidualAndSummaryGridControlViewModel>("ResidualAndSummaryGridControlViewModel");
            MCTabPartSummaryViewModel = MCTabPartSummaryViewModel ?? CreateChild<TabPartSummaryViewModel>("TabPartSummaryViewModel");
            foreach (TabPartViewModelBasis child in ChildViewModels)
            {
                child.Assay = Assay;
                child.Parent = this;
                child.InitData();
            }
            OnPropertyChanged("MCRegressionGridViewModel");
            OnPropertyChanged("MCTabPartAlgorithmViewModel");
            OnPropertyChanged("MCTabPartProfileControlViewModel");
            OnPropertyChanged("MCMolecularSpecificationSummaryGridControlViewModel");
            OnPropertyChanged("MCViscosityGridControlViewModel");
            OnPropertyChanged("MCResidualAndSummaryGridControlViewModel");
            OnPropertyChanged("MCTabPartSummaryViewModel");
        }

        /// <summary>
        /// Resolves a tab-part view model by its registered name and listens to its input changes.
        /// </summary>
        private T CreateChild<T>(string name) where T : TabPartViewModelBasis
        {
            T child = UnityContainer.Resolve<IValvariaViewModel>(name) as T;
            if (child != null)
            {
                child.InputChanged += OnChildInputChanged;
            }
            return child;
        }

        #endregion

        #region Building

        /// <summary>
        /// Rebuilds every tab part from the assay, then the view model's own state.
        /// </summary>
        public override void BuildData()
        {
            if (Assay == null)
            {
                return;
            }
            foreach (TabPartViewModelBasis child in ChildViewModels)
            {
                child.BuildData();
            }
            base.BuildData();
            _regressOrEvaluationCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A tab part changed the input: the tab parts that accept the change (CanBuildData; the
        /// regression grid refuses its own) rebuild, the input counts as changed, and an assay change event tells the other screens (marked as sent
        /// by this view model, so its own screen does not rebuild again).
        /// </summary>
        private void OnChildInputChanged(InputChangedArgs args)
        {
            foreach (TabPartViewModelBasis child in ChildViewModels)
            {
                if (child.CanBuildData(args))
                {
                    child.BuildData();
                }
            }
            IsInputChanged = true;
            RegressStatusFlag = Assay.MolChar.RegStatusFlag;
            _regressOrEvaluationCommand.RaiseCanExecuteChanged();
            IsSendAssayInputChangeEventBySelf = true;
            PublishAssayChange(VALVARIAAssayChangedType.PropertyEditor);
        }

        /// <summary>
        /// Turning regression on or off changes the grids' columns (regression flags are shown
        /// only with regression on): the tab parts rebuild.
        /// </summary>
        protected override void IsRegressionEnabledChangedCallBack()
        {
            BuildData();
        }

        #endregion

        #region Commands

        /// <summary>
        /// "InitializeChildViewModel" (args: the assay) sets the assay up and builds the tab parts;
        /// "SetAssay" (args: the assay), as the assay node hands it to its children, keeps the
        /// assay; "ExecuteRegressOrEvaluationCommand" runs the regression or evaluation.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "SetAssay":
                    Assay = args as IValvariaAssay;
                    break;
                case "InitializeChildViewModel":
                    IValvariaAssay assay = args as IValvariaAssay;
                    if (assay != null)
                    {
                        InitializeControlViewModels(assay);
                        BuildData();
                    }
                    break;
                case "ExecuteRegressOrEvaluationCommand":
                    if (CanRunCommand(commandname, args))
                    {
                        ExecuteRegressOrEvaluationCommand(args);
                    }
                    break;
                default:
                    base.RunCommand(commandname, args);
                    break;
            }
        }

        /// <summary>
        /// "ExecuteRegressOrEvaluationCommand" can run for an assay using the molecular method
        /// whose input is complete and, with regression enabled, whose regression data selection
        /// is complete and not empty. Other commands are the base's.
        /// </summary>
        public override bool CanRunCommand(string commandname, object args)
        {
            if (commandname == "ExecuteRegressOrEvaluationCommand")
            {
                if (Assay == null || Assay.MolChar == null || !Assay.MolecularCharacterization)
                {
                    return false;
                }
                if (!IsInputComplete)
                {
                    return false;
                }
                if (Assay.MolChar.EnableRegression)
                {
                    if (Assay.MolChar.ListRegData.Count == 0)
                    {
                        return false;
                    }
                    if (MCRegressionGridViewModel != null && MCRegressionGridViewModel.Table != null && !MCRegressionGridViewModel.IsMCRegressionComplete)
                    {
                        return false;
                    }
                }
                return true;
            }
            return base.CanRunCommand(commandname, args);
        }

        private bool CanExecuteRegressOrEvaluationCommand(object args)
        {
            return CanRunCommand("ExecuteRegressOrEvaluationCommand", args);
        }

        /// <summary>
        /// Runs the host's regression (or evaluation) on the assay, rebuilds the tab parts with
        /// the results and tells the other screens that the calculation ended.
        /// </summary>
        private void ExecuteRegressOrEvaluationCommand(object args)
        {
            if (Assay == null)
            {
                return;
            }
            bool isRegression = Assay.MolChar.EnableRegression;
            IValvariaCalculateAssay calculateAssay = UnityContainer.Resolve<IValvariaCalculateAssay>();
            calculateAssay.RunRegression(Assay);
            AfterCalculation(isRegression);
        }

        /// <summary>
        /// After a run: the input counts as unchanged, the status follows the assay, the tab parts
        /// rebuild and the calculation end is published.
        /// </summary>
        private void AfterCalculation(bool isRegression)
        {
            IsInputChanged = false;
            RegressStatusFlag = Assay.MolChar.RegStatusFlag;
            BuildData();
            PublishAssayChange(isRegression ? VALVARIAAssayChangedType.RegressCalculationEnd : VALVARIAAssayChangedType.EvaluateCalculationEnd);
        }

        #endregion

        #region Profile generation

        /// <summary>
        /// Generates the assay's molecular profile automatically. The second version checks the
        /// input data (cuts, yields, density, PNA, viscosity and bulk values) and, when it passes
        /// and the current profile does not already fit, runs the staged regressions; every
        /// finding goes to the profile generation log. The first version sets the regression up
        /// fully and regresses once.
        /// </summary>
        public void AutoGenerateProfile(bool isSecondVersion)
        {
            if (Assay == null || Assay.MolChar == null)
            {
                return;
            }
            IValvariaOptions option = UnityContainer.Resolve<IValvariaOptions>();
            IValvariaCalculateAssay calculateAssay = UnityContainer.Resolve<IValvariaCalculateAssay>();
            IValvariaUnitTable unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            option.AddMessageToProfileGenerateLogFile("Generating the molecular profile of assay " + Assay.Name);
            if (isSecondVersion)
            {
                VALVARIAAutoGenerateMCProfileSupport_Version2 support = new VALVARIAAutoGenerateMCProfileSupport_Version2(Assay, option, calculateAssay, unitTable);
                support.Container = UnityContainer;
                if (!support.InputDataCheck())
                {
                    option.AddMessageToProfileGenerateLogFile("The input data of assay " + Assay.Name + " failed the checks, so no profile was generated for it.");
                    return;
                }
                if (support.isCurrentProfileOK())
                {
                    option.AddMessageToProfileGenerateLogFile("The current profile of assay " + Assay.Name + " fits its data; it is kept.");
                    AfterCalculation(false);
                    return;
                }
                support.RunRegressionToGenerateProfile();
            }
            else
            {
                AutoSetupClass autoSetup = new AutoSetupClass(Assay);
                autoSetup.Setup(false);
                Assay.MolChar.EnableRegression = true;
                calculateAssay.RunRegression(Assay);
            }
            option.AddMessageToProfileGenerateLogFile("The molecular profile of assay " + Assay.Name + " was generated: " + Assay.MolChar.RegStatusText);
            AfterCalculation(true);
        }

        #endregion

        #region Events

        /// <summary>
        /// Publishes an assay change of the given kind for this assay.
        /// </summary>
        private void PublishAssayChange(VALVARIAAssayChangedType changedType)
        {
            if (EventAggregator == null || Assay == null)
            {
                return;
            }
            VALVARIAAssayChangeEventArgs args = new VALVARIAAssayChangeEventArgs(changedType, new List<Guid> { Assay.uuid }, Guid.Empty);
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(args);
        }

        #endregion
    }
}
