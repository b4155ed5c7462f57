/*
 * Checks DisplayBuiltCase, which turns each assay of a case into a header dictionary and a content
 * DataTable. The unflipped content has one row per lower and upper temperature and one per
 * property. Its columns are name, unit, parameter, parameter unit and one per cut. The flipped
 * form transposes the content, while the headers still list the cuts.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace VALVARIA.BasicScreens.Tests
{
    public class DisplayBuiltCaseTests
    {
        /// <summary>
        /// C is offset from the K base, Percent is used as the D86 parameter dimension and
        /// MassDensity is used by Density.
        /// </summary>
        private static VALVARIAUnitTable Units()
        {
            return new VALVARIAUnitTable(
                new VALVARIAUnitDimension("Temperature", new VALVARIAUnitValue("K"), new VALVARIAUnitValue("C", 1.0, 273.15)),
                new VALVARIAUnitDimension("Percent", new VALVARIAUnitValue("%")),
                new VALVARIAUnitDimension("MassDensity", new VALVARIAUnitValue("kg/m3")));
        }

        /// <summary>
        /// A case with one assay whose input table has two cuts (IBP-100 C, 100 C-FBP), a density
        /// (a unit, no parameter), a distillation temperature at 50 % (a parameter) and a
        /// property without unit.
        /// </summary>
        private static VALVARIACase BuiltCase(IValvariaUnitTable units)
        {
            // The input table is the one the display reads. The light cut has no D86 value and the
            // heavy cut has no API value.
            VALVARIACase valvariaCase = new VALVARIACase();
            IValvariaAssay assay = valvariaCase.CreateAssay("A");
            IValvariaPropertiesForCutsTable table = assay.namedRawDataCuts["Input"];
            IValvariaCutDescription light = table.Cuts.CreateCut();
            light.Name = "Light";
            light.LowerTemperature.ValueSI = VALVARIAPreDefineValue.IBP;
            light.UpperTemperature.SetValueInUnits(100.0, "C");
            IValvariaCutDescription heavy = table.Cuts.CreateCut();
            heavy.Name = "Heavy";
            heavy.LowerTemperature.SetValueInUnits(100.0, "C");
            heavy.UpperTemperature.ValueSI = VALVARIAPreDefineValue.FBP;

            IValvariaPropertyInstance density = table.Properties.CreatePropertyInstance("Density");
            ((VALVARIAProperty)density.Property).UnitDimension = units.FindDimension("MassDensity");
            IValvariaPropertyInstance d86 = table.Properties.CreatePropertyInstance("D86");
            ((VALVARIAProperty)d86.Property).UnitDimension = units.FindDimension("Temperature");
            ((VALVARIAProperty)d86.Property).ParameterUnitDimensionName = "Percent";
            d86.Parameter.ValueSI = 50.0;
            IValvariaPropertyInstance api = table.Properties.CreatePropertyInstance("API");

            table.CreateAt(light, density).ValueSI = 850.0;
            table.CreateAt(heavy, density).ValueSI = 950.0;
            table.CreateAt(heavy, d86).ValueSI = 500.0;
            table.CreateAt(light, api).ValueSI = 31.5;
            return valvariaCase;
        }

        [Fact]
        public void DisplayBuiltCase_GivesHeaderAndContentTablesOfEachAssay()
        {
            VALVARIAUnitTable units = Units();
            IValvariaDisplayBuiltCase display = new VALVARIADisplayBuiltCase();
            List<Dictionary<int, List<string>>> headers = null;
            DataSet content = new DataSet();

            // headers starts as null and is filled in through ref; content starts as an empty
            // DataSet.
            display.DisplayBuiltCase(BuiltCase(units), units, false, ref headers, ref content);

            Dictionary<int, List<string>> header = Assert.Single(headers);
            // The six columns are property name, unit, parameter, parameter unit, Light and Heavy.
            Assert.Equal(6, header.Count);
            Assert.Equal(VALVARIABasicScreensResource.TextPropertyName, header[0][0]);
            Assert.Equal(VALVARIABasicScreensResource.TextHeaderParameterUnit, header[3][0]);
            Assert.Equal("Light", header[4][0]);
            Assert.Equal("Heavy", header[5][0]);

            DataTable table = Assert.Single(content.Tables.Cast<DataTable>());
            Assert.Equal(5, table.Rows.Count);
            Assert.Equal(6, table.Columns.Count);
            // Temperature bounds are shown in C with two decimals, and the open ends appear as
            // "IBP" and "FBP".
            Assert.Equal(new object[] { VALVARIABasicScreensResource.TextHeaderLowerTemperature, "C", "", "", "IBP", "100.00" }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { VALVARIABasicScreensResource.TextHeaderUpperTemperature, "C", "", "", "100.00", "FBP" }, table.Rows[1].ItemArray);
            // A property with a unit but no parameter leaves the parameter cells empty.
            Assert.Equal(new object[] { "Density", "kg/m3", "", "", "850", "950" }, table.Rows[2].ItemArray);
            // The parameter's unit is that of the parameter's dimension; an unset value stays empty.
            Assert.Equal(new object[] { "D86", "K", "50.00", "%", System.DBNull.Value, "500" }, table.Rows[3].ItemArray);
            // API has no unit dimension, so its unit cell is an empty string.
            Assert.Equal(new object[] { "API", "", "", "", "31.5", System.DBNull.Value }, table.Rows[4].ItemArray);
        }

        [Fact]
        public void DisplayBuiltCase_Flipped_TransposesTheContentTables()
        {
            VALVARIAUnitTable units = Units();
            IValvariaDisplayBuiltCase display = new VALVARIADisplayBuiltCase();
            List<Dictionary<int, List<string>>> headers = null;
            DataSet content = new DataSet();

            display.DisplayBuiltCase(BuiltCase(units), units, true, ref headers, ref content);

            DataTable table = Assert.Single(content.Tables.Cast<DataTable>());
            // The six rows are the former header columns and the five columns are the former rows.
            // Row 4 holds Light's values in property order.
            Assert.Equal(6, table.Rows.Count);
            Assert.Equal(5, table.Columns.Count);
            Assert.Equal(new object[] { VALVARIABasicScreensResource.TextHeaderLowerTemperature, VALVARIABasicScreensResource.TextHeaderUpperTemperature, "Density", "D86", "API" }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { "IBP", "100.00", "850", System.DBNull.Value, "31.5" }, table.Rows[4].ItemArray);
            // The header dictionary keeps its unflipped layout, so Heavy stays at column 5.
            Assert.Equal("Heavy", headers[0][5][0]);
        }
    }
}
