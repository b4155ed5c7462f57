using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The segment dialog of a class: the segment grid with OK and Cancel; Cancel (or closing the
    /// window) puts the segments back as they were.
    /// </summary>
    public class MCMolDistSegSettingWindow : Window
    {
        private bool _accepted = false;

        /// <summary>
        /// Creates the dialog without a class in its title.
        /// </summary>
        public MCMolDistSegSettingWindow()
            : this(null)
        {
        }

        /// <summary>
        /// Creates the dialog for the named class.
        /// </summary>
        public MCMolDistSegSettingWindow(string className)
        {
            Title = string.IsNullOrEmpty(className) ? "Molecular distribution" : "Molecular distribution - " + className;
            Width = 640;
            Height = 400;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SegSettingControl = new MCMolDistSegSettingControl();

            Button okButton = new Button() { Content = "OK", MinWidth = 75, Margin = new Thickness(3), IsDefault = true };
            okButton.Click += OkButton_Click;
            Button cancelButton = new Button() { Content = "Cancel", MinWidth = 75, Margin = new Thickness(3), IsCancel = true };
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);
            DockPanel.SetDock(buttons, Dock.Bottom);
            DockPanel panel = new DockPanel() { Margin = new Thickness(6) };
            panel.Children.Add(buttons);
            panel.Children.Add(SegSettingControl);
            Content = panel;
            Closed += MCMolDistSegSettingWindow_Closed;
        }

        /// <summary>
        /// The segment grid.
        /// </summary>
        public MCMolDistSegSettingControl SegSettingControl { get; private set; }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            _accepted = true;
            DialogResult = true;
        }

        private void MCMolDistSegSettingWindow_Closed(object sender, System.EventArgs e)
        {
            IMcMolDistSegSettingRestore restore = SegSettingControl.ViewModel as IMcMolDistSegSettingRestore;
            if (!_accepted && restore != null)
            {
                restore.RestoreSegmentList();
            }
        }
    }
}
