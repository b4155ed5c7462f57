/*
 * Exercises the assay input view models against one case holding a single assay named A, without
 * building any WPF grid. The constructor gives the case a two-dimension unit table and wraps the
 * case and the assay in basic view models linked parent to child. It also registers the units, the
 * event aggregator, property and component lists and two named view model types in a Unity
 * container. Most tests build a view model from that container and aggregator under the assay's
 * node, then drive it through records, commands or published events and read the assay back. The
 * Gridless subclasses turn BuildData into a counter, so a test can see how many rebuilds were
 * requested.
 */
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;

namespace VALVARIA.BasicScreens.Tests
{
    /// <summary>
    /// The assay's input view models on a stand-in case (temperatures in C) with one assay. The
    /// grids' tables are WPF types, so the tests drive the view models through their records,
    /// commands and rules, and read the assay.
    /// </summary>
    public class AssayInputTests
    {
        /// <summary>
        /// Property name of the yield instance in the ModifyValue test; that instance's parameter
        /// holds the percent the edit changes, while its cell holds the value that must stay put.
        /// </summary>
        private const string Mass = "Distillation Mass @ X Pct";

        /// <summary>
        /// A distillation view model whose table is not built: the tests run its commands
        /// without the grid, counting the rebuilds asked for.
        /// </summary>
        private class GridlessDistillation : VALVARIADistillationViewModel
        {
            public GridlessDistillation(IUnityContainer container, IEventAggregator aggregator)
                : base(container, aggregator)
            {
            }

            /// <summary>
            /// Goes up by one per BuildData call; tests compare it with the number of
            /// rebuild-triggering events they publish.
            /// </summary>
            public int Builds { get; private set; }

            public override void BuildData()
            {
                Builds++;
            }

            /// <summary>
            /// Lets a test supply the fields that ModifyValue and UpdateCutTemperature read, since
            /// the overridden BuildData creates none.
            /// </summary>
            public void SetFields(params VALVARIADataField[] fields)
            {
                DataFields = fields.ToList();
            }
        }

        /// <summary>
        /// The library input's distillation view model, counting the rebuilds asked for.
        /// </summary>
        private class GridlessLibraryDistillation : VALVARIAFromLibraryDistillationViewModel
        {
            public GridlessLibraryDistillation(IUnityContainer container, IEventAggregator aggregator)
                : base(container, aggregator)
            {
            }

            /// <summary>
            /// Stays at 0 in the EnableEdit test, showing this replaced child no longer reacts to
            /// assay change events.
            /// </summary>
            public int Builds { get; private set; }

            public override void BuildData()
            {
                Builds++;
            }
        }

        /// <summary>
        /// xUnit builds a new instance of the class for each [Fact], so every test starts with its
        /// own case, assay, container and aggregator.
        /// </summary>
        private readonly VALVARIACase _case = new VALVARIACase();
        private readonly IValvariaAssay _assay;
        private readonly VALVARIABasicViewModel _assayViewModel = new VALVARIABasicViewModel();
        private readonly IUnityContainer _container = new UnityContainer();
        private readonly EventAggregator _aggregator = new EventAggregator();

