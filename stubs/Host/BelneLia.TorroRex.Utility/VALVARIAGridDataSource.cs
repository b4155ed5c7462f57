// Stand-in for the host's kinds of source of a grid value.
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Where a grid value comes from.
    /// </summary>
    public enum VALVARIAGridDataSource
    {
        /// <summary>A value of the case's assays.</summary>
        Case,
        /// <summary>A standard value of the program.</summary>
        Standard,
        /// <summary>A value of a distillation assay.</summary>
        DistillationAssay,
        /// <summary>A value of the GC utilities.</summary>
        GCUtilities,
        /// <summary>A blank cell of the grid.</summary>
        GridBlank
    }
}
