// Stand-in for the host grid's filter operators.
namespace BelneLia.TorroRex.GridControls.Filter
{
    /// <summary>
    /// How a filter condition compares a field with its operand.
    /// </summary>
    public enum DataColumnFilterOperator
    {
        /// <summary>Equal (text: ignoring case).</summary>
        Equal,
        /// <summary>Not equal.</summary>
        NotEqual,
        /// <summary>Text starting with the operand, ignoring case.</summary>
        BeginsWith,
        /// <summary>Greater than.</summary>
        GreaterThan,
        /// <summary>Greater than or equal.</summary>
        GreaterThanOrEqual,
        /// <summary>Less than.</summary>
        LessThan,
        /// <summary>Less than or equal.</summary>
        LessThanOrEqual
    }
}
