/*
 * A WPF validation rule that accepts text parsing to an integer no greater than Max; text that
 * fails to parse is rejected with the exception's message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Max iteration rule
    /// </summary>
    public class MaxterationsRule : ValidationRule
    {
        int _max;

        /// <summary>
        /// Constructor
        /// </summary>
        public MaxterationsRule()
        {

        }

        /// <summary>
        /// Max
        /// </summary>
        public int Max
        {
            get { return _max; }
            set { _max = value; }
        }

        /// <summary>
        /// Validate
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int enteredValue = 0;

            try
            {
                // Empty text leaves enteredValue at 0, so it passes whenever Max is zero or more;
                // a null or non-string value throws here and is caught below.
                if (((string)value).Length > 0)
                    enteredValue = int.Parse((String)value);
            }
            catch (Exception e)
            {
                return new ValidationResult(false, e.Message);
            }

            // A value equal to Max still passes; with Max 9999, "9999" is valid and "10000" is
            // not.
            if (enteredValue > this.Max)
            {
                return new ValidationResult(false, null);
            }
            else
            {
               
                return new ValidationResult(true, null);
            }
        }
    }
}
