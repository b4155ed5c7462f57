/*
 * Tests the conversion of converter workbooks into a user assay library. Each test writes
 * workbooks with ClosedXML into a temporary folder that belongs to the test instance and is
 * deleted, with all its contents, by Dispose. Container prepares a library manager whose single
 * library the test keeps. Convert then builds the view model without running its constructor, sets
 * its container, file names, source and seller, and invokes the private Parser with the library
 * path. The checks read that library: its names and flags, and each converted assay's cut,
 * component and whole crude tables.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using ClosedXML.Excel;

namespace VALVARIA.BasicScreens.Tests
{
    /// <summary>
    /// The .aal conversion (VALVARIAOpenFileViewModel's Parser), run where its path loads no WPF
    /// type: the view model's constructor validates Source and Seller through a WPF
    /// ValidationRule, and the convert command opens a save dialog, so the test makes the view
    /// model without its constructor and calls Parser with the library's path.
    /// </summary>
    public class OpenFileConversionTests : IDisposable
    {
        /// <summary>
        /// A new Guid per test instance keeps each test's files apart; Dispose removes the folder
        /// recursively.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "i4c-" + Guid.NewGuid().ToString("N"));

        public OpenFileConversionTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A converter workbook: sheet 1 the yield curves (column B left empty), sheet 2 the cut
        /// properties, sheet 3 the GC, sheet 4 the whole crude properties.
        /// </summary>
        private string WriteWorkbook(string assayName)
        {
            // The file is named after assayName, which is also written to B2.
            string path = Path.Combine(_folder, assayName + ".xlsx");
            using (XLWorkbook workbook = new XLWorkbook())
            {
                IXLWorksheet yields = workbook.AddWorksheet("Yields");
                // B1 holds the description, B2 the assay name and B4 the country; the first test
                // reads all three back.
                yields.Cell(1, 2).Value = "A test crude";
                yields.Cell(2, 2).Value = assayName;
                yields.Cell(4, 2).Value = "Norway";
                // Row 10 names the yield property for columns C and D, and row 12 gives their
                // units; data rows follow the temperature header in row 17.
                yields.Cell(10, 3).Value = "CutYieldByWt";
                yields.Cell(10, 4).Value = "CutYieldByVol";
                yields.Cell(12, 3).Value = "%";
                yields.Cell(12, 4).Value = "%";
                yields.Cell(17, 1).Value = "Temperature (Celsius)";
                // Cut ends at 100 and 200 C with cumulative yields 10/12 and 30/33, which become
                // per-cut 10/12 and 20/21.
                yields.Cell(18, 1).Value = 100;
                yields.Cell(18, 3).Value = 10;
                yields.Cell(18, 4).Value = 12;
                yields.Cell(19, 1).Value = 200;
                yields.Cell(19, 3).Value = 30;
                yields.Cell(19, 4).Value = 33;

                IXLWorksheet properties = workbook.AddWorksheet("Properties");
                // Density column: name in row 6, dimension in row 7, unit in row 8; 850 lands in
                // the first cut and 900 in the second.
                properties.Cell(6, 2).Value = "Density";
                properties.Cell(7, 2).Value = "MassDensity";
                properties.Cell(8, 2).Value = "kg/m3";
                properties.Cell(12, 1).Value = "Temperature (Celsius)";
                properties.Cell(13, 1).Value = 50;
                properties.Cell(13, 2).Value = 850;
                properties.Cell(14, 1).Value = 150;
                properties.Cell(14, 2).Value = 900;

                IXLWorksheet gc = workbook.AddWorksheet("GC");
                gc.Cell(2, 2).Value = "Wt %";
                // "Methane" matches the component registered in Container; C99 matches none, and
                // only methane gets an instance.
                gc.Cell(3, 1).Value = "C1: Methane";
                gc.Cell(3, 2).Value = 0.5;
                gc.Cell(4, 1).Value = "C99: Unknown";
                gc.Cell(4, 2).Value = 1;

                IXLWorksheet crude = workbook.AddWorksheet("Crude");
                // Sulfur in the Percent dimension with unit %, and its value in column H; the 1.2
                // ends up in the merged whole crude cut.
                crude.Cell(2, 2).Value = "Sulfur";
                crude.Cell(2, 3).Value = "Percent";
                crude.Cell(2, 4).Value = "%";
                crude.Cell(2, 8).Value = 1.2;
                workbook.SaveAs(path);
            }
            return path;
        }

        private static void Convert(IUnityContainer container, string libraryPath, params string[] workbooks)
        {
            // GetUninitializedObject runs no constructor, so every field starts at its default
            // until set below.
            VALVARIAOpenFileViewModel viewModel = (VALVARIAOpenFileViewModel)RuntimeHelpers.GetUninitializedObject(typeof(VALVARIAOpenFileViewModel));
            viewModel.UnityContainer = container;
            viewModel.FileNames = new ObservableCollection<string>(workbooks);
            // The private fields are set directly; the library's privilege comes out as
            // "Source=Lab1;Seller=Acme".
            typeof(VALVARIAOpenFileViewModel).GetField("_source", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(viewModel, "Lab1");
            typeof(VALVARIAOpenFileViewModel).GetField("_seller", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(viewModel, "Acme");
            MethodInfo parser = typeof(VALVARIAOpenFileViewModel).GetMethod("Parser", BindingFlags.Instance | BindingFlags.NonPublic);
            try
            {
                parser.Invoke(viewModel, new object[] { libraryPath });
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the parser's own exception so the failure shows it rather than the
                // reflection wrapper; the throw resets its stack trace.
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// A container with the host's services; the library of libraryPath is created and loaded
        /// ahead, so the test keeps it after the conversion drops it from the manager.
        /// </summary>
        private static IUnityContainer Container(VALVARIACaseManager caseManager, string libraryPath, out VALVARIAAssayLibrary library)
        {
            UnityContainer container = new UnityContainer();
            container.RegisterInstance<IValvariaCaseManager>(caseManager);
            // The converter's dimensions: C offset from K by 273.15, and g/cm3 at a factor of 1000
            // over kg/m3.
            container.RegisterInstance<IValvariaUnitTable>(new VALVARIAUnitTable(
                new VALVARIAUnitDimension("Temperature", new VALVARIAUnitValue("K"), new VALVARIAUnitValue("C", 1.0, 273.15)),
                new VALVARIAUnitDimension("Percent", new VALVARIAUnitValue("%")),
                new VALVARIAUnitDimension("MassDensity", new VALVARIAUnitValue("kg/m3"), new VALVARIAUnitValue("g/cm3", 1000.0))));
            container.RegisterInstance<IValvariaComponentList>(new VALVARIAComponentList(new VALVARIAComponent("Methane", "Methane")));
            VALVARIAAssayLibraryManager manager = new VALVARIAAssayLibraryManager();
            string folder = Path.GetDirectoryName(libraryPath).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(libraryPath).ToLowerInvariant();
            // Created and then loaded with the same lower-cased folder and name; Single throws
            // unless exactly one library is loaded.
            manager.CreateUserLibrary(folder, name);
            manager.LoadUserLibrary(folder, name);
            library = (VALVARIAAssayLibrary)manager.UserLibraries.Values.Single();
            container.RegisterInstance<IValvariaAssayLibraryManager>(manager);
            return container;
        }

        private static double Value(IValvariaPropertiesForCutsTable table, IValvariaCutDescription cut, string propertyName)
        {
            // Single throws unless the table holds exactly one instance of the property.
            IValvariaPropertyInstance instance = table.Properties.PropertyInstancesForProperty(propertyName).Single();
            return table[cut, instance].ValueSI;
        }

        [Fact]
        public void Parser_ConvertsEachWorkbookIntoAReadOnlyLibrary()
        {
            string libraryPath = Path.Combine(_folder, "Out.aal");
            VALVARIACaseManager caseManager = new VALVARIACaseManager();
            VALVARIAAssayLibrary library;
            IUnityContainer container = Container(caseManager, libraryPath, out library);

            // The library is created before the conversion, so Parser adds to it and then closes
            // it.
            Convert(container, libraryPath, WriteWorkbook("Crude"));

            Assert.Equal(new[] { "Crude" }, library.AssayNames);
            Assert.True(library.IsReadOnly);
            Assert.True(library.IsClosed);
            Assert.Equal("Source=Lab1;Seller=Acme", library.Privilege);
            // The case keeps no assay; the conversion writes only to the library.
            Assert.Empty(caseManager.CurrentCase.Assays);

            IValvariaAssay assay = library["Crude"];
            Assert.False(assay.IsEditInput);
            Assert.Equal("A test crude", assay.Description.Description);
            Assert.Equal("Norway", assay.Description.Country);

            // Yield cells are cumulative; the curves keep their columns though column B is empty.
            IValvariaPropertiesForCutsTable microCuts = assay.MicroCuts;
            // Two cuts from the two yield rows: the first starts at IBP, the second spans 100 to
            // 200 C.
            Assert.Equal(2, microCuts.Cuts.Length);
            IValvariaCutDescription first = microCuts.Cuts[0];
            IValvariaCutDescription second = microCuts.Cuts[1];
            Assert.Equal(VALVARIAPreDefineValue.IBP, first.LowerTemperature.ValueSI);
            Assert.Equal(200.0, second.UpperTemperature.GetValueInUnits("C"), 6);
            Assert.Equal(100.0, second.LowerTemperature.GetValueInUnits("C"), 6);
            Assert.Equal(10.0, Value(microCuts, first, "CutYieldByWt"), 6);
            // Per-cut yields are the differences of the cumulative cells: 30 − 10 = 20 by weight,
            // 33 − 12 = 21 by volume.
            Assert.Equal(20.0, Value(microCuts, second, "CutYieldByWt"), 6);
            Assert.Equal(12.0, Value(microCuts, first, "CutYieldByVol"), 6);
            Assert.Equal(21.0, Value(microCuts, second, "CutYieldByVol"), 6);
            Assert.Equal(850.0, Value(microCuts, first, "Density"), 6);
            Assert.Equal(900.0, Value(microCuts, second, "Density"), 6);

            IValvariaPropertiesForCutsTable components = assay.ComponentData;
            IValvariaPropertyInstance methane = Assert.Single(components.Properties.PropertyInstances);
            Assert.Equal("Methane", methane.Parameter.StringValue);
            Assert.Equal(0.5, components[components.Cuts[0], methane].ValueSI, 6);

            IValvariaPropertiesForCutsTable merged = assay.MergedRawData;
            IValvariaCutDescription wholeCrude = Assert.Single(merged.Cuts.Cuts);
            Assert.Equal("WholeCrude", wholeCrude.Name);
            Assert.Equal(1.2, Value(merged, wholeCrude, "Sulfur"), 6);
        }

        [Fact]
        public void Parser_CountsAWorkbookThatThrowsAsFailedAndStillFinishesTheLibrary()
        {
            string libraryPath = Path.Combine(_folder, "Out.aal");
            VALVARIACaseManager caseManager = new VALVARIACaseManager();
            VALVARIAAssayLibrary library;
            IUnityContainer container = Container(caseManager, libraryPath, out library);
            string broken = WriteWorkbook("Broken");
            using (XLWorkbook workbook = new XLWorkbook(broken))
            {
                // Without the GC and Crude sheets, this workbook throws during conversion.
                workbook.Worksheet("GC").Delete();
                workbook.Worksheet("Crude").Delete();
                workbook.Save();
            }

            // The broken workbook goes first, and the good one still converts after it; the
            // library still ends closed.
            Convert(container, libraryPath, broken, WriteWorkbook("Crude"));

            Assert.Equal(new[] { "Crude" }, library.AssayNames);
            Assert.True(library.IsClosed);
            Assert.Empty(caseManager.CurrentCase.Assays);
        }

        [Fact]
        public void Parser_NamesAnAssayAfterTheSheetWhenTheCaseHoldsItsNameAndASuffixedOne()
        {
            string libraryPath = Path.Combine(_folder, "Out.aal");
            VALVARIACaseManager caseManager = new VALVARIACaseManager();
            caseManager.CurrentCase = caseManager.NewCase();
            // The case holds Crude and Crude 1, and the library holds Crude, so the entry becomes
            // Crude 2.
            caseManager.CurrentCase.CreateAssay("Crude");
            caseManager.CurrentCase.CreateAssay("Crude 1");
            VALVARIAAssayLibrary library;
            IUnityContainer container = Container(caseManager, libraryPath, out library);
            library.AddToLibrary(new VALVARIAAssay("Crude"));

            Convert(container, libraryPath, WriteWorkbook("Crude"));

            // The library holds "Crude" already, so the converted assay keeps its case name.
            Assert.Equal(new[] { "Crude", "Crude 2" }, library.AssayNames);
            Assert.Equal("Crude", library["Crude 2"].Description.Name);
        }

        [Fact]
        public void Parser_KeepsTheSuffixedNameOfAnAssayTheLibraryHoldsAlready()
        {
            string libraryPath = Path.Combine(_folder, "Out.aal");
            VALVARIACaseManager caseManager = new VALVARIACaseManager();
            VALVARIAAssayLibrary library;
            IUnityContainer container = Container(caseManager, libraryPath, out library);
            // Here the case holds neither name; the library's Crude makes the new entry Crude - 1,
            // and its description keeps that suffixed name.
            library.AddToLibrary(new VALVARIAAssay("Crude"));

            Convert(container, libraryPath, WriteWorkbook("Crude"));

            // The entry is not renamed back to the sheet name the library holds.
            Assert.Equal(new[] { "Crude", "Crude - 1" }, library.AssayNames);
            Assert.Equal("Crude - 1", library["Crude - 1"].Description.Name);
        }
    }
}
