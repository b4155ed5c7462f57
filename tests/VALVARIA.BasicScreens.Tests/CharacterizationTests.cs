/*
 * Builds a small case in the constructor and then drives the characterization view models, the
 * characterization service and two static helpers against it. The constructor sets up a unit table
 * with Temperature (C, F) and Percent and two named unit sets. It fills a container and gives an
 * assay two cuts with API values in its merged raw data. Each test characterizes or edits that
 * assay. It then checks the characterization table, the view model's records, the events published
 * on the shared aggregator, or what the helper returns. xUnit makes a fresh instance for every
 * test, so no test sees another test's edits to the assay or the aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;

namespace VALVARIA.BasicScreens.Tests
{
    /// <summary>
    /// Characterization: the characterize commands behind the licence check, the characterization
    /// service on the host's engine (stand-in), the output records and their edits (alone and with
    /// the input beside them), the validation rows, the duplicate-property check and the cut-unit
    /// update, on a stand-in assay with two cuts (IBP-200 and 200-FBP, C) and their API gravity.
    /// </summary>
    public class CharacterizationTests
    {
        /// <summary>
        /// Each view model and service built in these tests gets this container and the aggregator
        /// below. The container holds the unit table, the aggregator, a property list (Temperature,
        /// API) and an assay calculator.
        /// </summary>
        private readonly IUnityContainer _container = new UnityContainer();
        private readonly EventAggregator _aggregator = new EventAggregator();
        /// <summary>
        /// This holds the base Temperature and Percent dimensions plus the "EuroSI" set
        /// (temperature in C) and the "Field" set (temperature in F).
        /// </summary>
        private readonly VALVARIAUnitTable _units;
        private readonly VALVARIACase _case = new VALVARIACase();
        private readonly VALVARIAAssay _assay = new VALVARIAAssay("Crude A");
        /// <summary>
        /// CreateViewModel parents every view model to this node. The node carries the assay, and
        /// its own parent node carries the case.
        /// </summary>
        private readonly VALVARIABasicViewModel _assayNode = new VALVARIABasicViewModel { Type = "VALVARIAAssayViewModel" };
        /// <summary>
        /// The tests index the characterization table with these same instance and cut objects
        /// after characterizing, to read the copied values.
        /// </summary>
        private readonly IValvariaPropertyInstance _api;
        private readonly IValvariaCutDescription[] _cuts;

        public CharacterizationTests()
        {
            // The dimension is built first so that both unit sets below reuse its C and F values
            // instead of making new ones.
            VALVARIAUnitDimension temperature = new VALVARIAUnitDimension("Temperature", new VALVARIAUnitValue("C"), new VALVARIAUnitValue("F"));
            _units = new VALVARIAUnitTable(temperature, new VALVARIAUnitDimension("Percent", new VALVARIAUnitValue("%")));
            _units.AddUnitSet("EuroSI", new VALVARIAUnitTable(new VALVARIAUnitDimension("Temperature", temperature.FindValue("C"))));
            _units.AddUnitSet("Field", new VALVARIAUnitTable(new VALVARIAUnitDimension("Temperature", temperature.FindValue("F"))));
            // The case and the container share the one unit table.
            _case.CurrentUnits = _units;
            _container.RegisterInstance<IValvariaUnitTable>(_units);
            _container.RegisterInstance<IEventAggregator>(_aggregator);
            _container.RegisterInstance<IValvariaPropertyList>(new VALVARIAPropertyList(new VALVARIAProperty("Temperature"), new VALVARIAProperty("API")));
            _container.RegisterInstance<IValvariaCalculateAssay>(new VALVARIACalculateAssay());

            // This is a two-level tree: a case node above the assay node. It is wired before any
            // view model is created.
            VALVARIABasicViewModel caseNode = new VALVARIABasicViewModel();
            caseNode.SetDataObject(_case);
            _assayNode.SetDataObject(_assay);
            _assayNode.Parent = caseNode;

            // The cuts and API values are written to MergedRawData. The tests expect
            // characterization to carry them over: 45 for Light and 20 for Heavy.
            IValvariaPropertiesForCutsTable input = _assay.MergedRawData;
            _cuts = new[] { AddCut(input, "Light", VALVARIAPreDefineValue.IBP, 200), AddCut(input, "Heavy", 200, VALVARIAPreDefineValue.FBP) };
            _api = input.Properties.CreatePropertyInstance("API");
            input.CreateAt(_cuts[0], _api).ValueSI = 45;
            input.CreateAt(_cuts[1], _api).ValueSI = 20;
        }

        /// <summary>
        /// Creates a cut in the given table's cut list and sets both bounds in SI.
        /// VALVARIAPreDefineValue.IBP or FBP marks an open end.
        /// </summary>
        private static IValvariaCutDescription AddCut(IValvariaPropertiesForCutsTable table, string name, double lower, double upper)
        {
            IValvariaCutDescription cut = table.Cuts.CreateCut();
            cut.Name = name;
            cut.LowerTemperature.ValueSI = lower;
            cut.UpperTemperature.ValueSI = upper;
            return cut;
        }

        /// <summary>
        /// Makes a new view model on every call, hung under the assay node.
        /// </summary>
        private VALVARIACharacterizationViewModel CreateViewModel()
        {
            return new VALVARIACharacterizationViewModel(_container, _aggregator) { Parent = _assayNode };
        }

        [Fact]
        public void CharacterizeCommands_AreRefusedBehindTheLicenceCheck()
        {
            // The handler only counts publications and grants nothing. Each CanRunCommand call
            // publishes the licence check once and is refused, so two calls give 2.
            int asked = 0;
            _aggregator.GetEvent<VALVARIACheckLicenseEvent>().Subscribe(args => asked++);
            VALVARIACharacterizationViewModel vm = CreateViewModel();

            Assert.False(vm.CanRunCommand("CharacterMatchCut", null));
            Assert.False(vm.CanRunCommand("CharacterMatchWholeCrude", null));
            Assert.Equal(2, asked);
        }

        [Fact]
        public void CharacterizationService_CharacterizesEachAssayOfTheBatchButBlends()
        {
            // The blend has an API instance but no values. The test expects the service to leave
            // its characterization without properties and to still characterize the normal assay
            // beside it.
            VALVARIAAssay blend = new VALVARIAAssay("Blend") { AssayType = ValvariaAssayType.Blend };
            blend.MergedRawData.Properties.CreatePropertyInstance("API");
            IValvariaCharaterization service = new VALVARIACharacterization(_container, _aggregator);

            // The stop handle is unset, so the batch runs through both assays. The three trailing
            // flags are all false here.
            service.CharacterizeAssayInParallel(new List<IValvariaAssay> { _assay, blend }, new ManualResetEvent(false), false, false, false);

            // 20 is the Heavy cut's input API. The assay's status is expected to stay None
            // afterwards.
            Assert.Equal(20, _assay.Characterization[_cuts[1], _api].ValueSI);
            Assert.Equal(ValvariaAssayStatus.None, _assay.Description.Status);
            Assert.Equal(0, blend.Characterization.Properties.Length);
        }

        [Fact]
        public void CharacterizationService_StopsOnceTheStopHandleIsSet()
        {
            IValvariaCharaterization service = new VALVARIACharacterization(_container, _aggregator);

            // The handle is already set, so the service stops before it characterizes anything and
            // the Light cell stays null.
            service.CharacterizeAssayInParallel(new List<IValvariaAssay> { _assay }, new ManualResetEvent(true), false, false, false);

            Assert.Null(_assay.Characterization[_cuts[0], _api]);
        }

        [Fact]
        public void CharacterizationService_FromTheAssaysList_RefreshesTheNodeAndPublishes()
        {
            List<VALVARIAAssayChangeEventArgs> published = new List<VALVARIAAssayChangeEventArgs>();
            _aggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(args => published.Add(args));
            IValvariaCharaterization service = new VALVARIACharacterization(_container, _aggregator);

            // Characterizes through the node, not the assay. One AssayCharacteried event carrying
            // the assay's uuid is expected.
            service.CharacterizeAssay(_assayNode, false);

            Assert.Equal(45, _assay.Characterization[_cuts[0], _api].ValueSI);
            VALVARIAAssayChangeEventArgs change = Assert.Single(published);
            Assert.Equal(VALVARIAAssayChangedType.AssayCharacteried, change.ChangedType);
            Assert.Contains(_assay.uuid, change.AssaysID);
        }

        [Fact]
        public void OutputEdit_OfAValueCell_IsWrittenToTheCharacterization()
        {
            // The table must be filled before RebuildRawData makes records from it.
            _assay.Characterize();
            VALVARIACharacterizationViewModel vm = CreateViewModel();
            // The change event would reach the view model's own status bar (WPF brushes).
            vm.IsSuppressAssayChangeEvent = true;
            vm.RebuildRawData();

            // The test expects column 2 of the first record to map to the Heavy cut's API cell.
            // The write lands in current units and marks the view model dirty.
            vm.RawData.DataRecords.First()[2] = 21.5;

            Assert.Equal(21.5, _assay.Characterization[_cuts[1], _api].ValueInCurrentUnits);
            Assert.True(vm.IsDirty);
        }

        [Fact]
        public void WithInputDisplay_ShowsTheEnteredInputNextToTheOutputAndTakesAnEditOfTheOutput()
        {
            // The input screens write the "Input" table; the output holds the characterized value.
            IValvariaPropertiesForCutsTable entered = _assay.namedRawDataCuts["Input"];
            entered.CreateAt(AddCut(entered, "Heavy", 200, VALVARIAPreDefineValue.FBP), entered.Properties.CreatePropertyInstance("Sulfur")).ValueSI = 0.9;
            IValvariaPropertyValue output = _assay.Characterization.CreateAt(AddCut(_assay.Characterization, "Heavy", 200, VALVARIAPreDefineValue.FBP), _assay.Characterization.Properties.CreatePropertyInstance("Sulfur"));
            output.ValueSI = 1.0;
            VALVARIACharacterizationViewModel vm = CreateViewModel();
            // "BuildCurrentTable" (true) swaps in this service, whose BuildData makes the records
            // and then the table (WPF); the records are made one step in.
            VALVARIACharacterizationWithInputDisplayService service = new VALVARIACharacterizationWithInputDisplayService { ViewModel = vm };
            vm.ResultDisplayService = service;
            service.BuildRawData();
            VALVARIADataRecord record = vm.RawData.DataRecords.First();
            // A with-input cell holds the output value, a tab, then the entered input: 1.0 shows
            // as "1", then "0.9".
            Assert.Equal("1\t0.9", record[1]);

            // The edit ends by asking the view model to publish the change: on a machine without
            // WPF its command switch (which names ControlTemplate) stops the edit there.
            try
            {
                // Only the part before the tab is taken as the new output value. The input part is
                // written back unchanged.
                record[1] = "1.05\t0.9";
            }
            catch (System.IO.FileNotFoundException e) when (e.FileName.StartsWith("PresentationFramework"))
            {
            }

            // The filter lets only the PresentationFramework load failure pass; any other
            // exception still fails the test.
            Assert.Equal(1.05, output.ValueInCurrentUnits);
            Assert.True(vm.IsDirty);
        }

        [Fact]
        public void ValidationRows_AreTheCharacterizationMessagesSplitIntoPriorityAndDescription()
        {
            IValvariaPropertyInstance yield = _assay.MergedRawData.Properties.CreatePropertyInstance("CutYieldByWt");
            // The yields are 60 and 50. With the validation flag set to true, characterization
            // reports their sum of 110 % as a warning.
            _assay.MergedRawData.CreateAt(_cuts[0], yield).ValueSI = 60;
            _assay.MergedRawData.CreateAt(_cuts[1], yield).ValueSI = 50;
            new VALVARIACharacterization(_container, _aggregator).CharacterizeAssay(_assayNode, true);
            // Neither added message is expected to become a row: the first has no '@' and the
            // second splits into three parts. Only the characterization's warning yields a row.
            _assay.Errors.Add("no priority here");
            _assay.Errors.Add("Error@Bad@split");
            VALVARIACharacterizationValidationViewModel vm = new VALVARIACharacterizationValidationViewModel(_container, _aggregator) { Parent = _assayNode };

            // BuildData's column setup names WPF's BindingMode; the rows are made one step in.
            typeof(VALVARIACharacterizationValidationViewModel).GetMethod("GenerateDataRows", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);

            VALVARIADataRecord row = Assert.Single(vm.RawData.DataRecords);
            // The row holds the priority, then the description, then an empty third column.
            Assert.Equal(new object[] { "Warning", "The cut yields (CutYieldByWt) add up to 110 %, past 100 %.", null }, row.DataColumns.ToArray());
        }

        [Fact]
        public void DuplicateProperty_MatchesTheSameUnitAndParameterOrBothWithoutOne()
        {
            // The stored API carries unit % and a real parameter of 50. SulfurByWt is stored with
            // neither.
            IValvariaPropertyInstance stored = _assay.Characterization.Properties.CreatePropertyInstance("API");
            stored.UnitValue = new VALVARIAUnitValue("%");
            stored.Parameter.ValueSI = 50;
            stored.Parameter.VType = ValvariaValueType.vaf_REAL;
            _assay.Characterization.Properties.CreatePropertyInstance("SulfurByWt");
            VALVARIACharacterizationViewModel vm = CreateViewModel();
            VALVARIADataTag sameUnit = new VALVARIADataTag { PropertyParameter = new VALVARIAPropertyParameter { PropertyName = "API", UnitValue = "%", ParameterValue = 50 } };
            VALVARIADataTag otherUnit = new VALVARIADataTag { PropertyParameter = new VALVARIAPropertyParameter { PropertyName = "API", UnitValue = "F", ParameterValue = 50 } };
            VALVARIADataTag sulfur = new VALVARIADataTag { PropertyParameter = new VALVARIAPropertyParameter { PropertyName = "SulfurByWt" } };

            // The name, the unit and the parameter all match here.
            Assert.True(vm.IsDuplicateProperty(sameUnit));
            // Only the unit differs (F against %), and that alone is enough to count as not a
            // duplicate.
            Assert.False(vm.IsDuplicateProperty(otherUnit));
            // Neither side has a unit or a parameter, so the name alone decides.
            Assert.True(vm.IsDuplicateProperty(sulfur));
        }

        [Fact]
        public void DeltaColour_FlagsAValueBeyondTheWarningThresholdRelativeToTheOutput()
        {
            _assay.Characterize();
            _assay.Characterization[_cuts[0], _api].ValueSI = 50;

            // Input 45 against output 50 strays by 10 % of the output.
            Assert.True(VALVARIACharacterizationGCDataViewModel.IsBeyondThreshold(_assay.Characterization, _assay.MergedRawData, _api, _cuts[0], 0.05));
            // The deviation is |45 - 50| / 50 = 0.10. That exceeds the 0.05 threshold but not the
            // 0.15 one.
            Assert.False(VALVARIACharacterizationGCDataViewModel.IsBeyondThreshold(_assay.Characterization, _assay.MergedRawData, _api, _cuts[0], 0.15));
        }

        [Fact]
        public void CutUnitUpdate_MovesEveryCharacterizedCutToTheNewTemperatureUnit()
        {
            _assay.Characterize();
            VALVARIACharacterizationViewModel vm = CreateViewModel();

            // Moving from the metric text to the English text is expected to set every cut's unit
            // to F.
            vm.UpdateCutUnit(VALVARIABasicScreensResource.TextUnitSetMetric, VALVARIABasicScreensResource.TextUnitSetEnglish);

            // The cuts from the characterization, the characterized components and the
            // characterized distillation are all checked.
            IEnumerable<IValvariaCutDescription> cuts = _assay.Characterization.Cuts.Cuts
                .Concat(_assay.CharacterizedComponents.Cuts.Cuts).Concat(_assay.CharacterizedDistillation.Cuts.Cuts);
            Assert.All(cuts, cut => Assert.Equal("F", cut.TemperatureUnit.Name));
            // This guards Assert.All, which would pass on an empty sequence.
            Assert.NotEmpty(_assay.Characterization.Cuts.Cuts);
        }
    }
}
