using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The assay input template the input screen writes: the input sections' cuts and components,
    /// serialized with DataContractSerializer.
    /// </summary>
    [DataContract]
    public class VALVARIASerializableTable
    {
        /// <summary>
        /// The cuts of the pure component section, with their composition basis.
        /// </summary>
        [DataMember]
        public List<VALVARIASerializableComponentCut> ComponentCuts { get; set; }

        /// <summary>
        /// The components of the pure component section.
        /// </summary>
        [DataMember]
        public List<VALVARIASerializableComponent> Components { get; set; }

        /// <summary>
        /// The cuts of the distillation section.
        /// </summary>
        [DataMember]
        public List<VALVARIASerializableCut> DistillationCuts { get; set; }

        /// <summary>
        /// The cuts of the input summary section.
        /// </summary>
        [DataMember]
        public List<VALVARIASerializableCut> InputCuts { get; set; }

        /// <summary>
        /// The property names of the input summary section.
        /// </summary>
        [DataMember]
        public List<string> InputProperties { get; set; }
    }
}