        public AssayInputTests()
        {
            // Only two dimensions: Temperature with units C and K, and Percent. The cut bounds the
            // tests write and read are given in C.
            VALVARIAUnitTable units = new VALVARIAUnitTable(
                new VALVARIAUnitDimension("Temperature", new VALVARIAUnitValue("C", 1.0, 273.15), new VALVARIAUnitValue("K")),
                new VALVARIAUnitDimension("Percent", new VALVARIAUnitValue("%")));
            _case.CurrentUnits = units;
            _assay = _case.CreateAssay("A");
            // The assay node's parent holds the case; the first test expects the distillation
            // child to report this case, and bound comparisons use its unit.
            VALVARIABasicViewModel caseViewModel = new VALVARIABasicViewModel();
            caseViewModel.SetDataObject(_case);
            _assayViewModel.SetDataObject(_assay);
            _assayViewModel.Parent = caseViewModel;

            // The view models resolve their dependencies from this container. A later named
            // registration in a test replaces the one made here, which is how EnableEdit ends up
            // with a GridlessDistillation child.
            _container.RegisterInstance<IValvariaUnitTable>(units);
            _container.RegisterInstance<IEventAggregator>(_aggregator);
            _container.RegisterInstance<IValvariaPropertyList>(new VALVARIAPropertyList(new VALVARIAProperty("Temperature"), new VALVARIAProperty("API")));
            // AddComponent is later given the display name Methane, and the instance it creates
            // carries the key METHANE as its parameter.
            _container.RegisterInstance<IValvariaComponentList>(new VALVARIAComponentList(
                new VALVARIAComponent("METHANE", "Methane") { GroupName = "Light" },
                new VALVARIAComponent("ETHANE", "Ethane") { GroupName = "Light" }));
            _container.RegisterType<IValvariaViewModel, VALVARIAPureComponentViewModel>("VALVARIAPureComponentViewModel");
            _container.RegisterType<IValvariaViewModel, VALVARIADistillationViewModel>("VALVARIADistillationViewModel");
        }

        /// <summary>
        /// Creates a cut in the table's own cut list and sets both bounds in C. The AddCuts test
        /// passes VALVARIAPreDefineValue members as bounds, and other tests attach values or tags
        /// to the returned cut.
        /// </summary>
        private static IValvariaCutDescription Cut(IValvariaPropertiesForCutsTable table, string name, double lowerC, double upperC)
        {
            IValvariaCutDescription cut = table.Cuts.CreateCut();
            cut.Name = name;
            cut.LowerTemperature.SetValueInUnits(lowerC, "C");
            cut.UpperTemperature.SetValueInUnits(upperC, "C");
            return cut;
        }

        private VALVARIAPureComponentViewModel PureComponent()
        {
            // Setting Parent is what links the view model to the assay; no data object is set on
            // it directly.
            return new VALVARIAPureComponentViewModel(_container, _aggregator) { Parent = _assayViewModel };
        }

        private GridlessDistillation Distillation()
        {
            return new GridlessDistillation(_container, _aggregator) { Parent = _assayViewModel };
        }

        [Fact]
        public void InputModel_HandsTheAssayToItsChildren()
        {
            // Only Parent is set, yet the children are expected to already hold the assay's
            // component and distillation tables and the case.
            VALVARIAInputModel input = new VALVARIAInputModel(_container, _aggregator) { Parent = _assayViewModel };

            VALVARIAPureComponentViewModel pure = Assert.IsType<VALVARIAPureComponentViewModel>(input.PureComponent);
            VALVARIADistillationViewModel distillation = Assert.IsType<VALVARIADistillationViewModel>(input.DistillationData);

            Assert.Equal("VALVARIAInputViewModel", input.Type);
            Assert.Same(_assay.ComponentData, pure.ComponentsTable);
            Assert.Same(_assay.DistillationData, distillation.DistillationTable);
            Assert.Same(_case, distillation.Case);
        }

        [Fact]
        public void InputModel_RemoveLibraryProperty_DropsItsInstancesFromTheInputTable()
        {
            // The Input table, reached by key in namedRawDataCuts. Two instances are given values
            // so the removal can be seen to be selective: API goes, Density stays.
            IValvariaPropertiesForCutsTable input = _assay.namedRawDataCuts["Input"];
            IValvariaCutDescription cut = Cut(input, "C1", 100, 200);
            input.CreateAt(cut, input.Properties.CreatePropertyInstance("API")).ValueSI = 31.0;
            input.CreateAt(cut, input.Properties.CreatePropertyInstance("Density")).ValueSI = 850.0;
            VALVARIAInputModel model = new VALVARIAInputModel(_container, _aggregator) { Parent = _assayViewModel };

            // The arguments carry only the property name; every API instance in the Input table is
            // expected to go.
            model.RunCommand("RemoveLibraryProperty", new VALVARIAPropertyCustomizationEventArgs() { PropertyName = "API" });

            Assert.Equal(new[] { "Density" }, input.Properties.PropertyInstances.Select(p => p.Property.Name));
        }

