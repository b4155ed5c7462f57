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
        Cutwise,

        /// <summary>A crude oil assay, characterized from its whole-crude input.</summary>
        CrudeOil,

        /// <summary>An intermediate (refinery stream) assay.</summary>
        Intermediate,

        /// <summary>An assay interpolated from others.</summary>
        Interconvert,
        RawAssay,
        Flash,
        Feed
    }
}
