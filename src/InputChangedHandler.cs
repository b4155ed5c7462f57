/*
 * Delegate for handlers that receive an InputChangedArgs describing changed input.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    public delegate void InputChangedHandler(InputChangedArgs args);
}
