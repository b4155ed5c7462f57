// Stand-in for the host's document interface: the members the module calls.
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The open document: its current case and that case's view model.
    /// </summary>
    public interface IValvariaDocument
    {
        /// <summary>
        /// The current case, or null.
        /// </summary>
        IValvariaCase GetCurrentCase();

        /// <summary>
        /// The view model of the current case (the case tree), or null.
        /// </summary>
        IValvariaViewModel GetCurrentCaseModel();

        /// <summary>
        /// Adds a node of the named view model for the current case's assay of that name to the
        /// case tree, under the given parent view model (the case's assays node when null), and
        /// returns the node's view model.
        /// </summary>
        IValvariaViewModel AddEmptyAssay(string assayName, string viewModelName, IValvariaViewModel parent);

        /// <summary>
        /// The view model of the assay of that id in the case tree, or null.
        /// </summary>
        IValvariaViewModel GetAssayViewModelByUUID(System.Guid assayId);

        /// <summary>
        /// Runs a document command by name; results go into the VALVARIACommandGeneralResult given.
        /// </summary>
        void RunCommand(string commandName, object args);

        /// <summary>
        /// The ribbon the property manager screen shows, or null.
        /// </summary>
        Infragistics.Windows.Ribbon.XamRibbon PropertyManageRibbon { get; }

        /// <summary>
        /// Makes a new case the current one; returns whether it did.
        /// </summary>
        bool CreateNewCase(string caseName);
    }
}
