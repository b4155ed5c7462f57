/*
 * Tests two view models. FlashAssayTests builds each flash view model through FlashViewModel. That
 * helper fills the assay's flash bulk table with API 30, and its distillation table with up to
 * four mass points at 400 + 5 × (yield − 10) K, under a case whose unit table has only Temperature
 * in C and K. Bulk and Point read the values back from the assay by property name and yield.
 * Private steps of the flash command are reached through reflection. FromLibraryInputModelTests
 * checks that enabling edit on a library assay's input node swaps it for an editable input node
 * and publishes the assay's id.
 */
using System;
using System.Linq;
using System.Reflection;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;

namespace VALVARIA.BasicScreens.Tests
{
    /// <summary>
    /// The flash assay's view model on a stand-in assay whose flash data hold API 30 and four
    /// mass distillation points (10, 30, 50, 70 %) at 400, 500, 600, 700 K. The grids' tables
    /// are WPF types, so the tests go through the records and the assay.
    /// </summary>
    public class FlashAssayTests
    {
        /// <summary>
        /// Property name of every distillation point; Point looks points up by it.
        /// </summary>
        private const string Mass = "Distillation Mass @ X Pct";

        private static VALVARIAUnitTable Units()
        {
            // C is the other unit, K offset by 273.15: an SI value of 300 K shows as 26.85 C, as
            // the bulk test checks.
            return new VALVARIAUnitTable(new VALVARIAUnitDimension("Temperature", new VALVARIAUnitValue("C", 1.0, 273.15), new VALVARIAUnitValue("K")));
        }

        private static VALVARIAFlashAssayViewModel FlashViewModel(IValvariaAssay assay, int points)
        {
            VALVARIAUnitTable units = Units();
            VALVARIACase valvariaCase = new VALVARIACase();
            valvariaCase.CurrentUnits = units;
            valvariaCase.PropertyList = new VALVARIAPropertyList(new VALVARIAProperty("API"), new VALVARIAProperty(Mass));
            // This container holds only the unit table; a test may add a property list to it
            // through vm.UnityContainer.
            IUnityContainer container = new UnityContainer();
            container.RegisterInstance<IValvariaUnitTable>(units);

            IValvariaPropertiesForCutsTable bulk = assay.FlashAssay.BulkTable;
            IValvariaCutDescription bulkCut = WholeCrude(bulk);
            bulk.CreateAt(bulkCut, bulk.Properties.CreatePropertyInstance("API")).ValueSI = 30.0;
            IValvariaPropertiesForCutsTable dist = assay.FlashAssay.DistillationTable;
            IValvariaCutDescription distCut = WholeCrude(dist);
            // With points = 3, only 10, 30 and 50 are written; yield 50 gives 400 + 5 × 40 = 600
            // K.
            foreach (double yield in new[] { 10.0, 30.0, 50.0, 70.0 }.Take(points))
            {
                IValvariaPropertyInstance point = dist.Properties.CreatePropertyInstance(Mass);
                // The parameter holds the percent, and the cell holds the temperature.
                point.Parameter.ValueSI = yield;
                dist.CreateAt(distCut, point).ValueSI = 400.0 + 5.0 * (yield - 10.0);
            }
            // Built after the tables are filled, so RestoreFlashData in the tests brings back
            // these values: API 30 and 600 K at 50 %.
            return new VALVARIAFlashAssayViewModel(container, new EventAggregator(), assay, valvariaCase);
        }

        private static IValvariaCutDescription WholeCrude(IValvariaPropertiesForCutsTable table)
        {
            IValvariaCutDescription cut = table.Cuts.CreateCut();
            cut.Name = "Whole Crude";
            // IBP and FBP as bounds make the cut span the whole crude.
            cut.LowerTemperature.ValueSI = VALVARIAPreDefineValue.IBP;
            cut.UpperTemperature.ValueSI = VALVARIAPreDefineValue.FBP;
            return cut;
        }

        private static double Bulk(IValvariaAssay assay, string name)
        {
            IValvariaPropertiesForCutsTable bulk = assay.FlashAssay.BulkTable;
            // Reads the first cut's cell for the property's only instance; Single throws if the
            // table holds none or more than one.
            return bulk[bulk.Cuts[0], bulk.Properties.PropertyInstancesForProperty(name).Single()].ValueSI;
        }

