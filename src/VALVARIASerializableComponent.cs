using System.Runtime.Serialization;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// A pure component of an assay input template.
    /// </summary>
    [DataContract]
    public class VALVARIASerializableComponent
    {
        /// <summary>
        /// The component's name.
        /// </summary>
        [DataMember]
        public string ComponentName { get; set; }
    }
}
