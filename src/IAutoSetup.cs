/*
 * Contract for objects that set themselves up, given a basic-setup flag.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    public interface IAutoSetup
    {
        void AutoSetup(bool isBasicSetup);
    }
}