        private static double Point(IValvariaAssay assay, double yield)
        {
            IValvariaPropertiesForCutsTable dist = assay.FlashAssay.DistillationTable;
            // Matches by exact equality of the percent, which holds for the whole numbers written
            // here.
            IValvariaPropertyInstance point = dist.Properties.PropertyInstancesForProperty(Mass).Single(p => p.Parameter.ValueSI == yield);
            return dist[dist.Cuts[0], point].ValueSI;
        }

        [Fact]
        public void DoFlashWritesTheFlashTablesAndCancelRestoresThem()
        {
            VALVARIAAssay assay = new VALVARIAAssay("A");
            VALVARIAFlashAssayViewModel vm = FlashViewModel(assay, 4);
            // The bulk API row carries old 30 and new 35.5; the distillation rows carry new
            // temperatures in C, so 50 % becomes 300 C, stored as 573.15 K.
            string json = "{\"BulkPropertyTable\":{\"Rows\":["
                + "{\"RowData\":[\"API\",\"30\",\"35.5\"],\"RowTag\":{\"Name\":\"RowTag\",\"DataValue\":\"{\\\"PropertyName\\\":\\\"API\\\"}\"}},"
                + "{\"RowData\":[\"\",\"\",\"\"],\"RowTag\":{\"Name\":\"RowTag\"}}]},"
                + "\"DistillationTypeTable\":{\"Rows\":[{\"RowData\":[\"Basis\",\"" + VALVARIABasicScreensResource.TextMassBasis + "\",\"0\"]}]},"
                + "\"DistillationTable\":{\"Rows\":[{\"RowData\":[\"10\",\"\",\"100\"]},{\"RowData\":[\"30\",\"\",\"200\"]},"
                + "{\"RowData\":[\"50\",\"\",\"300\"]},{\"RowData\":[\"70\",\"\",\"400\"]},{\"RowData\":[\"\",\"\",\"\"]}]}}";

            // "DoFlashAssay" goes on to the progress window and status bar (WPF), so the test runs
            // the steps before them: the JSON applied, then the distillation rows pushed.
            typeof(VALVARIAFlashAssayViewModel).GetMethod("DoFlash", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, new object[] { json });
            vm.RunCommand("UpdateChange", null);

            Assert.Equal(35.5, Bulk(assay, "API"), 6);
            Assert.Equal(300.0 + 273.15, Point(assay, 50.0), 6);
            Assert.True(vm.IsDirty);

            // Restore brings back the values from construction and clears IsDirty.
            vm.RestoreFlashData();

            Assert.Equal(30.0, Bulk(assay, "API"), 6);
            Assert.Equal(600.0, Point(assay, 50.0), 6);
            Assert.False(vm.IsDirty);
        }

        [Fact]
        public void RecharacterizingNeedsNoneOrAtLeastFourDistillationPoints()
        {
            VALVARIAFlashAssayViewModel three = FlashViewModel(new VALVARIAAssay("A"), 3);
            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
            // Three points refuse the flash.
            three.RunCommand("CanDoFlashAssay", result);
            Assert.Equal(false, result.Result);

            VALVARIAFlashAssayViewModel four = FlashViewModel(new VALVARIAAssay("B"), 4);
            // Four points are accepted; the same result object is reused, so this call overwrites
            // Result.
            four.RunCommand("CanDoFlashAssay", result);
            Assert.Equal(true, result.Result);
        }

        [Fact]
        public void RemovingAYieldTakesThePercentTextAndLeavesOtherPointsWhenNoneMatches()
        {
            VALVARIAAssay assay = new VALVARIAAssay("A");
            VALVARIAFlashAssayViewModel vm = FlashViewModel(assay, 4);
            vm.BuildBindingData_Distillation();

            // "50%" removes the 50 point despite the percent sign; "42" matches no point and
            // removes nothing, leaving 10, 30 and 70.
            vm.RemoveDistillationYield("50%");
            vm.RemoveDistillationYield("42");

            Assert.Equal(new[] { 10.0, 30.0, 70.0 }, assay.FlashAssay.DistillationTable.Properties.PropertyInstances.Select(p => p.Parameter.ValueSI));
        }

