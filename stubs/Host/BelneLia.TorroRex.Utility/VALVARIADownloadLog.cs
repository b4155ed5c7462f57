// Stand-in for the host's import log: the lines an import writes, kept in memory. The host writes
// the log to its log file and window; this stand-in only keeps the text.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The log of an import, line by line.
    /// </summary>
    public class VALVARIADownloadLog
    {
        private readonly List<string> _lines = new List<string>();
        private int _tabs = 0;

        /// <summary>
        /// The lines written, in order.
        /// </summary>
        public IList<string> Lines
        {
            get { return _lines; }
        }

        /// <summary>
        /// The lines written, one per line.
        /// </summary>
        public string Text
        {
            get { return string.Join(Environment.NewLine, _lines); }
        }

        /// <summary>
        /// Writes a line, indented by the current number of tabs.
        /// </summary>
        public void AddLine(string line)
        {
            _lines.Add(new string('\t', _tabs) + line);
        }

        /// <summary>
        /// Indents the lines that follow one tab less (not below none).
        /// </summary>
        public void PopTab()
        {
            if (_tabs > 0)
            {
                _tabs--;
            }
        }

        /// <summary>
        /// Writes the result of converting a source: who converted it, what, the status, and the
        /// message.
        /// </summary>
        public void AddConvertInfo(string companyName, string sourceName, string status, string message)
        {
            AddLine(companyName + ": " + sourceName + ": " + status);
            AddLine(message);
        }
    }
}
