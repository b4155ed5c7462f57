// Stand-in for the host's flash data of an assay: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The flash data of an assay: new whole crude bulk values and distillation points that the
    /// assay is recharacterized with.
    /// </summary>
    public interface IValvariaFlashAssay
    {
        /// <summary>
        /// The flash bulk values, on the table's first cut.
        /// </summary>
        IValvariaPropertiesForCutsTable BulkTable { get; }

        /// <summary>
        /// The flash distillation points (temperature at a yield %), on the table's first cut.
        /// </summary>
        IValvariaPropertiesForCutsTable DistillationTable { get; }
    }
}
