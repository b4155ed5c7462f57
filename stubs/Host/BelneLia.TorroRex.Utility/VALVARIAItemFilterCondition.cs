// Stand-in for the host's filter condition on one field of a list item: a plain holder of what
// callers set and read, with the plainest test of a value against it.
using System;
using System.Globalization;
using BelneLia.TorroRex.GridControls.Filter;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A condition on one field: the field, an operator and an operand.
    /// </summary>
    public class VALVARIAItemFilterCondition
    {
        /// <summary>
        /// The field's name, such as "Region" or a property name.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// How the field is compared with the operand.
        /// </summary>
        public DataColumnFilterOperator Operator { get; set; }

        /// <summary>
        /// The value compared with.
        /// </summary>
        public object Operand { get; set; }

        /// <summary>
        /// Whether the value meets the condition: numbers are compared as numbers, anything else
        /// as text ignoring case; a null value meets no condition.
        /// </summary>
        public bool IsMatch(object value)
        {
            if (value == null || Operand == null)
            {
                return false;
            }
            double number;
            double operandNumber;
            int comparison;
            if (value is double && double.TryParse(Convert.ToString(Operand, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out operandNumber))
            {
                number = (double)value;
                comparison = number.CompareTo(operandNumber);
            }
            else
            {
                string text = value.ToString();
                string operandText = Operand.ToString();
                if (Operator == DataColumnFilterOperator.BeginsWith)
                {
                    return text.StartsWith(operandText, StringComparison.OrdinalIgnoreCase);
                }
                comparison = string.Compare(text, operandText, StringComparison.OrdinalIgnoreCase);
            }
            switch (Operator)
            {
                case DataColumnFilterOperator.Equal:
                    return comparison == 0;
                case DataColumnFilterOperator.NotEqual:
                    return comparison != 0;
                case DataColumnFilterOperator.GreaterThan:
                    return comparison > 0;
                case DataColumnFilterOperator.GreaterThanOrEqual:
                    return comparison >= 0;
                case DataColumnFilterOperator.LessThan:
                    return comparison < 0;
                case DataColumnFilterOperator.LessThanOrEqual:
                    return comparison <= 0;
                default:
                    return comparison == 0;
            }
        }
    }
}
