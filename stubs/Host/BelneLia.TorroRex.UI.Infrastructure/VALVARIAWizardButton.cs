// Stand-in for the host's VALVARIAWizardButton: the wizard's button bar buttons, as flags so a
// step can name the ones it shows and the ones it enables.
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The buttons of the wizard's button bar.
    /// </summary>
    [Flags]
    public enum VALVARIAWizardButton
    {
        /// <summary>No button.</summary>
        _NoButton = 0,

        /// <summary>Goes to the previous step.</summary>
        Back = 1,

        /// <summary>Goes to the previous step (the export wizards' name).</summary>
        Previous = 2,

        /// <summary>Goes to the next step.</summary>
        Next = 4,

        /// <summary>Saves the step's settings.</summary>
        Save = 8,

        /// <summary>Generates the wizard's result.</summary>
        Generate = 16,

        /// <summary>Creates the wizard's result.</summary>
        Create = 32,

        /// <summary>Imports a template.</summary>
        Import = 64,

        /// <summary>Exports the wizard's result.</summary>
        Export = 128,

        /// <summary>Closes the wizard without a result.</summary>
        Cancel = 256,

        /// <summary>Closes the wizard.</summary>
        Close = 512
    }
}