        [Fact]
        public void BulkValuesAreShownInOneUnitAndAnUnchangedOneIsNotStoredAsSI()
        {
            VALVARIAAssay assay = new VALVARIAAssay("A");
            VALVARIAFlashAssayViewModel vm = FlashViewModel(assay, 4);
            IValvariaPropertiesForCutsTable bulk = assay.FlashAssay.BulkTable;
            IValvariaPropertyInstance api = bulk.Properties.PropertyInstances.Single();
            ((VALVARIAProperty)api.Property).UnitDimension = Units().FindDimension("Temperature");
            // New value 300 K; the backed-up old value is still 30 from FlashViewModel.
            bulk[bulk.Cuts[0], api].ValueSI = 300.0;

            // The old value, kept in SI for Cancel, is shown in the unit of the new one beside it.
            vm.BuildBindingData_BulkProperty();
            VALVARIADataRecord shown = vm.BulkPropertyRawData.DataRecords[0];
            // The old 30 SI shows as 30 − 273.15 = −243.15 C, in the unit of the new value.
            Assert.Equal(30.0 - 273.15, (double)shown[1], 6);
            Assert.Equal(300.0 - 273.15, (double)shown[2], 6);

            // Row with no old value and the new value as displayed in C: 26.85.
            VALVARIADataRecord record = new VALVARIADataRecord();
            record.DataColumns.Add("API");
            record.DataColumns.Add(null);
            record.DataColumns.Add(300.0 - 273.15);
            record.Tag = new VALVARIADataTag() { PropertyInstance = api };

            // Column 2 is the new-value column; the shown 26.85 C goes back as 300 K, not as
            // 26.85.
            vm.UpdateBulkData(2, record);

            Assert.Equal(300.0, bulk[bulk.Cuts[0], api].ValueSI, 6);
        }

        [Fact]
        public void AnOldBulkValueIsReadFromMergedDataWhoseInstanceHasNoUnitOfItsOwn()
        {
            VALVARIAAssay assay = new VALVARIAAssay("A");
            VALVARIAFlashAssayViewModel vm = FlashViewModel(assay, 4);
            // A property added after the view model's backup takes its old value from the merged
            // data.
            IValvariaPropertyInstance sulfur = assay.FlashAssay.BulkTable.Properties.CreatePropertyInstance("Sulfur");
            ((VALVARIAProperty)sulfur.Property).UnitDimension = Units().FindDimension("Temperature");
            // Unlike the merged instance, this bulk instance has its unit set to C.
            sulfur.UnitValue = sulfur.Property.UnitDimension.FindValue("C");
            IValvariaPropertiesForCutsTable merged = assay.MergedRawData;
            // The merged data hold 310 K for sulfur in a whole crude cut, and the merged instance
            // has no unit of its own.
            merged.CreateAt(WholeCrude(merged), merged.Properties.CreatePropertyInstance("Sulfur")).ValueSI = 310.0;

            vm.BuildBindingData_BulkProperty();

            VALVARIADataRecord shown = vm.BulkPropertyRawData.DataRecords.Single(r => (string)r[0] == "Sulfur");
            // The old value is taken from the merged data and converted to C: 310 − 273.15 =
            // 36.85.
            Assert.Equal(310.0 - 273.15, (double)shown[1], 6);
        }

