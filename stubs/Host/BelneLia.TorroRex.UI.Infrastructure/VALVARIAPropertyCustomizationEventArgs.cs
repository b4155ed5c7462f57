// Stand-in for the arguments of the host's property customization event.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// What was customized.
    /// </summary>
    public class VALVARIAPropertyCustomizationEventArgs
    {
        /// <summary>
        /// The kind of change.
        /// </summary>
        public VALVARIAPropertyCustomerizationType ChangeType { get; set; }

        /// <summary>
        /// The property concerned.
        /// </summary>
        public string PropertyName { get; set; }
    }
}
