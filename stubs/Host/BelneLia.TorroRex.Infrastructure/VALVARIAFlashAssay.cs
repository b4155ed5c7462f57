// Stand-in for the host's flash data of an assay: a plain holder of two tables of values by cut,
// empty until the module fills them.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The flash data of an assay.
    /// </summary>
    public class VALVARIAFlashAssay : IValvariaFlashAssay
    {
        private readonly VALVARIAPropertiesForCutsTable _bulkTable = new VALVARIAPropertiesForCutsTable();
        private readonly VALVARIAPropertiesForCutsTable _distillationTable = new VALVARIAPropertiesForCutsTable();

        /// <summary>
        /// The flash bulk values.
        /// </summary>
        public IValvariaPropertiesForCutsTable BulkTable
        {
            get { return _bulkTable; }
        }

        /// <summary>
        /// The flash distillation points.
        /// </summary>
        public IValvariaPropertiesForCutsTable DistillationTable
        {
            get { return _distillationTable; }
        }
    }
}