        [Fact]
        public void EditingAPointWhosePropertyWasClearedTakesTheNewPropertyAndItsUnits()
        {
            VALVARIAAssay assay = new VALVARIAAssay("A");
            VALVARIAFlashAssayViewModel vm = FlashViewModel(assay, 4);
            VALVARIAProperty mass = new VALVARIAProperty(Mass);
            mass.UnitDimension = Units().FindDimension("Temperature");
            // The property list is registered on the view model's own container, where the point's
            // property is found by name.
            vm.UnityContainer.RegisterInstance<IValvariaPropertyList>(new VALVARIAPropertyList(mass));
            IValvariaPropertyInstance point = assay.FlashAssay.DistillationTable.Properties.PropertyInstances.First();
            VALVARIADataRecord record = new VALVARIADataRecord();
            record.DataColumns.Add("10");
            record.DataColumns.Add("400");
            // The tag ties the row to the first point, and "Unknown" is a name no list holds.
            VALVARIADataTag tag = new VALVARIADataTag() { PropertyInstance = point, PropertyParameter = new VALVARIAPropertyParameter() { PropertyName = "Unknown", Record = record } };
            vm.UpdateDistillationPropertyInstance(tag);
            // An unknown name clears the point's Property.
            Assert.Null(point.Property);

            tag.PropertyParameter.PropertyName = Mass;
            tag.PropertyParameter.UnitValue = "K";
            tag.PropertyParameter.DimensionName = "Temperature";
            // Now a known name, with unit K in Temperature.
            vm.UpdateDistillationPropertyInstance(tag);

            // The case shows temperatures in C, so the row's 400 C is written as 673.15 K.
            Assert.Same(mass, point.Property);
            Assert.Equal("K", point.UnitValue.Name);
            Assert.Equal(400.0 + 273.15, double.Parse((string)record[1]), 6);
        }

        [Fact]
        public void ASecondBackupOfAnEmptiedDistillationTableRestoresItEmpty()
        {
            VALVARIAAssay assay = new VALVARIAAssay("A");
            VALVARIAFlashAssayViewModel vm = FlashViewModel(assay, 4);
            vm.BuildBindingData_Distillation();
            // Removing all four yields by their bare numbers empties the table.
            foreach (string yield in new[] { "10", "30", "50", "70" })
                vm.RemoveDistillationYield(yield);

            // "DoFlashAssay" backs up the flash data before its WPF steps.
            typeof(VALVARIAFlashAssayViewModel).GetMethod("BackupFlashAssayData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);
            // After the second backup, restore keeps the table empty rather than bringing back the
            // four points from construction.
            vm.RestoreFlashData();

            Assert.Empty(assay.FlashAssay.DistillationTable.Properties.PropertyInstances);
        }
    }

    /// <summary>
    /// A library assay's input node under its assay's node.
    /// </summary>
    public class FromLibraryInputModelTests
    {
        [Fact]
        public void EnableEditSwapsTheLibraryInputForAnEditableInputAndTellsTheOthers()
        {
            EventAggregator aggregator = new EventAggregator();
            IUnityContainer container = new UnityContainer();
            container.RegisterInstance<IEventAggregator>(aggregator);
            container.RegisterInstance<IValvariaUnitTable>(new VALVARIAUnitTable(new VALVARIAUnitDimension("Temperature", new VALVARIAUnitValue("K"))));
            // The input node names that the library node resolves when it swaps itself out.
            container.RegisterType<IValvariaViewModel, VALVARIAInputModel>("ValvariaInputModel");
            container.RegisterType<IValvariaViewModel, VALVARIAPureComponentViewModel>("VALVARIAPureComponentViewModel");
            container.RegisterType<IValvariaViewModel, VALVARIADistillationViewModel>("VALVARIADistillationViewModel");
            // IsEditInput false is what makes the input read-only before EnableEdit.
            VALVARIAAssay assay = new VALVARIAAssay("Library crude") { IsFromLibrary = true, IsEditInput = false };
            VALVARIABasicViewModel assayNode = new VALVARIABasicViewModel();
            assayNode.SetDataObject(assay);
            VALVARIAFromLibraryInputModel library = new VALVARIAFromLibraryInputModel(container, aggregator) { Parent = assayNode, Name = "Input" };
            assayNode.Children.Add(library);
            Guid published = Guid.Empty;
            // true keeps a strong reference to the lambda; with a weak reference it could be
            // collected before the event is published.
            aggregator.GetEvent<VALVARIALibraryAssayEnableEditEvent>().Subscribe(a => published = a.AssayID, true);
            Assert.True(library.isInputReadOnly);

            // EnableEdit sets IsEditInput, replaces the library node in its parent's Children with
            // an input model of the same DataId, and publishes the assay's uuid.
            library.RunCommand("EnableEdit", null);

            Assert.True(assay.IsEditInput);
            Assert.False(library.isInputReadOnly);
            IValvariaViewModel input = Assert.Single(assayNode.Children);
            Assert.IsType<VALVARIAInputModel>(input);
            Assert.Equal(library.DataId, input.DataId);
            Assert.Equal(assay.uuid, published);
        }
    }
}
