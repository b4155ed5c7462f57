// Stand-in for the host's places where property lists are shown, as the module names them.
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A place where a list of properties is shown.
    /// </summary>
    public enum VALVARIAPropertyDisplaySource
    {
        PropertyTableImportedFile
    }
}
