// Stand-in for the host's VALVARIACommandGeneralResult: the argument of a RunCommand call that
// carries a parameter in and a result back.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A command's parameter and the result the command hands back.
    /// </summary>
    public class VALVARIACommandGeneralResult
    {
        /// <summary>
        /// What the caller hands to the command.
        /// </summary>
        public object Parameter { get; set; }

        /// <summary>
        /// What the command hands back.
        /// </summary>
        public object Result { get; set; }
    }
}
