// Stand-in for the host's assay: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain assay.
    /// </summary>
    public class VALVARIAAssay : IValvariaAssay
    {
        private readonly VALVARIAPropertiesForCutsTable _characterization = new VALVARIAPropertiesForCutsTable();

        /// <summary>
        /// Creates an assay with the given name.
        /// </summary>
        public VALVARIAAssay(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The assay's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The cut property values of the assay.
        /// </summary>
        public IValvariaPropertiesForCutsTable Characterization
        {
            get { return _characterization; }
        }
    }
}
