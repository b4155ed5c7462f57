// Stand-in for the host's generic dialog window: a plain WPF window showing a content above a row
// of buttons. The OK button runs the command given to it and, when the content (an
// IValvariaGenericWindowContent) allows, closes the window with a true result; Cancel closes it
// with a false result. Help ids are kept; the stand-in has no help.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A dialog window with a content and OK / Cancel buttons.
    /// </summary>
    public class GenericWindow : Window
    {
        private readonly ContentControl _content = new ContentControl();
        private readonly StackPanel _buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        private readonly Button _ok = new Button { Content = "OK", MinWidth = 75, Margin = new Thickness(4), IsDefault = true };
        private readonly Button _cancel = new Button { Content = "Cancel", MinWidth = 75, Margin = new Thickness(4), IsCancel = true };
        private ICommand _okCommand;

        /// <summary>
        /// Builds the window's layout.
        /// </summary>
        public GenericWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(_buttons, Dock.Bottom);
            _buttons.Children.Add(_ok);
            _buttons.Children.Add(_cancel);
            panel.Children.Add(_buttons);
            panel.Children.Add(_content);
            Content = panel;
            _ok.Click += Ok_Click;
            _cancel.Click += (s, e) => { DialogResult = false; };
        }

        /// <summary>
        /// The help topic of the window.
        /// </summary>
        public string HelpId { get; private set; }

        /// <summary>
        /// Shows the content in the window.
        /// </summary>
        public void SetContent(object content)
        {
            _content.Content = content;
        }

        /// <summary>
        /// Sets a button's caption and the command it runs.
        /// </summary>
        public void SetButtonCation(ButtonDefinition button, string caption, ICommand command)
        {
            SetButtonCation((int)button, caption, command);
        }

        /// <summary>
        /// Sets a button's caption and the command it runs, by position (0 OK, 1 Cancel).
        /// </summary>
        public void SetButtonCation(int button, string caption, ICommand command)
        {
            if (button == (int)ButtonDefinition.OK)
            {
                _ok.Content = caption;
                _okCommand = command;
            }
            else
            {
                _cancel.Content = caption;
            }
        }

        /// <summary>
        /// Aligns the row of buttons.
        /// </summary>
        public void SetButtonAlignment(HorizontalAlignment alignment)
        {
            _buttons.HorizontalAlignment = alignment;
        }

        /// <summary>
        /// Keeps the window's help topic.
        /// </summary>
        public void SetHelpId(string helpId)
        {
            HelpId = helpId;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (_okCommand != null && _okCommand.CanExecute(null))
            {
                _okCommand.Execute(null);
            }

            IValvariaGenericWindowContent content = _content.Content as IValvariaGenericWindowContent;
            if (content == null || content.CanClose())
            {
                DialogResult = true;
            }
        }
    }
}
