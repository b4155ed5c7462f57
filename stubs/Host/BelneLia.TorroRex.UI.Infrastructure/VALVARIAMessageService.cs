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
    }
}
