// Stand-in for the host's message service. The host shows the message in its message dialog; this
// stand-in writes it to the trace listeners, which keeps it free of WPF.
using System.Diagnostics;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Tells the user a message.
    /// </summary>
    public static class VALVARIAMessageService
    {
        /// <summary>
        /// Tells the user the message.
        /// </summary>
        public static void HandleMessage(string message)
        {
            Trace.WriteLine(message);
        }

        /// <summary>
        /// Tells the user the message in the host's message box style. The stand-in writes it to
        /// the trace listeners; with nobody to ask, it answers OK.
        /// </summary>
        /// <summary>
        /// Shows the message with an OK button.
        /// </summary>
        public static VALVARIAMessageBoxResult HandleMessageWithVALVARIAStyle(string message)
        {
            Trace.WriteLine(message);
            return new VALVARIAMessageBoxResult(1);
        }

        public static VALVARIAMessageBoxResult HandleMessageWithVALVARIAStyle(string message, VALVARIAMessageBoxWindowButton button, VALVARIAMessageBoxWindowImage image)
        {
            Trace.WriteLine(message);
            return new VALVARIAMessageBoxResult(1);
        }
    }
}
