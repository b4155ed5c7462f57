// Stand-in for the host's event asking whether a fluid package may be given to an assay.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published before a fluid package is given to an assay; a subscriber sets the verdict.
    /// </summary>
    public class VALVARIAConfirmFluidPackageIsValidEvent : CompositePresentationEvent<VALVARIAConfirmFluidPackageIsValidEventArgs>
    {
    }
}
