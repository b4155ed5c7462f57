// Stand-in for the host's names of the molecular characterization states. The assay's MCStatus is a
// ValvariaAssayStatus; these are the same values under the names some callers use.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The molecular characterization states, as ValvariaAssayStatus values.
    /// </summary>
    public static class VALVARIAAssayMCStatus
    {
        /// <summary>
        /// Not analyzed yet.
        /// </summary>
        public const ValvariaAssayStatus NotAnalyzed = ValvariaAssayStatus.NotAnalyzed;

        /// <summary>
        /// The input changed since the last run.
        /// </summary>
        public const ValvariaAssayStatus InPass = ValvariaAssayStatus.InPass;

        /// <summary>
        /// The last run passed.
        /// </summary>
        public const ValvariaAssayStatus Pass = ValvariaAssayStatus.Pass;
    }
}
