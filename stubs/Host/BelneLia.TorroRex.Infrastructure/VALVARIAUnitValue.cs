// Stand-in for the host's unit. The host's unit system converts between units; this stand-in
// does the plainest linear conversion: SI = value * Factor + Offset.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain unit with a linear conversion to its dimension's SI unit.
    /// </summary>
    public class VALVARIAUnitValue : IValvariaUnitValue
    {
        /// <summary>
        /// Creates a unit; SI = value * factor + offset.
        /// </summary>
        public VALVARIAUnitValue(string name, double factor = 1.0, double offset = 0.0)
        {
            Name = name;
            Factor = factor;
            Offset = offset;
        }

        /// <summary>
        /// The unit's name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The factor to SI.
        /// </summary>
        public double Factor { get; private set; }

        /// <summary>
        /// The offset to SI, added after the factor.
        /// </summary>
        public double Offset { get; private set; }

        /// <summary>
        /// A value in this unit as SI.
        /// </summary>
        public double ToSI(double value)
        {
            return value * Factor + Offset;
        }

        /// <summary>
        /// An SI value in this unit.
        /// </summary>
        public double FromSI(double valueSI)
        {
            return (valueSI - Offset) / Factor;
        }

        /// <summary>
        /// Converts a number in this unit to SI.
        /// </summary>
        public double ConvertToSI(double value)
        {
            return ToSI(value);
        }

        /// <summary>
        /// Converts a number in SI to this unit.
        /// </summary>
        public double ConvertSIToThis(double valueSI)
        {
            return FromSI(valueSI);
        }
    }
}
