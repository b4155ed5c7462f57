// Stand-in for the host's cut-bounds editor: holds the name and bounds typed for a cut and turns a
// typed bound into its SI value, in the temperature unit of the cuts table (its first cut's unit,
// else the case's current one). "IBP" and "FBP" stand for the open ends of the curve.
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The bounds of a cut as typed.
    /// </summary>
    public class CutTemperatureSetting
    {
        /// <summary>
        /// The case whose current units the bounds are typed in when the table has no cut.
        /// </summary>
        public IValvariaCase Case { get; set; }

        /// <summary>
        /// The table the cut belongs to.
        /// </summary>
        public IValvariaPropertiesForCutsTable CutsTable { get; set; }

        /// <summary>
        /// Whether a name already used in the table is refused.
        /// </summary>
        public bool IsCheckDuplicateName { get; set; }

        /// <summary>
        /// The cut's name as typed.
        /// </summary>
        public string CutName { get; set; }

        /// <summary>
        /// The lower bound as typed.
        /// </summary>
        public string LTString { get; set; }

        /// <summary>
        /// The upper bound as typed.
        /// </summary>
        public string UTString { get; set; }

        /// <summary>
        /// The unit the bounds are typed in, or null when neither the table nor the case has one.
        /// </summary>
        public IValvariaUnitValue TemperatureUnit
        {
            get
            {
                if (CutsTable != null && CutsTable.Cuts.Length > 0 && CutsTable.Cuts[0].TemperatureUnit != null)
                {
                    return CutsTable.Cuts[0].TemperatureUnit;
                }
                return (Case == null || Case.CurrentUnits == null) ? null : Case.CurrentUnits.GetUnitValueForDimension("Temperature");
            }
        }

        /// <summary>
        /// The SI value of a typed bound: the IBP / FBP markers for those words, NaN for text that
        /// is no number.
        /// </summary>
        public double GetTemperSIValue(string text)
        {
            string trimmed = (text ?? string.Empty).Trim();
            if (string.Equals(trimmed, "IBP", System.StringComparison.OrdinalIgnoreCase))
            {
                return VALVARIAPreDefineValue.IBP;
            }
            if (string.Equals(trimmed, "FBP", System.StringComparison.OrdinalIgnoreCase))
            {
                return VALVARIAPreDefineValue.FBP;
            }
            double value;
            if (!double.TryParse(trimmed, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out value))
            {
                return double.NaN;
            }
            VALVARIATemperature temperature = new VALVARIATemperature();
            IValvariaUnitValue unit = TemperatureUnit;
            if (unit == null)
            {
                temperature.ValueSI = value;
            }
            else
            {
                temperature.SetValueInUnits(value, unit);
            }
            return temperature.ValueSI;
        }
    }
}
