/*
 * Covers the report template container (filling, validation and a JSON round trip), the report
 * wizard's cut step, two private .inp export steps reached by reflection, and the planning CSV
 * export driven through its wizard. Each test builds its own case on a unit table whose
 * temperature dimension has C and K, with C offset by 273.15. Assays are characterized first
 * wherever the code under test reads characterized tables. Helpers create cuts in Celsius or at
 * IBP/FBP, and build a container holding the document, the units and a component list of Propane
 * and Benzene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace VALVARIA.BasicScreens.Tests
{
    /// <summary>
    /// The report template container, the report's cut step, the .inp export and the planning
    /// CSV export. The report's .xlsx itself is written by VALVARIAGenerateReportViewModel, whose
    /// fields are WPF types (FontWeight), so it cannot be loaded here.
    /// </summary>
    public class ReportsAndExportsTests
    {
        private static VALVARIAUnitTable Units()
        {
            // C is listed first, with factor 1.0 and offset 273.15 against K; the fill test
            // expects C as the case's temperature unit.
            return new VALVARIAUnitTable(
                new VALVARIAUnitDimension("Temperature", new VALVARIAUnitValue("C", 1.0, 273.15), new VALVARIAUnitValue("K")),
                new VALVARIAUnitDimension("Percent", new VALVARIAUnitValue("%")));
        }

        private static IUnityContainer Container(IValvariaCase valvariaCase, IValvariaUnitTable units)
        {
            IUnityContainer container = new UnityContainer();
            container.RegisterInstance<IValvariaDocument>(new VALVARIADocument { CurrentCase = valvariaCase });
            container.RegisterInstance<IValvariaUnitTable>(units);
            // Propane and Benzene are the components named by the template's GC property and by
            // the planning component map.
            container.RegisterInstance<IValvariaComponentList>(new VALVARIAComponentList(new VALVARIAComponent("Propane", "Propane"), new VALVARIAComponent("Benzene", "Benzene")));
            return container;
        }

        private static IValvariaCutDescription Cut(IValvariaPropertiesForCutsTable table, string name, double lowerC, double upperC)
        {
            IValvariaCutDescription cut = table.Cuts.CreateCut();
            cut.Name = name;
            // Infinite bounds mark the open ends and are written in SI as IBP or FBP; finite
            // bounds are set in C.
            if (double.IsNegativeInfinity(lowerC)) { cut.LowerTemperature.ValueSI = VALVARIAPreDefineValue.IBP; } else { cut.LowerTemperature.SetValueInUnits(lowerC, "C"); }
            if (double.IsPositiveInfinity(upperC)) { cut.UpperTemperature.ValueSI = VALVARIAPreDefineValue.FBP; } else { cut.UpperTemperature.SetValueInUnits(upperC, "C"); }
            return cut;
        }

        /// <summary>
        /// Characterizes the assay through the characterization service, its property table
        /// stored as a characterization run stores it.
        /// </summary>
        private static void Characterize(IValvariaCase valvariaCase, IValvariaUnitTable units, IValvariaAssay assay)
        {
            // Characterizes a one-assay list with a fresh container built for the case and units.
            new VALVARIACharacterization(Container(valvariaCase, units), null).CharacterizeAssayInParallel(new List<IValvariaAssay> { assay }, null, false, true, false);
        }

        /// <summary>
        /// A template with the built-in Whole Crude cut, a Naphtha cut, a GC cut property (for
        /// Benzene), two general information items and a whole-crude property.
        /// </summary>
        private static VALVARIAAssayReportContainer Template(IValvariaCase valvariaCase)
        {
            VALVARIAAssayReportContainer template = new VALVARIAAssayReportContainer();
            // Filling the template from itself adds the built-in Whole Crude cut and the case's
            // temperature unit.
            template.FillNewTemplateContainer(valvariaCase, template);
            VALVARIAPropertyParameter benzene = new VALVARIAPropertyParameter { PropertyName = "GCComposition", Group = "GC Properties", ParameterObjectValue = "Benzene" };
            template.CutProperties.Add(benzene);
            // The property is related to the cuts already present, then the new cut is related to
            // the properties present, so every property-cut pair has a relation.
            template.AddRelation(benzene);
            template.AddRelationAndCutItemByCut(new CutItem { CutName = "Naphtha", IVT = "50", FVT = "150", Type = " " });
            template.GeneralInfo.AddRange(new[] { "Name", "Notes" });
            template.WholeCrudeProperties.Add(new VALVARIAPropertyParameter { PropertyName = "SulfurByWt", Group = "Sulfur" });
            // Holds one selection flag per whole-crude property, kept in step with
            // WholeCrudeProperties.
            template.WholeCrudePropertieSelected.Add(true);
            // "By mass" is accepted; the validation test shows that "mass" is rejected.
            template.PureComponentBasis = "By mass";
            return template;
        }

        [Fact]
        public void ReportTemplate_ExportedAndLoaded_KeepsItsCutsRelationsAndComponentParameter()
        {
            VALVARIACase valvariaCase = new VALVARIACase { CurrentUnits = Units() };
            VALVARIAAssayReportContainer template = Template(valvariaCase);
            string error = string.Empty;
            Assert.True(template.ValidateTemplateContainerFormat(valvariaCase, ref error));

            string path = Path.Combine(Path.GetTempPath(), "i15-template-" + Guid.NewGuid() + ".json");
            try
            {
                // Round-trips the template through a JSON file with the utility's serializer; the
                // finally block deletes the file even when an assertion fails.
                File.WriteAllText(path, VALVARIAUtility.GetJsonByObject(template, typeof(VALVARIAAssayReportContainer)));
                VALVARIAAssayReportContainer loaded = (VALVARIAAssayReportContainer)VALVARIAUtility.GenerateObjectByJsonFile(path, typeof(VALVARIAAssayReportContainer));

                Assert.True(loaded.ValidateTemplateContainerFormat(valvariaCase, ref error));
                Assert.Equal(new[] { "Whole Crude", "Naphtha" }, loaded.CutInfo.Select(c => c.CutName));
                Assert.Equal("Benzene", loaded.CutProperties[0].ParameterObjectValue);
                Assert.True(loaded.IsRelationSelected(loaded.CutProperties[0], "Naphtha"));
                // 50 and 150 are Naphtha's IVT and FVT strings parsed to numbers; Whole Crude adds
                // no temperatures.
                Assert.Equal(new List<double> { 50, 150 }, loaded.GetDoubleTemp());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ReportTemplate_Validation_RejectsAMissingRelationAndAnUnknownBasis()
        {
            VALVARIACase valvariaCase = new VALVARIACase { CurrentUnits = Units() };
            string error = string.Empty;

            VALVARIAAssayReportContainer missingRelation = Template(valvariaCase);
            // Removing one relation leaves a property-cut pair without one, which validation
            // rejects.
            missingRelation.CutPropertyRelation.RemoveAt(1);
            Assert.False(missingRelation.ValidateTemplateContainerFormat(valvariaCase, ref error));

            VALVARIAAssayReportContainer unknownBasis = Template(valvariaCase);
            unknownBasis.PureComponentBasis = "mass";
            Assert.False(unknownBasis.ValidateTemplateContainerFormat(valvariaCase, ref error));
        }

        [Fact]
        public void ReportTemplate_FilledFromAnother_GetsTheCaseTemperatureUnit()
        {
            VALVARIACase valvariaCase = new VALVARIACase { CurrentUnits = Units() };
            VALVARIAAssayReportContainer invalidOne = new VALVARIAAssayReportContainer();
            VALVARIAAssayReportContainer fresh = new VALVARIAAssayReportContainer();

            // The target passed in is filled, not the instance the call is made on, so the empty
            // fresh container gets the case's C unit.
            invalidOne.FillNewTemplateContainer(valvariaCase, fresh);

            Assert.Equal("C", fresh.CutTemperatureUnit);
        }

        [Fact]
        public void ReportCutStep_InsertCut_AddsUniquelyNamedCutsRelatedToEveryCutProperty()
        {
            VALVARIACase valvariaCase = new VALVARIACase { CurrentUnits = Units() };
            VALVARIAAssayReportContainer template = Template(valvariaCase);
            // Builds the wizard, step and cut view model chain through Parent and Children,
            // matching the wizard's real structure; the cut view model reaches the template
            // through it.
            VALVARIAWizardViewModel wizard = new VALVARIAWizardViewModel();
            wizard.SetDataObject(template);
            VALVARIASetCutPropertyViewModel step = new VALVARIASetCutPropertyViewModel { Parent = wizard };
            wizard.Children.Add(step);
            VALVARIACutDefineViewModel cuts = new VALVARIACutDefineViewModel { Parent = step };
            step.Children.Add(cuts);

            // Each insert names the new cut after its zero-based position: after Whole Crude (0)
            // and Naphtha (1) come Cut 2 and Cut 3.
            cuts.RunCommand("InsertCut", null);
            cuts.RunCommand("InsertCut", null);

            Assert.Equal(new[] { "Whole Crude", "Naphtha", "Cut 2", "Cut 3" }, template.CutInfo.Select(c => c.CutName));
            // Every real cut property relates to all four cuts, so the relation count is the
            // property count times 4.
            Assert.Equal(template.GetRealCutPropertiesFromContainer().Count * 4, template.CutPropertyRelation.Count);
            // The command writes its answer into Result: the name Naphtha is already taken, and
            // 50-150 is already Naphtha's range.
            VALVARIACommandGeneralResult sameName = new VALVARIACommandGeneralResult { Parameter = "Naphtha" };
            cuts.RunCommand("IsCutNameSame", sameName);
            Assert.Equal(true, sameName.Result);
            VALVARIACommandGeneralResult sameRange = new VALVARIACommandGeneralResult { Parameter = new List<string> { "50", "150" } };
            cuts.RunCommand("IsSameTemperatureRange", sameRange);
            Assert.Equal(true, sameRange.Result);
        }

        [Fact]
        public void InpExport_DataTable_KeepsEachViscosityTemperatureApart()
        {
            // GetViscCurves writes the KVISC curves with System.Windows.Point (WPF); the table it
            // reads them from is built one step before.
            VALVARIAUnitTable units = Units();
            VALVARIACase valvariaCase = new VALVARIACase { CurrentUnits = units };
            IValvariaAssay assay = valvariaCase.CreateAssay("A");
            IValvariaPropertiesForCutsTable input = assay.namedRawDataCuts["Input"];
            IValvariaCutDescription light = Cut(input, "Light", 20, 150);
            // Two instances of one property differ only in their temperature parameter: 313.15 K
            // and 373.15 K, which are 40 C and 100 C, or 104 F and 212 F.
            IValvariaPropertyInstance at104F = input.Properties.CreatePropertyInstance("KinematicViscosity");
            at104F.Parameter.ValueSI = 313.15;
            IValvariaPropertyInstance at212F = input.Properties.CreatePropertyInstance("KinematicViscosity");
            at212F.Parameter.ValueSI = 373.15;
            // Cell values are in SI, m2/s, so 2.0e-6 is 2 cSt and 0.8e-6 is 0.8 cSt.
            input.CreateAt(light, at104F).ValueSI = 2.0e-6;
            input.CreateAt(light, at212F).ValueSI = 0.8e-6;
            Characterize(valvariaCase, units, assay);
            VALVARIAToPlusInpFileViewModel export = new VALVARIAToPlusInpFileViewModel { UnityContainer = Container(valvariaCase, units) };
            // GetDataTable is private and is reached by reflection; if it were renamed, GetMethod
            // would return null and the Invoke call would throw.
            MethodInfo getDataTable = typeof(VALVARIAToPlusInpFileViewModel).GetMethod("GetDataTable", BindingFlags.Instance | BindingFlags.NonPublic);

            IValvariaPropertiesForCutsTable table = (IValvariaPropertiesForCutsTable)getDataTable.Invoke(export, new object[] { assay, false });

            // Each temperature keeps its own cell in the returned table; the two values are not
            // merged.
            Assert.Equal(2.0e-6, table[light, at104F].ValueSI);
            Assert.Equal(0.8e-6, table[light, at212F].ValueSI);
        }

        [Fact]
        public void InpExport_PetroPropList_NamesEachMappedPropertyOnceWithItsExtrapolation()
        {
            // CreateInpStr builds its curves with System.Windows.Point (WPF), so the .inp text is
            // tested through the PETRO-PROP block it writes from the property map.
            VALVARIAUnitTable units = Units();
            VALVARIACase valvariaCase = new VALVARIACase { CurrentUnits = units };
            IValvariaAssay assay = valvariaCase.CreateAssay("A");
            // Uses a bare table, because GetPropList reads the property map from the table it is
            // given.
            VALVARIAPropertiesForCutsTable table = new VALVARIAPropertiesForCutsTable();
            ((VALVARIAProperty)table.Properties.CreatePropertyInstance("SulfurByWt").Property).ExtrapolationAboveRange = "Linear";
            ((VALVARIAProperty)table.Properties.CreatePropertyInstance("KinematicViscosity").Property).ExtrapolationAboveRange = "None";
            // A second KinematicViscosity instance, together with the repeated KVISC in the list,
            // checks that each name is written once.
            table.Properties.CreatePropertyInstance("KinematicViscosity");
            VALVARIAToPlusInpFileViewModel export = new VALVARIAToPlusInpFileViewModel { UnityContainer = Container(valvariaCase, units) };
            MethodInfo getPropList = typeof(VALVARIAToPlusInpFileViewModel).GetMethod("GetPropList", BindingFlags.Instance | BindingFlags.NonPublic);

            // Trace: SULFUR comes first and ends with " /  &" to continue the block. KVISC is
            // written once, last, without the continuation, and the text ends with a newline and
            // eight spaces.
            string text = (string)getPropList.Invoke(export, new object[] { assay, table, new List<string> { "SULFUR", "KVISC", "KVISC" } });

            Assert.Equal("    PETRO-PROP PROP-NAME=SULFUR EXTRAPOLATE=YES /  &" + Environment.NewLine
                + "        PROP-NAME=KVISC EXTRAPOLATE=NO " + Environment.NewLine + "        ", text);
        }

        [Fact]
        public void PlanningCsvExport_WritesTheTickedCharacterizedAssaysThroughTheMappings()
        {
            VALVARIAUnitTable units = Units();
            VALVARIACase valvariaCase = new VALVARIACase { CurrentUnits = units };
            foreach (string name in new[] { "A", "B", "C" })
            {
                IValvariaAssay assay = valvariaCase.CreateAssay(name);
                // n is 1, 2 and 3 for A, B and C, so each assay's values scale with its letter.
                double n = name[0] - 'A' + 1;
                IValvariaCutDescription whole = Cut(assay.ComponentData, "WholeCrude", double.NegativeInfinity, double.PositiveInfinity);
                IValvariaPropertyInstance propane = assay.ComponentData.Properties.CreatePropertyInstance("VolumeComposition");
                propane.Parameter.StringValue = "Propane";
                // Propane's whole-crude volume composition is 1.5 times n: 1.5 for A and 3 for B.
                assay.ComponentData.CreateAt(whole, propane).ValueSI = 1.5 * n;
                IValvariaPropertiesForCutsTable input = assay.namedRawDataCuts["Input"];
                IValvariaPropertyInstance sulfur = input.Properties.CreatePropertyInstance("SulfurByWt");
                IValvariaPropertyInstance nickel = input.Properties.CreatePropertyInstance("NickelByWt");
                IValvariaCutDescription light = Cut(input, "Light", 20, 150);
                IValvariaCutDescription heavy = Cut(input, "Heavy", 150, 350);
                input.CreateAt(light, sulfur).ValueSI = 0.25 * n;
                input.CreateAt(heavy, sulfur).ValueSI = 2.5 * n;
                // Nickel has data, but its map entry below is empty, so it must not appear in the
                // file.
                input.CreateAt(heavy, nickel).ValueSI = 9;
                Characterize(valvariaCase, units, assay);
            }
            // B's planning tag replaces its name in the header; A has no tag, so its name is used.
            valvariaCase.FindAssay("B").Description.PIMSTag = "BBB";

            VALVARIAWizardViewModel wizard = new VALVARIAWizardViewModel();
            // Only A and B are ticked; C is characterized but left out of the file.
            wizard.SetDataObject(new Dictionary<string, bool> { { "A", true }, { "B", true }, { "C", false } });
            VALVARIAMapComponentsForPIMSViewModel components = new VALVARIAMapComponentsForPIMSViewModel { Parent = wizard };
            // An empty mapped name drops the row, so Benzene and Nickel produce no rows.
            components.Map = new Dictionary<string, string> { { "Propane", "C3" }, { "Benzene", "" } };
            VALVARIAMapFixedPropertiesForPIMSViewModel properties = new VALVARIAMapFixedPropertiesForPIMSViewModel { Parent = wizard };
            properties.Map = new Dictionary<string, string> { { "Sulfur Wt Pct", "SUL" }, { "Nickel Wt Pct", "" } };
            VALVARIAExportFilesForPIMSViewModel export = new VALVARIAExportFilesForPIMSViewModel { Parent = wizard, UnityContainer = Container(valvariaCase, units) };
            wizard.Children.Add(components);
            wizard.Children.Add(properties);
            wizard.Children.Add(export);

            string path = Path.Combine(Path.GetTempPath(), "i15-pims-" + Guid.NewGuid() + ".csv");
            try
            {
                export.RunCommand("SetOutputFolder", path);
                export.RunCommand("Export", null);

                // Rows: the header, C3 from Propane (1.5 and 3), then sulfur once per cut as
                // SUL_cutname with 0.25n for Light and 2.5n for Heavy.
                Assert.Equal(new[] { "Assay,A,BBB", "C3,1.5,3", "SUL_Light,0.25,0.5", "SUL_Heavy,2.5,5" }, File.ReadAllLines(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
