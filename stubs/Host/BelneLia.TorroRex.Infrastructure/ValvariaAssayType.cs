// Stand-in for the host's kinds of assay.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The kind of an assay.
    /// </summary>
    public enum ValvariaAssayType
    {
        Hypothetical,
        Blend,
        Composite_Assay,
        Physical,
        MixedAssay,
        BackBlend,
        /// <summary>An assay given cut by cut, without whole-crude input.</summary>
        Cutwise
    }
}
