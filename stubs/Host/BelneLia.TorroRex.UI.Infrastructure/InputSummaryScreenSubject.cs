// Stand-in for the host's subject of an assay's input screen: the input view model.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// What an input screen shows: the input view model of an assay.
    /// </summary>
    public class InputSummaryScreenSubject : VALVARIAScreenSubject
    {
    }
}
