// Stand-in for the host's molecular characterization data of an assay: a plain holder of what
// callers set and read.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain holder of an assay's molecular characterization data.
    /// </summary>
    public class VALVARIAAssayMolChar : IValvariaAssayMolChar
    {
        /// <summary>
        /// The cut numbers an advanced data file can name: one or two digits, 0 to 99.
        /// </summary>
        private const int CutNumberCount = 100;

        private readonly List<IValvariaAssayMCAdvData> _listMCAdvData = new List<IValvariaAssayMCAdvData>();

        /// <summary>
        /// Creates the data with an empty advanced data entry for each cut number.
        /// </summary>
        public VALVARIAAssayMolChar()
        {
            for (int i = 0; i < CutNumberCount; i++)
            {
                _listMCAdvData.Add(new VALVARIAAssayMCAdvData());
            }
        }

        /// <summary>
        /// The advanced analytical data by cut number.
        /// </summary>
        public IList<IValvariaAssayMCAdvData> ListMCAdvData
        {
            get { return _listMCAdvData; }
        }
    }
}
