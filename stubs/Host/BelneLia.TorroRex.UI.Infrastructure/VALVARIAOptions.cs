// Stand-in for the host's program options: a plain holder of what callers set and read. The
// profile generation log is a text file, by default ProfileGenerate.log in the temporary folder.
using System.IO;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The program's options.
    /// </summary>
    public class VALVARIAOptions : IValvariaOptions
    {
        /// <summary>
        /// The mode the program runs in.
        /// </summary>
        public VALVARIARunMode RunMode { get; set; }

        /// <summary>
        /// The file the profile generation log is appended to.
        /// </summary>
        public string ProfileGenerateLogFile { get; set; } = Path.Combine(Path.GetTempPath(), "ProfileGenerate.log");

        /// <summary>
        /// Appends the message as a line to ProfileGenerateLogFile.
        /// </summary>
        public void AddMessageToProfileGenerateLogFile(string message)
        {
            File.AppendAllText(ProfileGenerateLogFile, message + System.Environment.NewLine);
        }

        /// <summary>
        /// The largest residual at which an evaluated profile is accepted; 1 unless set.
        /// </summary>
        public double evaluationSSR { get; set; } = 1.0;
    
        /// <summary>
        /// The folder for temporary files, ending with a directory separator; the system's
        /// temporary folder unless set.
        /// </summary>
        public string TempPath { get; set; } = Path.GetTempPath();

        /// <summary>
        /// The planning model's name shown on the case node.
        /// </summary>
        public string PIMSModelDisplayName { get; set; }

        /// <summary>
        /// Whether dialogs show on the task bar.
        /// </summary>
        public bool IsShowDialogOnTaskBar { get; set; }

        /// <summary>
        /// When the molecular node may characterize; 0 (assays not from a library) by default.
        /// </summary>
        public int MolecularMethodNodeFlag { get; set; }
    }
}
