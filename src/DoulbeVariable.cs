/*
 * Holds a double with its unit string; the empty constructor leaves Value at 0 and Unit null.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    public class DoulbeVariable
    {
        public double Value { get; set; }
        public string Unit { get; set; }

        public DoulbeVariable(double val, string uom)
        {
            Value = val;
            Unit = uom;
        }

        public DoulbeVariable()
        {
        }

    }
}
