/*
 * Chooses tooltip text for a cell from the name of the bound property. Summary wrapper cells show
 * only the parameter name. Other cells get the name, a regression toggle hint, a bounds message or
 * a fixed caption. The result is null for anything unrecognised, or when the cell or its record is
 * missing.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    public class MCParamBaseCellValueToolTipHelper
    {
        public static string GetToolTipByProperty(string PropertyName, MCParamBaseCellValue cellValue)
        {
            if(cellValue == null || cellValue.ParaBase == null || string.IsNullOrEmpty(PropertyName))
                return null;
            if(cellValue is MolecularSpecificationSummaryParamBaseCellValueWrapper)
            {
                if(PropertyName == "MCParamName")
                {
                    return cellValue.MCParamName;
                }
                return null;
            }
            else if(PropertyName == "MCParamName")
            {
                return cellValue.MCParamName;
            }
            else if(PropertyName == "RegressImage")
            {
                // Matches RegressImage: no tooltip is shown while the regression flag is unknown.
                if(cellValue.MCToBeRegressed == null)
                    return null;
                if(cellValue.MCToBeRegressed.Value)
                    return "Click to disable regress";
                else
                    return "Click to enable regress";
            }
            else if(PropertyName == "MCParamValue")
            {
                // The upper bound comes first. For example, bounds 0 and 10 give "less than 10 and
                // greater than 0", and a null bound formats as empty text.
                return string.Format("The parameter should be less than {0} and greater than {1}.", cellValue.UpperBound, cellValue.LowerBound);
            }
            else if (PropertyName == "AvgCarbonNumber") {
                return "Avg Carbon Number";
            }
            else if(PropertyName == "AvgTB")
            {
                return "Avg TB(C)";
            }
            else if(PropertyName == "AvgDensity")
            {
                return "Avg density(kg/m3)";
            }
            else if(PropertyName == "MolecularDistribution")
            {
                return "Attention!The input logic is NOT defined yet!So the status icon is not correct at present!";
            }
            return null;
        }
    }
}
