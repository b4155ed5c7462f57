// Stand-in for the host's molecular distribution: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain molecular distribution.
    /// </summary>
    public class VALVARIAAssayMCMolDist : IValvariaAssayMCMolDist
    {
        /// <summary>
        /// The distribution's name.
        /// </summary>
        public string DistributionName { get; set; }

        /// <summary>
        /// The molecule class the distribution belongs to.
        /// </summary>
        public string BelongToClass { get; set; }

        /// <summary>
        /// The structure (segment) name.
        /// </summary>
        public string StructureName { get; set; }

        /// <summary>
        /// The distribution function.
        /// </summary>
        public int FunctionType { get; set; }

        /// <summary>
        /// The function's constant.
        /// </summary>
        public double MCConstant { get; set; }

        /// <summary>
        /// The first function parameter.
        /// </summary>
        public IValvariaAssayMCParamBase Parameter1 { get; set; }

        /// <summary>
        /// The second function parameter.
        /// </summary>
        public IValvariaAssayMCParamBase Parameter2 { get; set; }
    }
}
