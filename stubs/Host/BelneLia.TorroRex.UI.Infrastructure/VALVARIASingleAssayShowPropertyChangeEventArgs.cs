// Stand-in for the arguments of the host's event: when the properties shown for single assays changed.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The arguments of the event published when the properties shown for single assays changed.
    /// </summary>
    public class VALVARIASingleAssayShowPropertyChangeEventArgs
    {
        /// <summary>
        /// The case concerned.
        /// </summary>
        public System.Guid CaseId { get; set; }

        /// <summary>
        /// An empty change.
        /// </summary>
        public VALVARIASingleAssayShowPropertyChangeEventArgs()
        {
        }

        /// <summary>
        /// A property of the assay was added (bAdd) or removed, from the given place.
        /// </summary>
        public VALVARIASingleAssayShowPropertyChangeEventArgs(bool bAdd, VALVARIASingleAssayPropertyChangeSourceEnum changeSource, System.Guid assayId)
        {
            IsAdd = bAdd;
            ChangeSource = changeSource;
            AssayID = assayId;
        }

        /// <summary>
        /// Whether a property was added rather than removed.
        /// </summary>
        public bool IsAdd { get; set; }

        /// <summary>
        /// Where the change was made.
        /// </summary>
        public VALVARIASingleAssayPropertyChangeSourceEnum ChangeSource { get; set; }

        /// <summary>
        /// The assay whose shown properties changed.
        /// </summary>
        public System.Guid AssayID { get; set; }
    }
}
