// Stand-in for the host's data handler of the unit editor: the editor reads and writes a cell's
// unit through it; the module only hands a new one to the editor.
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The unit editor's handler of a cell's data.
    /// </summary>
    public class VALVARIAUnitDataHandler
    {
    }
}
