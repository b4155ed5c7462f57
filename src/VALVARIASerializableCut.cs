using System.Collections.Generic;
using System.Runtime.Serialization;
using BelneLia.TorroRex.Infrastructure;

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

        /// <summary>
        /// The template cuts of a table's cuts: each cut's name, and its bounds in SI where set.
        /// </summary>
        public static List<VALVARIASerializableCut> FromCuts(IEnumerable<IValvariaCutDescription> cuts)
        {
            List<VALVARIASerializableCut> result = new List<VALVARIASerializableCut>();
            foreach (IValvariaCutDescription cut in cuts)
            {
                VALVARIASerializableCut sCut = new VALVARIASerializableCut();
                sCut.Name = cut.Name;
                if (cut.LowerTemperature.VType != VALVARIATemperature.ValueType.Invalid) sCut.LT = cut.LowerTemperature.ValueSI;
                if (cut.UpperTemperature.VType != VALVARIATemperature.ValueType.Invalid) sCut.UT = cut.UpperTemperature.ValueSI;
                result.Add(sCut);
            }
            return result;
        }
    }
}
