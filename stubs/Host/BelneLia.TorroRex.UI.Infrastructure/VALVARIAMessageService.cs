// Stand-in for the host's message service. The host shows the message in its message dialog; this
// stand-in asks through the way the host program sets (AskUser), which keeps it free of WPF. With
// none set it writes the message to the trace listeners and answers as a user who goes on only
// where nothing is put at risk: OK to a message, No to a Yes/No question.
using System;
using System.Diagnostics;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Tells the user a message.
    /// </summary>
    public static class VALVARIAMessageService
    {
        /// <summary>
        /// The host's way of asking the user: shows the message with those buttons and that image
        /// and gives back the answer as its MessageBoxResult number (1 OK, 2 Cancel, 6 Yes, 7 No);
        /// null while no host asks.
        /// </summary>
        public static Func<string, VALVARIAMessageBoxWindowButton, VALVARIAMessageBoxWindowImage, int> AskUser { get; set; }

        /// <summary>
        /// Tells the user the message.
        /// </summary>
        public static void HandleMessage(string message)
        {
            HandleMessageWithVALVARIAStyle(message, VALVARIAMessageBoxWindowButton.OK, VALVARIAMessageBoxWindowImage.Information);
        }

        /// <summary>
        /// Shows the message with an OK button.
        /// </summary>
        public static VALVARIAMessageBoxResult HandleMessageWithVALVARIAStyle(string message)
        {
            return HandleMessageWithVALVARIAStyle(message, VALVARIAMessageBoxWindowButton.OK, VALVARIAMessageBoxWindowImage.Information);
        }

        /// <summary>
        /// Shows the message in the host's message box style and gives the user's answer.
        /// </summary>
        public static VALVARIAMessageBoxResult HandleMessageWithVALVARIAStyle(string message, VALVARIAMessageBoxWindowButton button, VALVARIAMessageBoxWindowImage image)
        {
            if (AskUser != null)
            {
                return new VALVARIAMessageBoxResult(AskUser(message, button, image));
            }
            Trace.WriteLine(message);
            return new VALVARIAMessageBoxResult(button == VALVARIAMessageBoxWindowButton.YesNo ? 7 : 1);
        }
    }
}
