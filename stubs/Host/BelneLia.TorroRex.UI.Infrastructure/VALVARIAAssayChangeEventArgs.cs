// Stand-in for the host's assay change event arguments: a plain holder of what callers set and
// read.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Which assays of which case changed, and how.
    /// </summary>
    public class VALVARIAAssayChangeEventArgs
    {
        /// <summary>
        /// Creates the arguments.
        /// </summary>
        public VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType changedType, List<Guid> assaysID, Guid caseId)
        {
            ChangedType = changedType;
            AssaysID = assaysID;
            CaseId = caseId;
        }

        /// <summary>
        /// How the assays changed.
        /// </summary>
        public VALVARIAAssayChangedType ChangedType { get; set; }

        /// <summary>
        /// The ids of the assays that changed.
        /// </summary>
        public List<Guid> AssaysID { get; set; }

        /// <summary>
        /// The id of their case.
        /// </summary>
        public Guid CaseId { get; set; }

        /// <summary>
        /// Where the input change was made.
        /// </summary>
        public VALVARIAAssayInputChangeSource InputChangeSource { get; set; }

        /// <summary>
        /// The view model that published the change.
        /// </summary>
        public object Sender { get; set; }
    
        /// <summary>
        /// The renamed assays' new and old names.
        /// </summary>
        public VALVARIAAssayNameItemList NameItemList { get; } = new VALVARIAAssayNameItemList();

        /// <summary>
        /// Whether a fluid package change only renamed the package.
        /// </summary>
        public bool RenameFPOnly { get; set; }
    }
}
