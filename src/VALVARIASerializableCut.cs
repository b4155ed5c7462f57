using System.Runtime.Serialization;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// A cut of an assay input template: its name and its lower and upper temperatures in SI.
    /// </summary>
    [DataContract]
    public class VALVARIASerializableCut
    {
        /// <summary>
        /// The cut's name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// The lower temperature in SI; NaN when blank.
        /// </summary>
        [DataMember]
        public double LT { get; set; } = double.NaN;

        /// <summary>
        /// The upper temperature in SI; NaN when blank.
        /// </summary>
        [DataMember]
        public double UT { get; set; } = double.NaN;
    }
}
