/*
 * Each test starts from a fresh assay with molecular characterization switched on. Its input table
 * holds a whole crude and three adjoining cuts with yields, densities and PNA, plus two class
 * weights with their group names. The tests run this assay through the profile generator's checks,
 * the MC view model and its command, the regression and qualification helpers, the guide messages,
 * the data point check, the class weight cell and the screen entrance. The generator reports
 * problems in a log file named in the options, so each test instance writes its own file in the
 * temp folder and Dispose removes it. Tests that need services resolve them from a Unity container
 * built from the same unit table and options.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;

namespace VALVARIA.BasicScreens.Tests
{
    /// <summary>
    /// Molecular characterization: the profile generator's input checks, the regression property
    /// rules, the input qualification, the guide messages, the data point check and the MC view
    /// model's command path to the host's engine (stand-in), all on a stand-in assay: a whole
    /// crude cut and three cuts IBP-200, 200-350 and 350-FBP (C) with volume yields, standard
    /// density and PNA.
    /// </summary>
    public class MolecularCharacterizationTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own log path from a
        /// new GUID and never reads another test's reports.
        /// </summary>
        private readonly string _log = Path.Combine(Path.GetTempPath(), "i7mc-" + Guid.NewGuid().ToString("N") + ".log");
        /// <summary>
        /// There is one unit per dimension (percent, kelvin and kg/m3), matching the dimensions of
        /// the values set in the constructor.
        /// </summary>
        private readonly VALVARIAUnitTable _units = new VALVARIAUnitTable(
            new VALVARIAUnitDimension("Percent", new VALVARIAUnitValue("%")),
            new VALVARIAUnitDimension("Temperature", new VALVARIAUnitValue("K")),
            new VALVARIAUnitDimension("Standard Density", new VALVARIAUnitValue("kg/m3")));
        private readonly VALVARIAOptions _options = new VALVARIAOptions();
        private VALVARIAAssay _assay;
        private IValvariaPropertiesForCutsTable _input;
        private IValvariaCutDescription _whole;
        private IValvariaCutDescription[] _cuts;

        public MolecularCharacterizationTests()
        {
            // Pointing the generator's log at this per-test file is what lets Log() read back
            // whatever the checks reported.
            _options.ProfileGenerateLogFile = _log;
            _options.evaluationSSR = -1.0;
            // The command test's last assertion shows that this flag decides whether the MC
            // command can run.
            _assay = new VALVARIAAssay("Crude A") { MolecularCharacterization = true };
            _input = _assay.namedRawDataCuts["Input"];
            _whole = AddCut("Whole", VALVARIAPreDefineValue.IBP, VALVARIAPreDefineValue.FBP);
            // The cuts run IBP-200, 200-350 and 350-FBP with no gap or overlap, and the whole
            // crude spans IBP to FBP.
            _cuts = new[] { AddCut("C1", VALVARIAPreDefineValue.IBP, 200), AddCut("C2", 200, 350), AddCut("C3", 350, VALVARIAPreDefineValue.FBP) };
            // Worked numbers: the cut yields 20 + 30 + 50 add to the whole crude's 100. The
            // densities 750, 850 and 950 rise with cut temperature around a bulk of 870. Each
            // cut's P + N + A adds to 100 (60+30+10, 40+35+25, 20+40+40).
            SetValues("CutYieldByVol", "%", 100, 20, 30, 50);
            SetValues("StdLiquidDensity", "kg/m3", 870, 750, 850, 950);
            SetValues("ParaffinsByVol", "%", null, 60, 40, 20);
            SetValues("NaphthenesByVol", "%", null, 30, 35, 40);
            SetValues("AromByVol", "%", null, 10, 25, 40);
            // Two class weights, one for hydrocarbons and one for basic nitrogen, each with an
            // upper bound of 100.
            _assay.MolChar.ListClassWeight.Add(new VALVARIAAssayMCParamBase { MCParamName = "Paraffins [HC]", MCParamValue = 40, UpperBound = 100 });
            _assay.MolChar.ListClassWeight.Add(new VALVARIAAssayMCParamBase { MCParamName = "Basic Nitrogen [N1]", MCParamValue = 0.1, UpperBound = 100 });
            // Each class maps to the group name that the guide message and data point tests pass
            // in, together with the class name.
            _assay.MolChar.DicGroupName["Paraffins [HC]"] = "Hydrocarbons molecules";
            _assay.MolChar.DicGroupName["Basic Nitrogen [N1]"] = "Basic Nitrogen molecules";
        }

        public void Dispose()
        {
            // The log may not exist, since a passing check can leave it unwritten.
            if (File.Exists(_log))
            {
                File.Delete(_log);
            }
        }

        private IValvariaCutDescription AddCut(string name, double lower, double upper)
        {
            // Cuts are created in call order, and the yield-sum message lists them in that order.
            IValvariaCutDescription cut = _input.Cuts.CreateCut();
            cut.Name = name;
            cut.LowerTemperature.ValueInCurrentUnits = lower;
            cut.UpperTemperature.ValueInCurrentUnits = upper;
            return cut;
        }

        /// <summary>
        /// The property's values: whole crude first, then the three cuts; null leaves a cell empty.
        /// </summary>
        private IValvariaPropertyInstance SetValues(string property, string unit, params double?[] values)
        {
            // An existing instance of the property is reused, so a test can overwrite values the
            // constructor set; a new instance is created only when none exists.
            IValvariaPropertyInstance instance = _input.Properties.PropertyInstancesForProperty(property).FirstOrDefault() ?? _input.Properties.CreatePropertyInstance(property);
            instance.UnitValue = new VALVARIAUnitValue(unit);
            IValvariaCutDescription[] all = new[] { _whole }.Concat(_cuts).ToArray();
            // Values map by position to whole, C1, C2 and C3. A shorter array leaves the later
            // cells untouched, so passing only 700 for density changes just the bulk value.
            for (int i = 0; i < values.Length; i++)
            {
                // A null skips the cell and keeps whatever value it already holds; it does not
                // clear it.
                if (values[i].HasValue)
                {
                    (_input[all[i], instance] ?? _input.CreateAt(all[i], instance)).ValueSI = values[i].Value;
                }
            }
            return instance;
        }

        private VALVARIAAutoGenerateMCProfileSupport_Version2 Generator()
        {
            // A new generator per call reads the assay as it stands at that moment.
            return new VALVARIAAutoGenerateMCProfileSupport_Version2(_assay, _options, new VALVARIACalculateAssay(), _units);
        }

        private string Log()
        {
            // A missing log reads as empty, which the passing test takes to mean nothing was
            // reported.
            return File.Exists(_log) ? File.ReadAllText(_log) : string.Empty;
        }

        private UnityContainer Container()
        {
            // Registers the same unit table and options the generator uses, so view models
            // resolved here log to this test's file.
            UnityContainer container = new UnityContainer();
            container.RegisterInstance<IValvariaUnitTable>(_units);
            container.RegisterInstance<IValvariaOptions>(_options);
            container.RegisterInstance<IValvariaCalculateAssay>(new VALVARIACalculateAssay());
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            return container;
        }

        [Fact]
        public void ProfileGeneratorPassesAGoodAssay()
        {
            Assert.True(Generator().InputDataCheck());
            // A good assay must pass and leave the log empty.
            Assert.Equal(string.Empty, Log());
        }

        [Fact]
        public void ProfileGeneratorReportsYieldsNotAddingUpTo100()
        {
            // Trace: the null keeps the whole crude at 100 while the cuts become 20 + 30 + 49 =
            // 99. The sum check fails, and the message lists every cut as name(lower to upper).
            SetValues("CutYieldByVol", "%", null, 20, 30, 49);
            Assert.False(Generator().InputDataCheck());
            Assert.Contains("C1(IBP to 200),C2(200 to 350),C3(350 to FBP)", Log());
        }

        [Fact]
        public void ProfileGeneratorNamesTheLightestCutForABulkDensityBelowIt()
        {
            // Only the bulk density changes: 700 is below C1's 750, the lowest cut density.
            SetValues("StdLiquidDensity", "kg/m3", 700);
            Assert.False(Generator().InputDataCheck());
            Assert.Contains("less than that of the lightest cut C1", Log());
        }

        [Fact]
        public void ProfileGeneratorNamesTheHeaviestCutInAPIWhenTheLightestHasNoDensity()
        {
            // After the unit is switched to API and C1's density is emptied, the message must name
            // C3 as the heaviest cut and not C1.
            IValvariaPropertyInstance density = _input.Properties.PropertyInstancesForProperty("StdLiquidDensity").First();
            density.UnitValue = new VALVARIAUnitValue("API");
            // Setting VType to Empty blanks the cell without removing it from the table.
            _input[_cuts[0], density].VType = ValvariaValueType.Empty;
            _input[_whole, density].ValueSI = 10;
            _input[_cuts[1], density].ValueSI = 40;
            _input[_cuts[2], density].ValueSI = 20;
            Assert.False(Generator().InputDataCheck());
            Assert.Contains("less than that of the heaviest cut C3", Log());
        }

        [Fact]
        public void ProfileGeneratorReportsPNAOutOfRangeAndLogsOnlyABulkSulfurOutsideTheCuts()
        {
            // C1's aromatics drop to 0, so its P + N + A becomes 60 + 30 + 0 = 90 and C1 is named
            // as out of range.
            SetValues("AromByVol", "%", null, 0);
            // The bulk sulfur of 5 lies above every cut value (0.1, 1 and 3), which produces the
            // bulk-sulfur note.
            SetValues("SulfurByWt", "%", 5, 0.1, 1, 3);
            Assert.False(Generator().InputDataCheck());
            Assert.Contains("C1(", Log());
            Assert.Contains("is questionable because the sum of ParaffinByVol, NaphthenesByVol and AromaticByVol", Log());
            Assert.Contains("Bulk value of SulfurByWt is questionable", Log());

            // Restoring C1's aromatics to 10 brings its sum back to 100. Deleting the log first
            // shows that the sulfur note is written again and, on its own, does not fail the
            // check.
            SetValues("AromByVol", "%", null, 10);
            File.Delete(_log);
            Assert.True(Generator().InputDataCheck());
            Assert.Contains("Bulk value of SulfurByWt", Log());
        }

        [Fact]
        public void MCViewModelGeneratesAProfileThroughTheStagedRegressions()
        {
            // Resolving through the container gives the view model the units, options, calculation
            // service and event aggregator registered there.
            VALVARIAMolecularCharacterizationViewModel viewModel = Container().Resolve<VALVARIAMolecularCharacterizationViewModel>();
            viewModel.Assay = _assay;
            viewModel.AutoGenerateProfile(true);

            // After generation: regression is on, density has regression data, the status flag is
            // 1, the assay is Regressed and the log reports the profile as generated.
            Assert.True(_assay.MolChar.EnableRegression);
            Assert.True(_assay.MolChar.ListRegData.ContainsKey("StdLiquidDensity"));
            Assert.Equal(1, _assay.MolChar.RegStatusFlag);
            Assert.Equal(ValvariaAssayStatus.Regressed, _assay.Description.Status);
            Assert.Contains("was generated", Log());
        }

        [Fact]
        public void MCCommandRunsTheEngineOnTheAssaySetAndPublishesTheCalculationEnd()
        {
            UnityContainer container = Container();
            VALVARIAMolecularCharacterizationViewModel viewModel = container.Resolve<VALVARIAMolecularCharacterizationViewModel>();
            List<VALVARIAAssayChangedType> published = new List<VALVARIAAssayChangedType>();
            // Records each published change type, so the test can assert that exactly one event of
            // one kind was raised.
            container.Resolve<IEventAggregator>().GetEvent<VALVARIAAssayChangeEvent>().Subscribe(a => published.Add(a.ChangedType));
            // As the assay node hands its children the assay (the node itself loads WPF types).
            viewModel.RunCommand("SetAssay", _assay);
            // Marks the input as changed so the test can check that the command resets the flag;
            // density regression data is also set before the command runs.
            viewModel.IsInputChanged = true;
            _assay.MolChar.SetRegressionData("StdLiquidDensity", 1.0);

            Assert.True(viewModel.CanRunCommand("ExecuteRegressOrEvaluationCommand", null));
            viewModel.RunCommand("ExecuteRegressOrEvaluationCommand", null);

            Assert.Equal(ValvariaAssayStatus.Evaluated, _assay.Description.Status);
            // The regression experiment holds three cuts, matching C1 to C3; the whole crude is
            // not among them.
            Assert.Equal(3, _assay.RegressionExp.Cuts.Length);
            Assert.True(_assay.MolChar.Residual > 0);
            Assert.False(viewModel.IsInputChanged);
            Assert.Equal(new[] { VALVARIAAssayChangedType.EvaluateCalculationEnd }, published);

            // Switching molecular characterization off on the assay makes the same command
            // unavailable.
            _assay.MolecularCharacterization = false;
            Assert.False(viewModel.CanRunCommand("ExecuteRegressOrEvaluationCommand", null));
        }

        [Fact]
        public void RegressPropertyRulesAreExactAndListEachNameOnce()
        {
            // Names match case-sensitively: RVP is supported and rvp is not.
            Assert.True(RegressProperty.IsSupport("RVP"));
            Assert.False(RegressProperty.IsSupport("rvp"));
            Assert.Equal(10.0, RegressProperty.DefaultStdDevValue("KinematicViscosity"));
            Assert.Equal(1.0, RegressProperty.DefaultStdDevValue("CetaneNumber"));
            Assert.Equal(0.1, RegressProperty.DefaultStdDevValue("LiquidDensity"));

            // Properties created in both the distillation table and the input table show that the
            // list gathers names from both. StdLiquidDensity appears once although both tables
            // hold it, and AnilinePoint is left out.
            _assay.DistillationData.Properties.CreatePropertyInstance("StdLiquidDensity");
            _assay.DistillationData.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
            _input.Properties.CreatePropertyInstance("AnilinePoint");
            Assert.Equal(new[] { "CutYieldByVol", "StdLiquidDensity", "ParaffinsByVol", "NaphthenesByVol", "AromByVol", "Distillation Vol @ X Pct" },
                RegressProperty.GetAllSupportedMCPropertyNameList(_assay));
            // The lookup returns the distillation table object itself, the table that holds this
            // property.
            Assert.Same(_assay.DistillationData, RegressProperty.GetCutTableContainsTheProperty(_assay, "Distillation Vol @ X Pct"));
        }

        [Fact]
        public void QualifyInputNeedsSetValidParametersAndACutYield()
        {
            QualifyInputDataClass qualify = new QualifyInputDataClass(_assay) { Container = Container() };
            Assert.True(qualify.IsInputDataQualified());
            // Adding this paraffin distribution turns the data check from true to false.
            _assay.MolChar.ListMolDistribution.Add(new VALVARIAAssayMCMolDist { BelongToClass = "Paraffins [HC]", FunctionType = 0, Parameter1 = new VALVARIAAssayMCParamBase { MCParamValue = 2, UpperBound = 10 } });
            Assert.False(qualify.IsInputDataQualified());

            // With regression enabled, the property check passes while cut yields exist and fails
            // once every cut's yield is emptied.
            _assay.MolChar.EnableRegression = true;
            Assert.True(qualify.IsInputPropertyQualified());
            foreach (IValvariaCutDescription cut in _cuts)
            {
                _input[cut, _input.Properties.PropertyInstancesForProperty("CutYieldByVol").First()].VType = ValvariaValueType.Empty;
            }
            Assert.False(qualify.IsInputPropertyQualified());
        }

        [Fact]
        public void GuideMessagesNumberTheItemsAndTheBasicNitrogenClassGetsItsOwn()
        {
            // With regression data, CutYieldByVol no longer appears as an indented item needing
            // data, while StdLiquidDensity, which has none, is still listed.
            _assay.MolChar.SetRegressionData("CutYieldByVol", 1.0);
            string hydrocarbons = MCMessageSystem.GetGuideMessageOfMolecularSpecification(_assay, "Hydrocarbons molecules", "Paraffins [HC]", true);
            Assert.Contains("StdLiquidDensity", hydrocarbons);
            Assert.DoesNotContain("      CutYieldByVol", hydrocarbons);

            string basicNitrogen = MCMessageSystem.GetGuideMessageOfMolecularSpecification(_assay, "Basic Nitrogen molecules", "Basic Nitrogen [N1]", true);
            Assert.Contains("BasicNitrogenByWt", basicNitrogen);
            // The basic nitrogen class gets exactly the cannot-regress message followed by the
            // basic nitrogen message, with nothing else.
            Assert.Equal(MCMessageSystem.GetCannotRegressParameterMessage() + MCMessageSystem.GetBasicNitrogenMessage(_assay), basicNitrogen);
        }

        [Fact]
        public void ARegressedClassNeedsMoreDataPointsThanParameters()
        {
            string detail = string.Empty;
            // detail is passed by ref and receives the reason; with no basic nitrogen data the
            // reason names BasicNitrogenByWt.
            Assert.False(AFAMMCDataPointsAndRegresseParameterCheck.ValidateParametersCanbeRegressedOfMolecularSpecification(_assay, ref detail, "Basic Nitrogen molecules", "Basic Nitrogen [N1]", false, true));
            Assert.Contains("BasicNitrogenByWt", detail);

            // Two values (bulk 0.05 and C1 0.01) plus regression data for the property let the
            // same check pass.
            SetValues("BasicNitrogenByWt", "%", 0.05, 0.01);
            _assay.MolChar.SetRegressionData("BasicNitrogenByWt", 3.0);
            Assert.True(AFAMMCDataPointsAndRegresseParameterCheck.ValidateParametersCanbeRegressedOfMolecularSpecification(_assay, ref detail, "Basic Nitrogen molecules", "Basic Nitrogen [N1]", false, true));

            // The class is flagged for regression and its property's regression data is then
            // removed, so CheckRegressedParameters must clear the flag.
            _assay.MolChar.ListClassWeight[1].MCToBeRegressed = true;
            _assay.MolChar.ListRegData.Remove("BasicNitrogenByWt");
            AFAMMCDataPointsAndRegresseParameterCheck.CheckRegressedParameters(_assay, "BasicNitrogenByWt", _units);
            Assert.False(_assay.MolChar.ListClassWeight[1].MCToBeRegressed);
        }

        [Fact]
        public void ClassWeightCellKeepsItsSegmentsOnceAndRestoresTheLoadedStatus()
        {
            _assay.MolChar.ListMolDistribution.Add(new VALVARIAAssayMCMolDist { BelongToClass = "Paraffins [HC]", StructureName = "nP" });
            MCClassWeightCellValue cell = new MCClassWeightCellValue(_assay.MolChar.ListClassWeight[0]);
            cell.InitializeExtraProperties(_assay);
            // Initializing a second time adds no duplicate segment, and MolecularDistribution
            // reads "1" with one paraffin distribution added.
            cell.InitializeExtraProperties(_assay);
            Assert.Single(cell.SegmentsCollection);
            Assert.Equal("1", cell.MolecularDistribution);

            // Moving away from the loaded 40 sets the status to 1, and returning to 40 sets it
            // back to 0.
            cell.MCParamValue = 45;
            Assert.Equal(1, cell.MCParamStatus);
            cell.MCParamValue = 40;
            Assert.Equal(0, cell.MCParamStatus);
        }

        [Fact]
        public void EntranceAsksTheShellToShowTheResolvedMCViewModelUnderTheSelectedAssaysNode()
        {
            UnityContainer container = Container();
            // Registers what the entrance and the case node resolve by name: the MC and assay view
            // models, the assays view model built by a factory, and the summary.
            container.RegisterType<IValvariaViewModel, VALVARIAMolecularCharacterizationViewModel>("VALVARIAMolecularCharacterizationViewModel");
            container.RegisterFactory<IValvariaViewModel>("VALVARIAAssaysViewModel", c => new VALVARIAAssaysViewModel(container, container.Resolve<IEventAggregator>()));
            container.RegisterFactory<IValvariaViewModel>("VALVARIAAssayViewModel", c => new VALVARIABasicViewModel());
            container.RegisterType<IValvariaAssaySummary, VALVARIAAssaysSummary>();
            VALVARIACase assayCase = new VALVARIACase();
            assayCase.Assays.Add(_assay);
            // Setting the case on the case node gives it an assays child, which the test looks up
            // by type.
            VALVARIACaseViewModel caseNode = new VALVARIACaseViewModel(container, container.Resolve<IEventAggregator>());
            caseNode.SetDataObject(assayCase);
            VALVARIAAssaysViewModel assays = (VALVARIAAssaysViewModel)caseNode.GetChildByType("VALVARIAAssaysViewModel");
            // The entrance places the MC view model under this selected assay's node.
            assays.SelectedAssays.Add(_assay);
            // The document carries both the case and its node, so the entrance can reach the
            // assays node.
            container.RegisterInstance<IValvariaDocument>(new VALVARIADocument { CurrentCase = assayCase, CurrentCaseModel = caseNode });
            List<BelneLia.Visualisation.CommonShell.ShowScreenEventArgs> shown = new List<BelneLia.Visualisation.CommonShell.ShowScreenEventArgs>();
            IEventAggregator events = container.Resolve<IEventAggregator>();
            events.GetEvent<BelneLia.Visualisation.CommonShell.ShowScreenEvent>().Subscribe(a => shown.Add(a));

            new VALVARIAMolecularCharacterizationEntrance(container, events).ShowMolecularCharacterizationScreen();

            // Single fails unless exactly one show-screen event was published, and that event must
            // carry the MC screen key.
            Assert.Equal("VALVARIAMolecularCharacterizationScreen", shown.Single().ScreenFactoryKey);
            IValvariaViewModel mc = ((VALVARIAScreenSubject)shown.Single().ScreenSubject).ViewModel;
            Assert.IsType<VALVARIAMolecularCharacterizationViewModel>(mc);
            // The MC view model's parent must be the single assay node under the assays node.
            Assert.Same(assays.Children.Single(), mc.Parent);
        }
    }
}
