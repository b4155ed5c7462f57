/*
 * Builds a rename dialog entirely in code: a prompt, a name box, and OK and Cancel buttons. OK
 * gives a true dialog result only when the box holds non-whitespace text. Cancel closes the dialog
 * without one. Callers set NameString before showing the dialog and read it back, trimmed,
 * afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Dialog asking for a new name; OK closes it with a true result when the name is not empty.
    /// </summary>
    public class RenameWnd : Window
    {
        private readonly TextBox _nameBox = new TextBox { Margin = new Thickness(8), MinWidth = 240 };

        /// <summary>
        /// Initializes a new instance of the RenameWnd class.
        /// </summary>
        public RenameWnd()
        {
            Title = VALVARIAShellResource.Shell_ProductName;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = VALVARIABasicScreensResource.TextNewName, Margin = new Thickness(8, 8, 8, 0) });
            panel.Children.Add(_nameBox);
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button ok = new Button { Content = VALVARIABasicScreensResource.btnOk, IsDefault = true, MinWidth = 75, Margin = new Thickness(8) };
            ok.Click += (s, e) =>
            {
                // Whitespace-only text leaves DialogResult unset, so the dialog stays open instead
                // of returning a blank name.
                if (!string.IsNullOrWhiteSpace(_nameBox.Text))
                {
                    DialogResult = true;
                }
            };
            buttons.Children.Add(ok);
            // IsCancel lets Escape or this button close a ShowDialog window with a false result,
            // with no handler needed.
            buttons.Children.Add(new Button { Content = VALVARIABasicScreensResource.btnCancel, IsCancel = true, MinWidth = 75, Margin = new Thickness(8) });
            panel.Children.Add(buttons);
            Content = panel;
            // Focusing on Loaded lets the user type at once.
            Loaded += (s, e) => _nameBox.Focus();
        }

        /// <summary>
        /// The name entered, trimmed.
        /// </summary>
        public string NameString
        {
            // Null text yields an empty string, and " Cut A " yields "Cut A".
            get { return _nameBox.Text == null ? string.Empty : _nameBox.Text.Trim(); }
            set { _nameBox.Text = value; }
        }
    }
}
