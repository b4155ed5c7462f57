// Stand-in for the host's plug-in interface: what the host needs to list a plug-in and show it.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A tool that a module hands to the host. The host lists the plug-ins registered (by name)
    /// in the container under their Name and shows the control of the one chosen.
    /// </summary>
    public interface IValvariaPlugIn
    {
        /// <summary>
        /// The name the host lists the plug-in under.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Makes the plug-in's control, with its view model set, for the host's window.
        /// </summary>
        IValvariaGenericWindowContent CreateControl();
    }
}
