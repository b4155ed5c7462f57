// Stand-in for the host's IRefsysComponent: a component of an assay's fluid package, such as a
// hypothetical component standing for a cut, with its boiling range in SI (K).
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A component of an assay's fluid package.
    /// </summary>
    public interface IRefsysComponent
    {
        /// <summary>
        /// The component's name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The initial boiling point of the cut the component stands for, in SI.
        /// </summary>
        double IBP { get; }

        /// <summary>
        /// The final boiling point of the cut the component stands for, in SI.
        /// </summary>
        double FBP { get; }
    }
}
