// Stand-in for the arguments of the host's event: to ask whether the licence allows a characterization.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The arguments of the event published to ask whether the licence allows a characterization.
    /// </summary>
    public class VALVARIACheckLicenseEventArgs
    {
        /// <summary>
        /// Set true by the licence holder when it grants the run; false unless granted.
        /// </summary>
        public bool Result { get; set; }
    }
}
