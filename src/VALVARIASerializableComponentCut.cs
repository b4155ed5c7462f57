using System.Runtime.Serialization;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// A cut of the pure component section of an assay input template, with its composition
    /// basis.
    /// </summary>
    [DataContract]
    public class VALVARIASerializableComponentCut : VALVARIASerializableCut
    {
        /// <summary>
        /// The composition basis: mass or volume.
        /// </summary>
        [DataMember]
        public string Method { get; set; }
    }
}
