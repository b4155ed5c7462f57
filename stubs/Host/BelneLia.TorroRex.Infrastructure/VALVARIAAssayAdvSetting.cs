// Stand-in for the host's advanced settings of an assay: the per-component overrides of the GC
// distribution (maximum boiling point in SI, standard deviation) and the GC distribution ratios.
// A plain holder of what callers set and read; the default ratios are the ones the program was
// given in DefaultGCDistRatio (empty unless set).
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The advanced settings of an assay.
    /// </summary>
    public class VALVARIAAssayAdvSetting
    {
        private readonly Dictionary<string, double> _gcMaxBP = new Dictionary<string, double>();
        private readonly Dictionary<string, double> _gcStdDev = new Dictionary<string, double>();
        private readonly Dictionary<string, double> _gcDistRatio = new Dictionary<string, double>();
        private readonly Dictionary<string, double> _defaultGCDistRatio = new Dictionary<string, double>();

        /// <summary>
        /// Maximum boiling point overrides by component name, in SI (K).
        /// </summary>
        public Dictionary<string, double> GCMaxBP
        {
            get { return _gcMaxBP; }
        }

        /// <summary>
        /// Standard deviation overrides by component name.
        /// </summary>
        public Dictionary<string, double> GCStdDev
        {
            get { return _gcStdDev; }
        }

        /// <summary>
        /// The GC distribution ratios set for the assay, by name.
        /// </summary>
        public Dictionary<string, double> GCDistRatio
        {
            get { return _gcDistRatio; }
        }

        /// <summary>
        /// The program's default GC distribution ratios, by name.
        /// </summary>
        public Dictionary<string, double> DefaultGCDistRatio
        {
            get { return _defaultGCDistRatio; }
        }

        /// <summary>
        /// The warning threshold of the characterization, in percent.
        /// </summary>
        public double WarningThreshold { get; set; }

        /// <summary>
        /// Sets a component's maximum boiling point override, in SI.
        /// </summary>
        public void SetGCMaxBP(string componentName, double valueSI)
        {
            _gcMaxBP[componentName] = valueSI;
        }

        /// <summary>
        /// Sets a component's standard deviation override.
        /// </summary>
        public void SetGCStdDev(string componentName, double value)
        {
            _gcStdDev[componentName] = value;
        }

        /// <summary>
        /// Sets a GC distribution ratio.
        /// </summary>
        public void SetGCDistRatio(string name, double value)
        {
            _gcDistRatio[name] = value;
        }

        /// <summary>
        /// A new copy of the default GC distribution ratios.
        /// </summary>
        public Dictionary<string, double> GetDefaultGCDistRatio()
        {
            return new Dictionary<string, double>(_defaultGCDistRatio);
        }
    }
}
