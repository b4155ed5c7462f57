// Stand-in for the host's manager of the editor shown over a grid cell: it keeps the editor
// shown and hides it.
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Shows and hides the editor over a grid cell.
    /// </summary>
    public class VALVARIAAdorningEditorManager
    {
        /// <summary>
        /// The editor shown; null when none.
        /// </summary>
        public Control CurrentEditor { get; private set; }

        /// <summary>
        /// Shows the editor.
        /// </summary>
        public void ShowEditor(Control editor)
        {
            HideEditor();
            CurrentEditor = editor;
            if (editor != null)
            {
                editor.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the editor shown, if any.
        /// </summary>
        public void HideEditor()
        {
            if (CurrentEditor != null)
            {
                CurrentEditor.Visibility = Visibility.Collapsed;
                CurrentEditor = null;
            }
        }

        /// <summary>
        /// Checks the editor shown is still there: one hidden meanwhile is let go.
        /// </summary>
        public void VerifyAdorner()
        {
            if (CurrentEditor != null && CurrentEditor.Visibility != Visibility.Visible)
            {
                CurrentEditor = null;
            }
        }
    }
}
