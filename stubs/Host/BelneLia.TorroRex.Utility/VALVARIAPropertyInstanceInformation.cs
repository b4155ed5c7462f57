// Stand-in for the host's summary of a property instance, as the module passes it on: a plain
// holder of the instance.
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The information of one property instance.
    /// </summary>
    public class VALVARIAPropertyInstanceInformation
    {
        /// <summary>
        /// The information of that instance.
        /// </summary>
        public VALVARIAPropertyInstanceInformation(IValvariaPropertyInstance propertyInstance)
        {
            PropertyInstance = propertyInstance;
        }

        /// <summary>
        /// The instance described.
        /// </summary>
        public IValvariaPropertyInstance PropertyInstance { get; private set; }
    }
}
