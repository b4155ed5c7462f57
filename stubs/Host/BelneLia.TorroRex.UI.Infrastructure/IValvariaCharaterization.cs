// Stand-in for the host's interface of the characterization service, which the module implements
// (VALVARIACharacterization) and the assay nodes call: the members called.
using System.Collections.Generic;
using System.Threading;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Characterizes assays.
    /// </summary>
    public interface IValvariaCharaterization
    {
        /// <summary>
        /// Characterizes the assay of an assay node. isSingleAssay is true when the node itself
        /// asked and refreshes its own children afterwards; false when the assays list runs it
        /// for one assay after another.
        /// </summary>
        void CharacterizeAssay(IValvariaViewModel assayViewModel, bool isSingleAssay);

        /// <summary>
        /// Characterizes one batch of the assays of a parallel run; stops between assays once
        /// stopHandle is set.
        /// </summary>
        void CharacterizeAssayInParallel(IList<IValvariaAssay> assays, WaitHandle stopHandle, bool isRegression, bool isStoreProperties, bool isPublishChange);

        /// <summary>
        /// Runs the molecular regression of one batch of the assays of a parallel run; stops
        /// between assays once stopHandle is set.
        /// </summary>
        void RunRegressionInParallel(IList<IValvariaAssay> assays, WaitHandle stopHandle, bool isPublishChange);
    }
}