        [Fact]
        public void LibraryInputModel_EnableEdit_LetsGoOfItsOwnChildren()
        {
            // Named registrations are made before the library model exists. EnableEdit is expected
            // to swap the library model in the assay node's Children for an input model resolved
            // under ValvariaInputModel, whose distillation child resolves to GridlessDistillation.
            _container.RegisterType<IValvariaViewModel, VALVARIAInputModel>("ValvariaInputModel");
            _container.RegisterType<IValvariaViewModel, GridlessLibraryDistillation>("VALVARIAFromLibraryDistillationViewModel");
            _container.RegisterType<IValvariaViewModel, GridlessDistillation>("VALVARIADistillationViewModel");
            VALVARIAFromLibraryInputModel library = new VALVARIAFromLibraryInputModel(_container, _aggregator) { Parent = _assayViewModel };
            // Added to Children because EnableEdit replaces it there; Assert.Single later finds
            // only the replacement.
            _assayViewModel.Children.Add(library);
            GridlessLibraryDistillation dropped = (GridlessLibraryDistillation)library.DistillationData;

            library.RunCommand("EnableEdit", null);
            // Two screen-sourced modification events for this assay and case. The dropped library
            // child must stay at 0 builds, while the new input child rebuilds once per event,
            // giving 2.
            for (int edit = 0; edit < 2; edit++)
            {
                _aggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.VALVARIAAssayModified, new List<System.Guid> { _assay.uuid }, _case.uuid) { InputChangeSource = VALVARIAAssayInputChangeSource.VALVARIAAssayChangeSourceScreen });
            }

