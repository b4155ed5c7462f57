// Stand-in for the host's molecular distribution (one structure segment of a molecule class): the
// members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// One molecular distribution of a molecule class.
    /// </summary>
    public interface IValvariaAssayMCMolDist
    {
        /// <summary>
        /// The distribution's name.
        /// </summary>
        string DistributionName { get; set; }

        /// <summary>
        /// The molecule class the distribution belongs to.
        /// </summary>
        string BelongToClass { get; set; }

        /// <summary>
        /// The structure (segment) name.
        /// </summary>
        string StructureName { get; set; }

        /// <summary>
        /// The distribution function, as a ValvariaMCDistributionFunctionType value.
        /// </summary>
        int FunctionType { get; set; }

        /// <summary>
        /// The function's constant.
        /// </summary>
        double MCConstant { get; set; }

        /// <summary>
        /// The first function parameter (beta); null when the function has none.
        /// </summary>
        IValvariaAssayMCParamBase Parameter1 { get; set; }

        /// <summary>
        /// The second function parameter (alpha); null when the function has none.
        /// </summary>
        IValvariaAssayMCParamBase Parameter2 { get; set; }
    }
}
