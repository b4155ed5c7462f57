/*
 * Wraps an IValvariaAssayMCParamBase by handing it to the MCParamBaseCellValue constructor, but
 * overrides each parameter property shown here with its own storage. Values written to the wrapper
 * are read back from these fields and auto-properties, and the overrides never call into the base
 * implementations.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    public class MolecularSpecificationSummaryParamBaseCellValueWrapper: MCParamBaseCellValue
    {
        public MolecularSpecificationSummaryParamBaseCellValueWrapper(IValvariaAssayMCParamBase paraBase) : base(paraBase) { }
        
        /// <summary>
        /// Backs MCParamName. Field initializers run before the base constructor, so a value the
        /// base stores through the MCParamName override while constructing is kept.
        /// </summary>
        private string _GroupName=string.Empty;
        public override string MCParamName
        {
            get
            {
                return _GroupName;
            }
            set
            {
                _GroupName = value;
            }
        }

        public override double? LowerBound
        {
            get;
            set;
        }

        public override string MCClassName
        {
            get;
            set;
        }

        public override int? MCParamStatus
        {
            get;
            set;
        }

        public override double? MCParamValue
        {
            get;
            set;
        }

        public override bool? MCToBeRegressed
        {
            get;
            set;
        }

        public override double? UpperBound
        {
            get;
            set;
        }
    }
}
