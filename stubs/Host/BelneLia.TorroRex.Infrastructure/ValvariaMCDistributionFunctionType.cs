// Stand-in for the host's molecular distribution functions.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The functions a molecular distribution can follow.
    /// </summary>
    public enum ValvariaMCDistributionFunctionType
    {
        /// <summary>Two parameters (beta, alpha).</summary>
        Gamma = 0,
        /// <summary>Lumps: no parameter.</summary>
        Uniform = 1,
        /// <summary>One parameter and a constant.</summary>
        Constant = 2,
        /// <summary>No parameter shown.</summary>
        Aspen = 3
    }
}
