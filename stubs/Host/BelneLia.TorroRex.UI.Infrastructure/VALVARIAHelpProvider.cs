// Stand-in for the host's help provider, which opens the help topic of a window. The stand-in has
// no help file: it writes the request to the trace.
using System.Diagnostics;
using System.Windows.Input;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Handles the Help command.
    /// </summary>
    public static class VALVARIAHelpProvider
    {
        /// <summary>
        /// Shows the help of the window the command came from.
        /// </summary>
        public static void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Trace.WriteLine("Help requested for " + (sender == null ? "the program" : sender.GetType().Name));
            e.Handled = true;
        }

        /// <summary>
        /// Help can always be shown.
        /// </summary>
        public static void CanExecuteHelp(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// The help topic id of an element, as an attached property (a string).
        /// </summary>
        public static readonly System.Windows.DependencyProperty HelpIdProperty =
            System.Windows.DependencyProperty.RegisterAttached("HelpId", typeof(string), typeof(VALVARIAHelpProvider), new System.Windows.PropertyMetadata(null));
    }
}
