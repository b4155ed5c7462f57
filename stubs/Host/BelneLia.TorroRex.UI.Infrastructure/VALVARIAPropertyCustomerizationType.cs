// Stand-in for the host's kinds of property customization, as the module names them.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The kinds of property customization.
    /// </summary>
    public enum VALVARIAPropertyCustomerizationType
    {
        Add,
        Delete,
        First,
        Import,
        PropertyAdd,
        PropertyDelete,
        PropertyUp,
        Remove,
        RemoveLibraryProperty,
        RemoveProperty
    }
}
