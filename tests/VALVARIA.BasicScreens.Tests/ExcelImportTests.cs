/*
 * Writes workbooks with ClosedXML and runs them through the Excel reader, the assay builder and
 * the import view model. The reader returns a dictionary keyed by the sheet's position in the
 * workbook, counting the cover sheet as 1. Each value is a list of tables for the input summary,
 * pure components and distillation, with null where a section is unusable. A sheet whose
 * description labels don't match is left out and logged as an error. The builder turns those
 * tables into assays in the case and logs what it can't map. The view model lists the workbook's
 * assays and imports the chosen ones into the document's current case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using ClosedXML.Excel;
using Microsoft.Practices.Composite.Events;

namespace VALVARIA.BasicScreens.Tests
{
    public class ExcelImportTests : IDisposable
    {
        /// <summary>
        /// These labels are written to A1 to A11. The reader checks them, and one wrong label makes
        /// the whole sheet fail.
        /// </summary>
        private static readonly string[] Labels = new string[]
        {
            "Assay Name", "Loading Systems", "Assay ID", "PIMSTag", "Oil Field", "Country", "Region",
            "DataSourceName", "Page Number", "DataSourceYear", "Notes"
        };

        private readonly string _path = Path.Combine(Path.GetTempPath(), "i4a-" + Guid.NewGuid().ToString("N") + ".xlsx");

        public void Dispose()
        {
            File.Delete(_path);
        }

        /// <summary>
        /// An assay sheet in BelneLia format; wrongLabel spoils the label in A2.
        /// </summary>
        private static void WriteAssaySheet(IXLWorksheet ws, string assayName, bool wrongLabel, bool withSections)
        {
            for (int i = 0; i < Labels.Length; i++)
            {
                // Label i goes in row i + 1 of column A.
                ws.Cell(i + 1, 1).Value = Labels[i];
            }
            if (wrongLabel)
            {
                ws.Cell(2, 1).Value = "Loading System";
            }
            // Column B holds the values: name, loading systems, assay ID, country, region and
            // notes. Rows 4, 5, 8, 9 and 10 stay empty.
            ws.Cell(1, 2).Value = assayName;
            ws.Cell(2, 2).Value = "Sture";
            ws.Cell(3, 2).Value = "A-17";
            ws.Cell(6, 2).Value = "Norway";
            ws.Cell(7, 2).Value = "North Sea";
            ws.Cell(11, 2).Value = "sampled 2019";
            if (!withSections)
            {
                return;
            }

            // The spaces around the section title and after "API Gravity " are expected to be
            // trimmed before matching.
            ws.Cell(13, 1).Value = " Input Summary ";
            ws.Cell(13, 2).Value = "Unit";
            ws.Cell(13, 3).Value = "Value";
            ws.Cell(14, 1).Value = "API Gravity ";
            ws.Cell(14, 3).Value = 32.5;
            ws.Cell(15, 1).Value = "Distillate DMM Penetration";
            // The text "45" with unit dmm is expected back as 4.5 with unit mm.
            ws.Cell(15, 2).Value = "dmm";
            ws.Cell(15, 3).Value = "45";
            // "Moon Dust" is not in the reader's property list, so the summary keeps only two
            // rows.
            ws.Cell(16, 1).Value = "Moon Dust";
            ws.Cell(16, 3).Value = 1.0;

            ws.Cell(18, 1).Value = "Pure Components";
            ws.Cell(18, 2).Value = "Property";
            ws.Cell(18, 3).Value = "Unit";
            ws.Cell(18, 4).Value = "Whole crude";
            // C1 maps to Methane in the component list. Unobtainium is kept by the reader but
            // reported as unknown by the builder.
            ws.Cell(19, 1).Value = "C1";
            ws.Cell(19, 2).Value = "MassComposition";
            ws.Cell(19, 3).Value = "%";
            ws.Cell(19, 4).Value = 0.5;
            ws.Cell(20, 1).Value = "Unobtainium";
            ws.Cell(20, 2).Value = "MassComposition";
            ws.Cell(20, 3).Value = "%";
            ws.Cell(20, 4).Value = 1.0;

            // Curve type, basis and temperature unit become the table's extended properties. The
            // Percent/Temperature row heads the data rows.
            ws.Cell(22, 1).Value = "Distillation";
            ws.Cell(23, 1).Value = "Curve Type";
            ws.Cell(23, 2).Value = "TBP";
            ws.Cell(24, 1).Value = "Basis";
            ws.Cell(24, 2).Value = "Mass";
            ws.Cell(25, 1).Value = "Temperature Units";
            ws.Cell(25, 2).Value = "C";
            ws.Cell(26, 1).Value = "Percent";
            ws.Cell(26, 2).Value = "Temperature";
            ws.Cell(27, 1).Value = 10;
            ws.Cell(27, 2).Value = 150;
            ws.Cell(28, 1).Value = 50;
            ws.Cell(28, 2).Value = 350;
            // The 90 % row has no temperature. The reader gives DBNull, and the builder logs that
            // this yield is not supported.
            ws.Cell(29, 1).Value = 90;
        }

        /// <summary>
        /// A cover sheet, then "Crude A" (good) and "Crude B" (wrong label), both named Alpha in B1.
        /// </summary>
        private void WriteWorkbook()
        {
            using (XLWorkbook wb = new XLWorkbook())
            {
                // The cover sheet is never in the chosen sheets, but it still counts toward the
                // sheet numbers.
                wb.AddWorksheet("Cover").Cell(1, 1).Value = "Assays of the North Sea";
                WriteAssaySheet(wb.AddWorksheet("Crude A"), "Alpha", false, true);
                // Crude B uses the same assay name, so the view model lists it as "Alpha(1)".
                WriteAssaySheet(wb.AddWorksheet("Crude B"), "Alpha", true, true);
                wb.SaveAs(_path);
            }
        }

        /// <summary>
        /// The properties the program knows: the summary's, but not "Moon Dust".
        /// </summary>
        private static UnityContainer ReaderContainer()
        {
            UnityContainer container = new UnityContainer();
            container.RegisterInstance<IValvariaPropertyList>(new VALVARIAPropertyList(new VALVARIAProperty("API Gravity"), new VALVARIAProperty("Distillate DMM Penetration")));
            return container;
        }

        /// <summary>
        /// Adds what the builder and the import view model use: units, components, a document whose
        /// current case is the given one, the aggregator, and type registrations for the reader and
        /// the builder.
        /// </summary>
        private static UnityContainer MakeContainer(VALVARIACase valvariaCase)
        {
            UnityContainer container = ReaderContainer();
            container.RegisterInstance<IValvariaUnitTable>(new VALVARIAUnitTable(
                new VALVARIAUnitDimension("Temperature", new VALVARIAUnitValue("K"), new VALVARIAUnitValue("C", 1.0, 273.15))));
            container.RegisterInstance<IValvariaComponentList>(new VALVARIAComponentList(new VALVARIAComponent("Methane", "C1")));
            container.RegisterInstance<IValvariaDocument>(new VALVARIADocument { CurrentCase = valvariaCase });
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterType<IValvariaGetAssaysFromExcel, VALVARIAGetAssaysFromExcel>();
            container.RegisterType<IValvariaBuildAssaysFromDataSet, VALVARIABuildAssaysFromDataSet>();
            return container;
        }

        private static VALVARIACase MakeCase()
        {
            // MassComposition takes a string parameter, which holds the component name on each
            // component instance.
            VALVARIAProperty massComposition = new VALVARIAProperty("MassComposition") { ParameterType = ValvariaValueType.ValvariaValueString };
            return new VALVARIACase { PropertyList = new VALVARIAPropertyList(massComposition) };
        }

        [Fact]
        public void ImportReadsTheChosenSheetsSectionsAndLogsTheSheetThatFailsItsLabels()
        {
            WriteWorkbook();
            IValvariaGetAssaysFromExcel reader = new VALVARIAGetAssaysFromExcel(ReaderContainer());
            VALVARIADownloadLog log = new VALVARIADownloadLog();

            Dictionary<int, List<DataTable>> result = reader.GetAssaysFromExcel(_path, new List<string> { "Crude A", "Crude B" }, log);

            // Only Crude A, sheet 2, appears; the failing Crude B, sheet 3, has no key.
            Assert.Equal(new[] { 2 }, result.Keys.ToArray());
            List<DataTable> tables = result[2];
            Assert.Equal(3, tables.Count);

            DataTable summary = tables[0];
            Assert.Equal("Alpha", summary.TableName);
            Assert.Equal("Sture", summary.ExtendedProperties["Loading Systems"]);
            Assert.Equal("Norway", summary.ExtendedProperties["Country"]);
            Assert.Equal(new object[] { "API Gravity", string.Empty, 32.5 }, summary.Rows[0].ItemArray);
            Assert.Equal(new object[] { "Distillate DMM Penetration", "mm", 4.5 }, summary.Rows[1].ItemArray);
            Assert.Equal(2, summary.Rows.Count);

            DataTable pure = tables[1];
            Assert.Equal("Whole crude", pure.Columns[3].Caption);
            Assert.Equal(new object[] { "C1", "MassComposition", "%", 0.5 }, pure.Rows[0].ItemArray);
            Assert.Equal(2, pure.Rows.Count);

            DataTable distillation = tables[2];
            Assert.Equal("TBP", distillation.ExtendedProperties["Curve Type"]);
            Assert.Equal("Mass", distillation.ExtendedProperties["Basis"]);
            Assert.Equal("C", distillation.ExtendedProperties["Temperature Units"]);
            Assert.Equal(new object[] { 10.0, 150.0 }, distillation.Rows[0].ItemArray);
            Assert.Equal(new object[] { 90.0, DBNull.Value }, distillation.Rows[2].ItemArray);
            Assert.Equal(3, distillation.Rows.Count);

            Assert.True(reader.HasImportError);
            // The error line names the sheet and the file; no "converted" line is written for
            // Crude B.
            Assert.Contains(log.Lines, l => l.Contains("Crude B of " + Path.GetFileName(_path)) && l.Contains("Error"));
            Assert.Contains(log.Lines, l => l.Contains("converted Crude A"));
            Assert.DoesNotContain(log.Lines, l => l.Contains("converted Crude B"));
        }

        [Fact]
        public void MissingSectionsGiveNoTablesAndASheetWithoutSummaryBuildsNoAssay()
        {
            using (XLWorkbook wb = new XLWorkbook())
            {
                wb.AddWorksheet("Cover");
                IXLWorksheet ws = wb.AddWorksheet("Bare");
                WriteAssaySheet(ws, "Bare", false, true);
                // Clearing the "Whole crude" header voids the pure-components table. The "Basis?"
                // label voids the distillation section.
                ws.Cell(18, 4).Clear();
                ws.Cell(24, 1).Value = "Basis?";
                WriteAssaySheet(wb.AddWorksheet("Empty"), "Empty", false, false);
                wb.SaveAs(_path);
            }
            IValvariaGetAssaysFromExcel reader = new VALVARIAGetAssaysFromExcel(ReaderContainer());
            VALVARIADownloadLog log = new VALVARIADownloadLog();

            Dictionary<int, List<DataTable>> result = reader.GetAssaysFromExcel(_path, new List<string> { "Bare", "Empty" }, log);

            // Bare gives a summary and one null. Empty gives two nulls and is not counted as an
            // import error.
            Assert.Equal(2, result[2].Count);
            Assert.NotNull(result[2][0]);
            Assert.Null(result[2][1]);
            Assert.Equal(new DataTable[] { null, null }, result[3]);
            Assert.False(reader.HasImportError);

            VALVARIACase valvariaCase = MakeCase();
            List<IValvariaAssay> assays = new VALVARIABuildAssaysFromDataSet(MakeContainer(valvariaCase)).BuildAssays(valvariaCase, result, log);

            // Only Bare becomes an assay. Empty, with no summary, is only logged.
            Assert.Equal(new[] { "Bare" }, assays.Select(a => a.Name).ToArray());
            Assert.Equal(0, assays[0].ComponentData.Cuts.Length);
            Assert.Equal(0, assays[0].DistillationData.Cuts.Length);
            Assert.Contains(log.Lines, l => l.Contains("Sheet 3 has no Input Summary section"));
        }

        [Fact]
        public void BuildingAnAssaySetsItsDescriptionInputComponentsAndDistillation()
        {
            WriteWorkbook();
            IValvariaGetAssaysFromExcel reader = new VALVARIAGetAssaysFromExcel(ReaderContainer());
            VALVARIADownloadLog log = new VALVARIADownloadLog();
            Dictionary<int, List<DataTable>> tables = reader.GetAssaysFromExcel(_path, new List<string> { "Crude A" }, log);
            VALVARIACase valvariaCase = MakeCase();
            // An existing "Alpha" forces the built assay to take a different name that starts with
            // Alpha. Its description name stays "Alpha".
            valvariaCase.CreateAssay("Alpha");
            IValvariaBuildAssaysFromDataSet builder = new VALVARIABuildAssaysFromDataSet(MakeContainer(valvariaCase));

            List<IValvariaAssay> assays = builder.BuildAssays(valvariaCase, tables, log);

            IValvariaAssay assay = Assert.Single(assays);
            Assert.StartsWith("Alpha", assay.Name);
            Assert.NotEqual("Alpha", assay.Name);
            Assert.Contains(assay, valvariaCase.Assays);
            // The description takes Name from Assay Name, Description from Loading Systems,
            // SampleId from Assay ID, Region from Region and CharacterizationNotes from Notes.
            Assert.Equal("Alpha", assay.Description.Name);
            Assert.Equal("Sture", assay.Description.Description);
            Assert.Equal("A-17", assay.Description.SampleId);
            Assert.Equal("North Sea", assay.Description.Region);
            Assert.Equal("sampled 2019", assay.Description.CharacterizationNotes);

            IValvariaPropertiesForCutsTable input = assay.namedRawDataCuts["Input"];
            Assert.Equal("Whole crude", input.Cuts[0].Name);
            Assert.Equal("API Gravity", input.Properties[0].Property.Name);
            Assert.Equal(32.5, input[input.Cuts[0], input.Properties[0]].ValueInCurrentUnits);

            IValvariaPropertiesForCutsTable components = assay.ComponentData;
            Assert.Equal("Whole crude", components.Cuts[0].Name);
            IValvariaPropertyInstance methane = components.Properties.PropertyInstances.Single(p => p.Parameter.StringValue == "Methane");
            Assert.Equal("MassComposition", methane.Property.Name);
            Assert.Equal(0.5, components[components.Cuts[0], methane].ValueSI);
            Assert.Contains(log.Lines, l => l.Contains("pure component Unobtainium is not known"));

            IValvariaPropertiesForCutsTable distillation = assay.DistillationData;
            IValvariaCutDescription wholeCrude = Assert.Single(distillation.Cuts.Cuts);
            Assert.Equal("Whole crude", wholeCrude.Name);
            // The 50 % point becomes a "Distillation Mass @ X Pct" instance with parameter 50. Its
            // method is the curve type, TBP.
            IValvariaPropertyInstance at50 = distillation.Properties.PropertyInstances
                .Single(p => p.Property.Name == "Distillation Mass @ X Pct" && p.Parameter.ValueInCurrentUnits == 50.0);
            Assert.Equal("TBP", at50.Method);
            IValvariaUnitValue celsius = new VALVARIAUnitValue("C", 1.0, 273.15);
            Assert.Equal(350.0, distillation[wholeCrude, at50].GetValueInUnits(celsius), 9);
            // 350 C plus the 273.15 offset gives 623.15 in the K base.
            Assert.Equal(623.15, distillation[wholeCrude, at50].ValueSI, 9);
            Assert.Contains(log.Lines, l => l.Contains("Distillation Table's yeilds 90 is not supported."));
        }

        [Fact]
        public void ImportScreenListsTheWorkbooksAssaysAndImportsTheChosenOneIntoTheCurrentCase()
        {
            WriteWorkbook();
            VALVARIACase valvariaCase = MakeCase();
            UnityContainer container = MakeContainer(valvariaCase);
            IEventAggregator aggregator = container.Resolve<IEventAggregator>();
            List<VALVARIAAssayChangeEventArgs> published = new List<VALVARIAAssayChangeEventArgs>();
            // The true argument keeps the lambda subscriber referenced so it can't be collected
            // before the event fires.
            aggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(a => published.Add(a), true);
            VALVARIAImportAssayViewModel viewModel = new VALVARIAImportAssayViewModel(container, aggregator);

            viewModel.OpenWorkbook(_path);
            // OpenWorkbook lists both assay sheets, including Crude B, and renames the repeated
            // name to "Alpha(1)".
            Assert.Equal(new[] { "Alpha", "Alpha(1)" }, viewModel.AssayNames);

            // The case starts empty, so the imported assay keeps the name "Alpha" and becomes the
            // case's only assay. One change event names the assay's uuid and the case's uuid.
            List<IValvariaAssay> assays = viewModel.ImportAssays(new[] { "Alpha" });

            IValvariaAssay assay = Assert.Single(assays);
            Assert.Same(assay, Assert.Single(valvariaCase.Assays));
            Assert.Equal("Alpha", assay.Name);
            Assert.False(viewModel.HasImportError);
            Assert.Contains("converted Crude A", viewModel.LogText);
            Assert.Contains("built Alpha", viewModel.LogText);
            VALVARIAAssayChangeEventArgs args = Assert.Single(published);
            Assert.Equal(new[] { assay.uuid }, args.AssaysID);
            Assert.Equal(valvariaCase.uuid, args.CaseId);
        }
    }
}
