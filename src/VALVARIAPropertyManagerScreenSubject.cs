namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.UI.Infrastructure;

    /// <summary>
    /// The subject the property manager screen is opened on: the property manager's view model.
    /// </summary>
    public class VALVARIAPropertyManagerScreenSubject : VALVARIAScreenSubject
    {
    }
}
