// Stand-in for the host's advanced analytical data of one cut: the members the module calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The advanced analytical data imported for one cut: the file it came from and its FT-ICR
    /// and GC-FI-ToF results.
    /// </summary>
    public interface IValvariaAssayMCAdvData
    {
        /// <summary>
        /// The path of the imported file.
        /// </summary>
        string FilePath { get; set; }

        /// <summary>
        /// The imported file's name without extension.
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        /// The kind of data imported, such as "APPI-FT-ICR-MS" or "GC-FI-ToF".
        /// </summary>
        string DataType { get; set; }

        /// <summary>
        /// NOISE GC-ToF grids by class name, each [carbon number, DBE]; null while the cut has
        /// none.
        /// </summary>
        Dictionary<string, double[,]> NOISEToFVolData { get; }

        /// <summary>
        /// GC-FI-ToF grids by class name, each [carbon number, DBE].
        /// </summary>
        Dictionary<string, double[,]> AdvToFData { get; }

        /// <summary>
        /// The APPI FT-ICR data.
        /// </summary>
        IValvariaAssayMCAdvDataFTICR APPI { get; }

        /// <summary>
        /// The ESI positive-mode FT-ICR data.
        /// </summary>
        IValvariaAssayMCAdvDataFTICR ESIPos { get; }

        /// <summary>
        /// The ESI negative-mode FT-ICR data.
        /// </summary>
        IValvariaAssayMCAdvDataFTICR ESINeg { get; }
    }
}
