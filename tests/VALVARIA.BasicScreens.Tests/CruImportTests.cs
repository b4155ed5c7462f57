/*
 * Writes CRU text files to a temporary path, parses them with the CRU parser and builds an assay
 * from the parsed data through the CRU assay creator. A container supplies temperature units (K
 * base, C with an offset) and a two-component list. The tests check the mapped properties, the cut
 * bounds and the component compositions, and read the creator's report captured from Trace. Files
 * that break the format are expected to parse to null. xUnit calls Dispose after each test, which
 * deletes that test's file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;

namespace VALVARIA.BasicScreens.Tests
{
    public class CruImportTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps the files of concurrent tests apart.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), "i4b-" + Guid.NewGuid().ToString("N") + ".cru");

        public void Dispose()
        {
            File.Delete(_path);
        }

        private static IUnityContainer Container()
        {
            IUnityContainer container = new UnityContainer();
            // C is defined against the K base with factor 1.0 and offset 273.15. That is why the
            // cut bounds are read back through GetValueInUnits("C").
            container.RegisterInstance<IValvariaUnitTable>(new VALVARIAUnitTable(
                new VALVARIAUnitDimension("Temperature", new VALVARIAUnitValue("K"), new VALVARIAUnitValue("C", 1.0, 273.15))));
            // Only Propane and n-Butane are known, so the file's Neopentane has nothing to map to.
            container.RegisterInstance<IValvariaComponentList>(new VALVARIAComponentList(
                new VALVARIAComponent("Propane", "Propane"), new VALVARIAComponent("n-Butane", "n-Butane")));
            return container;
        }

        /// <summary>
        /// Single throws if the cut or property name is absent or repeated, which fails the calling
        /// test.
        /// </summary>
        private static double ValueOf(IValvariaPropertiesForCutsTable table, string cutName, string propertyName)
        {
            IValvariaCutDescription cut = table.Cuts.Cuts.Single(c => c.Name == cutName);
            IValvariaPropertyInstance ins = table.Properties.PropertyInstances.Single(p => p.Property.Name == propertyName);
            return table[cut, ins].ValueSI;
        }

        [Fact]
        public void ACruFileBecomesAnAssayWithTheMappedPropertiesCutsAndComponents()
        {
            // The layout is a timestamp line, then "$" sections. Each item has a
            // "code;description;" line followed by "temperature;value unit" lines. A leading ";"
            // means no temperature, as for whole-crude values.
            File.WriteAllLines(_path, new[]
            {
                "2024-05-01 08:00",
                "$General",
                "NAME;Crude name;",
                ";Test Crude",
                "$WholeCrude",
                "API GRAVITY;API gravity;",
                ";33.5",
                "N-PARAFFINS;Normal paraffins;",
                ";12 WT%",
                "COLOR;Colour;",
                ";2",
                "$LightEnds",
                "C3;Propane;",
                ";0.5 WT%",
                "NC4;Normal Butane;",
                ";1.25 WT%",
                "NEC5;Neopentane;",
                ";0.1 WT%",
                "$Distillate",
                "SULFUR;Sulfur;",
                "180 C;0.05 WT%",
                "250 C;0.4 WT%",
                "$Residue",
                "SULFUR;Sulfur;",
                "350 C;3.2 WT%",
            });

            VALVARIACruData data = VALVARIACruParser.ParseCRUFile(_path);
            Assert.Equal(new DateTime(2024, 5, 1, 8, 0, 0), data.DateTime);
            // The assay name is read from the General section's NAME item.
            string name = VALVARIACruParser.GetAssayName(data);
            Assert.Equal("Test Crude", name);

            VALVARIACase valvariaCase = new VALVARIACase();
            IValvariaAssay assay = VALVARIACreateAssayService.CreateAssay(valvariaCase, name);
            new VALVARIACruAssayCreator(Container(), new EventAggregator()).BuildAssayFromCru(valvariaCase, assay, data);

            IValvariaPropertiesForCutsTable input = assay.namedRawDataCuts["Input"];
            // Whole crude comes first. The distillate temperatures 180 and 250 give IBP-180 C and
            // 180-250 C, and the residue's 350 gives 350+ C.
            Assert.Equal(new[] { "Whole crude", "IBP-180 C", "180-250 C", "350+ C" }, input.Cuts.Cuts.Select(c => c.Name));
            // API GRAVITY maps to StdLiquidDensity and N-PARAFFINS to ParaffinsByWt. COLOR is
            // dropped. The distillate and residue SULFUR items share one SulfurByWt instance.
            Assert.Equal(new[] { "StdLiquidDensity", "ParaffinsByWt", "SulfurByWt" }, input.Properties.PropertyInstances.Select(p => p.Property.Name));
            // The 33.5 is stored unchanged even though the property is StdLiquidDensity.
            Assert.Equal(33.5, ValueOf(input, "Whole crude", "StdLiquidDensity"));
            Assert.Equal(12, ValueOf(input, "Whole crude", "ParaffinsByWt"));
            Assert.Equal(0.05, ValueOf(input, "IBP-180 C", "SulfurByWt"));
            Assert.Equal(0.4, ValueOf(input, "180-250 C", "SulfurByWt"));
            Assert.Equal(3.2, ValueOf(input, "350+ C", "SulfurByWt"));

            IValvariaCutDescription second = input.Cuts[2];
            // A tolerance of six digits is used because the bounds are stored in K and converted
            // back to C.
            Assert.Equal(180, second.LowerTemperature.GetValueInUnits("C"), 6);
            Assert.Equal(250, second.UpperTemperature.GetValueInUnits("C"), 6);
            Assert.Equal(VALVARIAPreDefineValue.IBP, input.Cuts[1].LowerTemperature.ValueSI);
            Assert.Equal(350, input.Cuts[3].LowerTemperature.GetValueInUnits("C"), 6);
            Assert.Equal(VALVARIAPreDefineValue.FBP, input.Cuts[3].UpperTemperature.ValueSI);

            IValvariaPropertiesForCutsTable components = assay.ComponentData;
            IValvariaCutDescription wholeCrude = components.Cuts[0];
            // Each component gets one MassComposition instance, and its string parameter holds the
            // component name. C3 becomes Propane and NC4 becomes n-Butane.
            Assert.Equal(new[] { "Propane", "n-Butane" }, components.Properties.PropertyInstances.Select(p => p.Parameter.StringValue));
            Assert.All(components.Properties.PropertyInstances, p => Assert.Equal("MassComposition", p.Property.Name));
            Assert.Equal(new[] { 0.5, 1.25 }, components.Properties.PropertyInstances.Select(p => components[wholeCrude, p].ValueSI));
        }

        [Fact]
        public void TheReportTellsWhatWasNotImported()
        {
            // COLOR and NEC5 are unmapped, and the distillate sulfur line carries no temperature.
            // The expected report calls distillation erroneous, and nothing reaches the input
            // table.
            File.WriteAllLines(_path, new[]
            {
                "2024-05-01 08:00",
                "$WholeCrude",
                "COLOR;Colour;",
                ";2",
                "$LightEnds",
                "NEC5;Neopentane;",
                ";0.1 WT%",
                "$Distillate",
                "SULFUR;Sulfur;",
                ";0.4 WT%",
            });
            VALVARIACase valvariaCase = new VALVARIACase();
            IValvariaAssay assay = VALVARIACreateAssayService.CreateAssay(valvariaCase, "A");
            VALVARIACruAssayCreator creator = new VALVARIACruAssayCreator(Container(), new EventAggregator());
            creator.BuildAssayFromCru(valvariaCase, assay, VALVARIACruParser.ParseCRUFile(_path));

            // The report is written through Trace, so a listener on a StringWriter captures it. It
            // is removed in finally so that later tests do not write into this writer.
            StringWriter writer = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(writer);
            Trace.Listeners.Add(listener);
            try
            {
                creator.Report();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            string report = writer.ToString();
            Assert.Contains("Input summary: Warning", report);
            Assert.Contains("COLOR (Colour) in WholeCrude is not mapped", report);
            Assert.Contains("NEC5 (Neopentane) in LightEnds is not mapped", report);
            Assert.Contains("Distillation: Errorneous", report);
            Assert.Empty(assay.namedRawDataCuts["Input"].Properties.PropertyInstances);
        }

        [Fact]
        public void AFileThatIsNotCruGivesNull()
        {
            // The first two files are rejected for a comma layout without a timestamp and for an
            // unknown section name. The third is rejected for a value line before any section.
            File.WriteAllLines(_path, new[] { "Name,Value", "Sulfur,1.9" });
            Assert.Null(VALVARIACruParser.ParseCRUFile(_path));

            File.WriteAllLines(_path, new[] { "2024-05-01 08:00", "$Gasoline", "SULFUR;Sulfur;", ";1" });
            Assert.Null(VALVARIACruParser.ParseCRUFile(_path));

            File.WriteAllLines(_path, new[] { "2024-05-01 08:00", ";1", "$WholeCrude" });
            Assert.Null(VALVARIACruParser.ParseCRUFile(_path));
        }
    }
}
