/*
 * Holds one X/Y pair of parsed values; either side may be null.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.Infrastructure;

    public class VALVARIACruPropertyValuePair
    {
        public VALVARIACruPropertyValue X { get; set; }

        public VALVARIACruPropertyValue Y { get; set; }
    }
}
