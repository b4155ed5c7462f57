// Stand-in for the host's helper that reads values through the engine. The host asks its engine,
// which may derive the value; this stand-in gives the stored value in the case's current unit of
// the instance's dimension.
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Reads property values for display.
    /// </summary>
    public static class VALVARIAGetValueUtility
    {
        /// <summary>
        /// The value as a number in the case's current unit of the instance's dimension (SI
        /// without either), or null when it is empty.
        /// </summary>
        public static object GetPropertyValueFromEngine(IValvariaCase valvariaCase, IValvariaPropertyInstance ins, IValvariaPropertyValue value)
        {
            if (value == null || value.VType == ValvariaValueType.Empty)
            {
                return null;
            }
            return value.GetValueInUnits(VALVARIAUtility.GetCurrentUnitFromCase(valvariaCase, ins.UnitDimensionName));
        }

        /// <summary>
        /// The value as a number in the instance's own unit (the case's current unit of its
        /// dimension when it has none; SI without either), or null when it is empty.
        /// </summary>
        public static object GetPropertyValueFromEngineByInstanceUnit(IValvariaCase valvariaCase, IValvariaPropertyInstance ins, IValvariaPropertyValue value)
        {
            if (value == null || value.VType == ValvariaValueType.Empty)
            {
                return null;
            }
            if (ins.UnitValue != null)
            {
                return value.GetValueInUnits(ins.UnitValue);
            }
            return GetPropertyValueFromEngine(valvariaCase, ins, value);
        }

        /// <summary>
        /// Reads a bound typed into a cell, such as "&lt;200" or "&gt;200" (a number with a
        /// leading relation sign); false for any other text.
        /// </summary>
        public static bool GetPropertyValueFromsValue(string text, out ValvariaValueType valueType, out ValvariaRelative relationship, out double value)
        {
            valueType = ValvariaValueType.Real;
            relationship = ValvariaRelative.Equal;
            value = 0.0;
            string trimmed = text == null ? string.Empty : text.Trim();
            if (trimmed.Length < 2 || (trimmed[0] != '<' && trimmed[0] != '>'))
            {
                return false;
            }
            if (!double.TryParse(trimmed.Substring(1).Trim(), out value))
            {
                return false;
            }
            relationship = trimmed[0] == '<' ? ValvariaRelative.LessThan : ValvariaRelative.GreaterThan;
            return true;
        }

        /// <summary>
        /// Reads a number typed with other marks around it, such as "200 " or "200%" or "*200"
        /// (only the digits, sign, decimal separator and exponent are kept); false when no number
        /// remains.
        /// </summary>
        public static bool getPropertyValueFromsValue(string text, out double value)
        {
            value = 0.0;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            System.Text.StringBuilder kept = new System.Text.StringBuilder();
            string separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            foreach (char c in text)
            {
                if (char.IsDigit(c) || c == '-' || c == '+' || c == 'e' || c == 'E' || separator.IndexOf(c) >= 0)
                {
                    kept.Append(c);
                }
            }
            return kept.Length > 0 && double.TryParse(kept.ToString(), out value);
        }

        /// <summary>
        /// The value as text in the instance's own unit (else the case's current unit of its
        /// dimension), in the property's output format; empty when the value is empty.
        /// </summary>
        public static string GetPropertyValueStringFromEngineWithFormat(IValvariaCase valvariaCase, IValvariaPropertyInstance ins, IValvariaPropertyValue value)
        {
            object number = GetPropertyValueFromEngineByInstanceUnit(valvariaCase, ins, value);
            if (number == null)
            {
                return string.Empty;
            }
            string format = ins.Property == null ? null : VALVARIAUtility.ConvertFormat(ins.Property.OutputFormat);
            return string.IsNullOrEmpty(format) ? ((double)number).ToString() : ((double)number).ToString(format);
        }
    }
}
