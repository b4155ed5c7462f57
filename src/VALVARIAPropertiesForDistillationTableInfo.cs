/*
 * Holds a distillation table: yield values keyed by a double, each possibly null, plus four
 * descriptive strings.
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIAPropertiesForDistillationTableInfo
    {
        private Dictionary<double, double?> _yieldValues;
        /// <summary>
        /// Created on first read, so it is non-null unless explicitly set to null.
        /// </summary>
        public Dictionary<double, double?> YieldValues{get{ if (_yieldValues == null) _yieldValues = new Dictionary<double, double?>(); return _yieldValues; } set { _yieldValues = value; }}
        public string CurveType { get; set; }
        public string Basis { get; set; }
        public string TemperatureUnits { get; set; }
        public string Distillation { get; set; }
    }
}
