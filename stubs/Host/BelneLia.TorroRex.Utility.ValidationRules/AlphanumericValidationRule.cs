// Stand-in for the host's validation rule for alphanumeric fields: letters and digits only.
using System.Globalization;
using System.Windows.Controls;

namespace BelneLia.TorroRex.Utility.ValidationRules
{
    /// <summary>
    /// Accepts text of letters and digits only; an empty value is left to the caller's own check.
    /// </summary>
    public class AlphanumericValidationRule : ValidationRule
    {
        /// <summary>
        /// Valid when the value's text holds nothing but letters and digits.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string text = value == null ? string.Empty : value.ToString();
            foreach (char c in text)
            {
                if (!char.IsLetterOrDigit(c))
                {
                    return new ValidationResult(false, "Only letters and digits are allowed.");
                }
            }
            return ValidationResult.ValidResult;
        }
    }
}
