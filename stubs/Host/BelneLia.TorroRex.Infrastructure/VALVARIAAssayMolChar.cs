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

        private readonly List<IValvariaAssayMCParamBase> _listClassWeight = new List<IValvariaAssayMCParamBase>();
        private readonly List<IValvariaAssayMCParamBase> _listViscosity = new List<IValvariaAssayMCParamBase>();
        private readonly List<IValvariaAssayMCMolDist> _listMolDistribution = new List<IValvariaAssayMCMolDist>();
        private readonly Dictionary<string, IValvariaAssayMCRegData> _listRegData = new Dictionary<string, IValvariaAssayMCRegData>();
        private readonly Dictionary<string, string> _dicGroupName = new Dictionary<string, string>();
        private readonly Dictionary<string, List<IValvariaPropertyValue>> _dicAvgProperty = new Dictionary<string, List<IValvariaPropertyValue>>();

        /// <summary>
        /// The class weights.
        /// </summary>
        public List<IValvariaAssayMCParamBase> ListClassWeight
        {
            get { return _listClassWeight; }
        }

        /// <summary>
        /// The viscosity parameters.
        /// </summary>
        public List<IValvariaAssayMCParamBase> ListViscosity
        {
            get { return _listViscosity; }
        }

        /// <summary>
        /// The molecular distributions.
        /// </summary>
        public List<IValvariaAssayMCMolDist> ListMolDistribution
        {
            get { return _listMolDistribution; }
        }

        /// <summary>
        /// The properties the regression fits, by name.
        /// </summary>
        public Dictionary<string, IValvariaAssayMCRegData> ListRegData
        {
            get { return _listRegData; }
        }

        /// <summary>
        /// The group of each class.
        /// </summary>
        public Dictionary<string, string> DicGroupName
        {
            get { return _dicGroupName; }
        }

        /// <summary>
        /// The average properties of each class.
        /// </summary>
        public Dictionary<string, List<IValvariaPropertyValue>> DicAvgProperty
        {
            get { return _dicAvgProperty; }
        }

        /// <summary>
        /// Adds the property with its standard deviation, or updates the deviation of one there.
        /// </summary>
        public void SetRegressionData(string propName, double stdDev)
        {
            IValvariaAssayMCRegData data;
            if (!_listRegData.TryGetValue(propName, out data))
            {
                data = new VALVARIAAssayMCRegData() { MCRegDataName = propName };
                _listRegData.Add(propName, data);
            }
            data.MCRegStdDev = stdDev;
        }

        /// <summary>
        /// Whether the next run regresses.
        /// </summary>
        public bool EnableRegression { get; set; }

        /// <summary>
        /// Whether the input is complete; true unless set otherwise.
        /// </summary>
        public bool InputComplete { get; set; } = true;

        /// <summary>
        /// The regression's state; 0 (not run) at first.
        /// </summary>
        public int RegStatusFlag { get; set; }

        /// <summary>
        /// The regression's state as text.
        /// </summary>
        public string RegStatusText { get; set; } = string.Empty;

        /// <summary>
        /// The regression's tolerance.
        /// </summary>
        public double RegTol { get; set; } = 0.0001;

        /// <summary>
        /// The regression's iteration limit.
        /// </summary>
        public int RegMaxIter { get; set; } = 100;

        /// <summary>
        /// The sloppy value of the regression.
        /// </summary>
        public double SloppyValue { get; set; }

        /// <summary>
        /// The iterations the last run took.
        /// </summary>
        public int NumberOfIteration { get; set; }

        /// <summary>
        /// The objective function of the last run.
        /// </summary>
        public string ObjectiveFunction { get; set; } = string.Empty;

        /// <summary>
        /// The sum of squares left by the last run.
        /// </summary>
        public double Residual { get; set; }

        /// <summary>
        /// The molecular library version.
        /// </summary>
        public string MCAssayVersion { get; set; } = string.Empty;
    }
}
