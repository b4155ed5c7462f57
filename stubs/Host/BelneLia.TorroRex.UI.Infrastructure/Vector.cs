// Stand-in for the host's vector of numbers (used to gather per-property distances).
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A list of numbers.
    /// </summary>
    public class Vector
    {
        private readonly List<double> _data = new List<double>();

        /// <summary>
        /// The numbers, in the order added.
        /// </summary>
        public IList<double> Data
        {
            get { return _data; }
        }

        /// <summary>
        /// How many numbers the vector holds.
        /// </summary>
        public int Count
        {
            get { return _data.Count; }
        }

        /// <summary>
        /// Appends a number.
        /// </summary>
        public void Add(double value)
        {
            _data.Add(value);
        }
    }
}
