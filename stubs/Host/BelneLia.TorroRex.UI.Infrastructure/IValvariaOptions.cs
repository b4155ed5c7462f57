// Stand-in for the host's program options: the members the module calls.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The program's options.
    /// </summary>
    public interface IValvariaOptions
    {
        /// <summary>
        /// The mode the program runs in.
        /// </summary>
        VALVARIARunMode RunMode { get; set; }

        /// <summary>
        /// Appends a line to the log of the automatic molecular profile generation.
        /// </summary>
        void AddMessageToProfileGenerateLogFile(string message);

        /// <summary>
        /// The largest residual (sum of squares) at which an evaluated molecular profile is
        /// accepted without regression.
        /// </summary>
        double evaluationSSR { get; set; }
    
        /// <summary>
        /// The folder for temporary files, ending with a directory separator.
        /// </summary>
        string TempPath { get; set; }

        /// <summary>
        /// The planning model's name shown on the case node.
        /// </summary>
        string PIMSModelDisplayName { get; set; }

        /// <summary>
        /// Whether dialogs show on the task bar.
        /// </summary>
        bool IsShowDialogOnTaskBar { get; set; }

        /// <summary>
        /// When the molecular node may characterize: 1 always, 0 for assays not taken from a
        /// library (or open for input editing), otherwise as the molecular node decides.
        /// </summary>
        int MolecularMethodNodeFlag { get; set; }
    }
}
