// Stand-in for the host's Minkowski distance, which combines per-property distances into one.
// The host's order is not known; this stand-in uses order 2 (the Euclidean length of the vector
// of distances) unless an order is given.
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The Minkowski distance of a vector of distances from zero.
    /// </summary>
    public static class MinkowskiDistance
    {
        /// <summary>
        /// (sum of |x|^order)^(1/order) over the vector's numbers; 0 for an empty vector.
        /// </summary>
        public static double Distance(Vector vector, double order = 2.0)
        {
            if (vector == null || vector.Count == 0)
            {
                return 0.0;
            }

            double sum = 0.0;
            foreach (double value in vector.Data)
            {
                sum += Math.Pow(Math.Abs(value), order);
            }

            return Math.Pow(sum, 1.0 / order);
        }
    }
}
