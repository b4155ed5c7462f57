using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The log of one import of advanced analytical data files: every line the parser choice and
    /// the parsers record, kept in the order they were recorded, for the user to read.
    /// </summary>
    public class AFAMMCImportAdvancedAnalyticalDataLog
    {
        #region Fields

        /// <summary>
        /// The lines recorded so far, oldest first.
        /// </summary>
        private readonly List<string> _messages = new List<string>();

        #endregion

        #region Properties

        /// <summary>
        /// The lines recorded so far, oldest first.
        /// </summary>
        public ReadOnlyCollection<string> Messages
        {
            get { return _messages.AsReadOnly(); }
        }

        #endregion

        #region Record methods

        /// <summary>
        /// Records the start of one file's import.
        /// </summary>
        /// <param name="filePath">The file being imported.</param>
        public void RecordFile(string filePath)
        {
            _messages.Add("Importing " + filePath);
        }

        /// <summary>
        /// Records the kind of workbook the parser choice found in a file.
        /// </summary>
        /// <param name="filePath">The file.</param>
        /// <param name="parserType">The kind found.</param>
        public void RecordParserType(string filePath, ParserType parserType)
        {
            _messages.Add(Path.GetFileName(filePath) + " is read as " + parserType + " data.");
        }

        /// <summary>
        /// Records that a file was not imported, and why.
        /// </summary>
        /// <param name="filePath">The file.</param>
        /// <param name="reason">Why it was skipped, as the end of a sentence.</param>
        public void RecordFileSkipped(string filePath, string reason)
        {
            _messages.Add(Path.GetFileName(filePath) + " " + reason);
        }

        /// <summary>
        /// Records what became of a sheet (or a file): its name followed by the message, such as
        /// "HC has been identified to contain Aromatics [HC]".
        /// </summary>
        /// <param name="tabName">The sheet's (or the file's) name.</param>
        /// <param name="message">What became of it.</param>
        public void RecordTabIdentification(string tabName, string message)
        {
            _messages.Add(tabName + " " + message.Trim());
        }

        /// <summary>
        /// Records the kind of data being read, such as "FT-ICR" or "Pos-FT-ICR-MS".
        /// </summary>
        /// <param name="esiType">The kind of data.</param>
        public void RecordESIType(string esiType)
        {
            _messages.Add("Data type: " + esiType);
        }

        /// <summary>
        /// Records the cut an FT-ICR file is read onto, the number taken from its file name.
        /// </summary>
        /// <param name="cutName">The cut number as text; empty when the file name gives none.</param>
        public void RecordESICutRange(string cutName)
        {
            _messages.Add(CutLine("FT-ICR", cutName));
        }

        /// <summary>
        /// Records the cut a GC-FI-ToF file is read onto, the number taken from its file name.
        /// </summary>
        /// <param name="cutName">The cut number as text; empty when the file name gives none.</param>
        public void RecordGCFIToFCutRange(string cutName)
        {
            _messages.Add(CutLine("GC-FI-ToF", cutName));
        }

        /// <summary>
        /// Records a molecular class found in the file.
        /// </summary>
        /// <param name="className">The class name, such as "Aromatics [HC]".</param>
        public void RecordClassFound(string className)
        {
            _messages.Add("Class found: " + className);
        }

        /// <summary>
        /// Records a class weight worked out from the file, as the parser words it.
        /// </summary>
        /// <param name="message">The class and its weight.</param>
        public void RecordClassWtComputed(string message)
        {
            _messages.Add(message);
        }

        /// <summary>
        /// Records that the cut's earlier data of one kind is replaced by this import.
        /// </summary>
        /// <param name="dataKind">The kind of data replaced, such as "GC-FI-ToF" or "ESI+ FT-ICR".</param>
        public void ReplaceFile(string dataKind)
        {
            _messages.Add("The cut's earlier " + dataKind + " data is replaced.");
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The line telling which cut a file of that kind is read onto.
        /// </summary>
        private static string CutLine(string dataKind, string cutName)
        {
            if (string.IsNullOrEmpty(cutName))
            {
                return dataKind + " data: the file name gives no cut number.";
            }
            return dataKind + " data for cut " + cutName;
        }

        #endregion
    }
}