            GridlessDistillation input = (GridlessDistillation)((VALVARIAInputModel)Assert.Single(_assayViewModel.Children)).DistillationData;
            Assert.Equal(0, dropped.Builds);
            Assert.Equal(2, input.Builds);
        }

        [Fact]
        public void PureComponent_AddComponent_TakesTheBasisOfTheInputYields()
        {
            // The cut is created on ComponentData. Input has only a CutYieldByVol instance, so the
            // component is added on the volume basis as a VolumeComposition instance.
            Cut(_assay.ComponentData, "C1", 100, 200);
            _assay.namedRawDataCuts["Input"].Properties.CreatePropertyInstance("CutYieldByVol");

            bool added = PureComponent().AddComponent("Methane");

            IValvariaPropertyInstance instance = Assert.Single(_assay.ComponentData.Properties.PropertyInstances);
            Assert.True(added);
            Assert.Equal("VolumeComposition", instance.Property.Name);
            Assert.Equal("METHANE", instance.Parameter.StringValue);
            // A cell is expected for the existing cut as well as the new instance.
            Assert.NotNull(_assay.ComponentData[_assay.ComponentData.Cuts[0], instance]);
            // The same component is not added twice.
            Assert.False(PureComponent().AddComponent("METHANE"));
        }

        [Fact]
        public void PureComponent_DefaultBasis_FollowsTheCutsCompositionBeforeTheInputYields()
        {
            IValvariaPropertiesForCutsTable table = _assay.ComponentData;
            // A MassComposition value on a cut outranks the volume yield in Input, so the default
            // basis is mass even though CutYieldByVol is present.
            IValvariaCutDescription cut = Cut(table, "C1", 100, 200);
            IValvariaPropertyInstance mass = table.Properties.CreatePropertyInstance("MassComposition");
            mass.Parameter.StringValue = "ETHANE";
            table.CreateAt(cut, mass).ValueSI = 0.2;
            _assay.namedRawDataCuts["Input"].Properties.CreatePropertyInstance("CutYieldByVol");

            Assert.Equal(VALVARIABasicScreensResource.TextMassBasis, PureComponent().GetDefaultBasis());
        }

        [Fact]
        public void PureComponent_HasSameCut_ComparesTheOtherCutsInTheCaseUnit()
        {
            IValvariaCutDescription first = Cut(_assay.ComponentData, "C1", 100, 200);
            IValvariaCutDescription second = Cut(_assay.ComponentData, "C2", 200, 300);
            VALVARIAPureComponentViewModel vm = PureComponent();
            // The tag names the cut under edit, C2. Bounds "100"/"200" match C1, so the result is
            // true. Bounds "200"/"300" match only C2 itself, which is excluded, so the result is
            // false. The strings are read in the case unit, C.
            VALVARIADataTag tag = new VALVARIADataTag() { CutDescription = second };

            Assert.True(vm.HasSameCut(tag, "100", "200"));
            // The cut being edited is not compared with itself.
            Assert.False(vm.HasSameCut(tag, "200", "300"));
        }

        [Fact]
        public void PureComponent_IsDuplicateProperty_MatchesGroupAndNameIgnoringCase()
        {
            VALVARIAPureComponentViewModel vm = PureComponent();
            List<VALVARIADataRecord> rows = new List<VALVARIADataRecord>();
            // Five rows all in group Light, one with a null name; each row's Tag carries the group
            // and name that IsDuplicateProperty compares.
            foreach (string name in new[] { "LT", "UT", "METHANE", "ETHANE", null })
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(name);
                record.Tag = new VALVARIADataTag() { PropertyParameter = new VALVARIAPropertyParameter() { Group = "Light", PropertyName = name } };
                vm.RawData.DataRecords.Add(record);
                rows.Add(record);
            }
            // Lower-case group and name, so a match must ignore case.
            VALVARIADataTag edited = new VALVARIADataTag() { PropertyParameter = new VALVARIAPropertyParameter() { Group = "light", PropertyName = "methane" } };

            // With rows[3] as the row under edit, rows[2] (Light/METHANE) matches, giving true.
            // With rows[2] itself as the row under edit, no other row matches.
            Assert.True(vm.IsDuplicateProperty(edited, rows[3]));
            // A row is not a duplicate of itself.
            Assert.False(vm.IsDuplicateProperty(edited, rows[2]));
        }

        [Fact]
        public void Distillation_RemoveCut_RemovesTheCutOfTheGridColumn()
        {
            Cut(_assay.DistillationData, "Light", 50, 150);
            Cut(_assay.DistillationData, "Heavy", 150, 350);

            // The argument is grid column 1, which maps to the first cut, Light; the distillation
            // fields in these tests leave column 0 without a cut.
            Distillation().RunCommand("RemoveCut", 1);

            Assert.Equal("Heavy", Assert.Single(_assay.DistillationData.Cuts.Cuts).Name);
        }

        [Fact]
        public void Distillation_ModifyValue_OfAPercentMovesTheYield()
        {
            IValvariaPropertiesForCutsTable table = _assay.DistillationData;
            IValvariaCutDescription cut = Cut(table, "Whole", 50, 550);
            IValvariaPropertyInstance yield = table.Properties.CreatePropertyInstance(Mass);
            // The parameter holds the percent (50) and the cell holds the value 600 for the cut;
            // the edit must touch only the first.
            yield.Parameter.ValueInCurrentUnits = 50.0;
            table.CreateAt(cut, yield).ValueSI = 600.0;
            GridlessDistillation vm = Distillation();
            // Field [0] is tagged PPName, marking a column whose edit changes the instance's
            // parameter rather than a cell.
            vm.SetFields(new VALVARIADataField("[0]") { Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.PPName } });
            VALVARIADataRecord row = new VALVARIADataRecord();
            row.DataColumns.Add(50.0);
            row.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.PPName, PropertyInstance = yield };
            vm.RawData.DataRecords.Add(row);

            // Row 0, column 0 set to "45": the parameter moves from 50 to 45, and table[cut,
            // yield] stays 600.
            vm.RunCommand("ModifyValue", new VALVARIATableEditData() { RowIndex = 0, ColIndex = 0, Value = "45" });

            Assert.Equal(45.0, yield.Parameter.ValueInCurrentUnits);
            Assert.Equal(600.0, table[cut, yield].ValueSI);
        }

        [Fact]
        public void Distillation_UpdateCutTemperature_ReadsAPlainAndARelativeBoundInTheCaseUnit()
        {
            // The input and pure-component grids read their bounds the same way, through their
            // grid table's columns (WPF types); the distillation grid reads its fields.
            IValvariaCutDescription cut = Cut(_assay.DistillationData, "Whole", 50, 550);
            GridlessDistillation vm = Distillation();
            // Field [1] carries the cut, and each record holds an empty column 0 plus the bound
            // text in column 1.
            vm.SetFields(new VALVARIADataField("[0]"), new VALVARIADataField("[1]") { Tag = new VALVARIADataTag() { CutDescription = cut } });
            VALVARIADataRecord lower = new VALVARIADataRecord();
            lower.DataColumns.Add(string.Empty);
            lower.DataColumns.Add("60");
            VALVARIADataRecord upper = new VALVARIADataRecord();
            upper.DataColumns.Add(string.Empty);
            upper.DataColumns.Add("<120");

            // true writes the lower bound from "60". false writes the upper bound from "<120": the
            // leading < becomes Relationship LessThan and 120 the value, both in C.
            vm.UpdateCutTemperature(0, lower, true);
            vm.UpdateCutTemperature(0, upper, false);

            Assert.Equal(60.0, cut.LowerTemperature.ValueInCurrentUnits, 6);
            Assert.Equal(ValvariaRelative.LessThan, cut.UpperTemperature.Relationship);
            Assert.Equal(120.0, cut.UpperTemperature.ValueInCurrentUnits, 6);
        }

        [Fact]
        public void Distillation_UnitSetChangeOfItsCase_RebuildsAnOpenScreen()
        {
            GridlessDistillation vm = Distillation();
            // Only an opened screen is expected to rebuild, and only when the event names this
            // case with ChangeFromCase set: one event gives 1 build.
            vm.ScreenOpened = true;

            _aggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Publish(new VALVARIAGlobalUnitSetChangedEventArgs() { CaseId = _case.uuid, ChangeFromCase = true });

            Assert.Equal(1, vm.Builds);
        }

        [Fact]
        public void AddCuts_KeepsTheOpenEndedCutsItOffersTicked()
        {
            IValvariaPropertiesForCutsTable input = _assay.namedRawDataCuts["Input"];
            // Three adjacent Input cuts, the first open at its lower end (IBP) and the last at its
            // upper end (FBP).
            Cut(input, "IBP-180", VALVARIAPreDefineValue.IBP, 180);
            Cut(input, "180-350", 180, 350);
            Cut(input, "350+", 350, VALVARIAPreDefineValue.FBP);
            // The dialog lists cuts from the Input table, to be added to the distillation table.
            VALVARIAAddCutsViewModel vm = new VALVARIAAddCutsViewModel() { Case = _case, InputCutsTable = input, CurrentCutsTable = _assay.DistillationData };
            vm.BuildRawData();
            // The first three records are the Input cuts. Column 0 is the tick, and columns 2 and
            // 3 are the bounds as text.
            List<VALVARIADataRecord> cuts = vm.RawData.DataRecords.Take(3).ToList();
            cuts.ForEach(record => record[0] = true);

            vm.AddButtonCommand.Execute(null);

            // After Add, open bounds show as IBP and FBP, and all three ticks are still true.
            Assert.Equal(new[] { "IBP", "180", "350" }, cuts.Select(record => record[2]));
            Assert.Equal(new[] { "180", "350", "FBP" }, cuts.Select(record => record[3]));
            Assert.All(cuts, record => Assert.Equal(true, record[0]));
        }

        [Fact]
        public void GCDistRatio_EditOfAValue_ReachesTheAssay()
        {
            AFAMGCDistRatioViewModel vm = new AFAMGCDistRatioViewModel();
            vm.SetDataObject(_assay);
            VALVARIADataRecord record = new VALVARIADataRecord();
            record.DataColumns.Add("nC5/iC5");
            record.DataColumns.Add(0.4);
            vm.RawData.DataRecords.Add(record);

            // Only the record's value column is set, with no command run; the new value is
            // expected under the name from column 0 in AdvSetting.GCDistRatio.
            record[1] = 0.7;

            Assert.Equal(0.7, _assay.AdvSetting.GCDistRatio["nC5/iC5"]);
        }
    }
}
