// Stand-in for the host's advanced analytical data of one cut: a plain holder of what callers
// set and read.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain holder of one cut's advanced analytical data.
    /// </summary>
    public class VALVARIAAssayMCAdvData : IValvariaAssayMCAdvData
    {
        private readonly Dictionary<string, double[,]> _advToFData = new Dictionary<string, double[,]>();
        private readonly VALVARIAAssayMCAdvDataFTICR _appi = new VALVARIAAssayMCAdvDataFTICR();
        private readonly VALVARIAAssayMCAdvDataFTICR _esiPos = new VALVARIAAssayMCAdvDataFTICR();
        private readonly VALVARIAAssayMCAdvDataFTICR _esiNeg = new VALVARIAAssayMCAdvDataFTICR();

        /// <summary>
        /// The path of the imported file.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// The imported file's name without extension.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// The kind of data imported.
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// NOISE GC-ToF grids by class name; null, as no import of the module writes them.
        /// </summary>
        public Dictionary<string, double[,]> NOISEToFVolData { get; }

        /// <summary>
        /// GC-FI-ToF grids by class name.
        /// </summary>
        public Dictionary<string, double[,]> AdvToFData
        {
            get { return _advToFData; }
        }

        /// <summary>
        /// The APPI FT-ICR data.
        /// </summary>
        public IValvariaAssayMCAdvDataFTICR APPI
        {
            get { return _appi; }
        }

        /// <summary>
        /// The ESI positive-mode FT-ICR data.
        /// </summary>
        public IValvariaAssayMCAdvDataFTICR ESIPos
        {
            get { return _esiPos; }
        }

        /// <summary>
        /// The ESI negative-mode FT-ICR data.
        /// </summary>
        public IValvariaAssayMCAdvDataFTICR ESINeg
        {
            get { return _esiNeg; }
        }
    }
}
