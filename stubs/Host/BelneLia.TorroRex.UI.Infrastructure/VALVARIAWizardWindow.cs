// Stand-in for the host's VALVARIAWizardWindow: a plain WPF window that shows the current step's
// control with a button bar (the step's own buttons, then its visible wizard buttons, enabled as
// the step says) and closes when the wizard asks to.
using System;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The window a wizard is shown in.
    /// </summary>
    public class VALVARIAWizardWindow : Window
    {
        private readonly ContentControl _workspace = new ContentControl();
        private readonly StackPanel _buttonBar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        private VALVARIAWizardViewModel _viewModel;
        private bool _isClosing;

        /// <summary>
        /// An empty wizard window.
        /// </summary>
        public VALVARIAWizardWindow()
        {
            DockPanel panel = new DockPanel { Background = SystemColors.WindowBrush };
            DockPanel.SetDock(_buttonBar, Dock.Bottom);
            panel.Children.Add(_buttonBar);
            panel.Children.Add(_workspace);
            Content = panel;
        }

        /// <summary>
        /// The wizard shown; setting it shows its current step.
        /// </summary>
        public VALVARIAWizardViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                if (_viewModel != null)
                {
                    _viewModel.CurrentStepChanged -= OnCurrentStepChanged;
                    _viewModel.CloseWizard -= OnCloseWizard;
                }
                _viewModel = value;
                DataContext = value;
                if (_viewModel != null)
                {
                    _viewModel.CurrentStepChanged += OnCurrentStepChanged;
                    _viewModel.CloseWizard += OnCloseWizard;
                }
                ShowCurrentStep();
            }
        }

        private void OnCurrentStepChanged(object sender, EventArgs e)
        {
            ShowCurrentStep();
        }

        private void OnCloseWizard(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            // Both the step and the wizard may ask for the same click; the window closes once.
            if (IsLoaded && !_isClosing)
            {
                _isClosing = true;
                Close();
            }
        }

        /// <summary>
        /// Puts the current step's control and buttons in the window.
        /// </summary>
        private void ShowCurrentStep()
        {
            _buttonBar.Children.Clear();
            VALVARIAWizardStep step = _viewModel == null ? null : _viewModel.CurrentStep;
            _workspace.Content = step == null ? null : step.WorkspaceCtrl;
            if (step == null)
            {
                return;
            }
            IValvariaWizardWorkspaceControl workspace = step.WorkspaceCtrl as IValvariaWizardWorkspaceControl;
            if (workspace != null && workspace.CustomerizedButtons != null)
            {
                foreach (Button button in workspace.CustomerizedButtons)
                {
                    Panel oldParent = button.Parent as Panel;
                    if (oldParent != null)
                    {
                        oldParent.Children.Remove(button);
                    }
                    _buttonBar.Children.Add(button);
                }
            }
            foreach (VALVARIAWizardButton kind in Enum.GetValues(typeof(VALVARIAWizardButton)))
            {
                if (kind == VALVARIAWizardButton._NoButton || (step.VisiableButton & kind) != kind)
                {
                    continue;
                }
                VALVARIAWizardButton clicked = kind;
                Button button = new Button { Content = kind.ToString(), Margin = new Thickness(4), MinWidth = 75 };
                button.IsEnabled = (step.EnabledButton & kind) == kind;
                button.Click += (s, e) => _viewModel.ClickButton(clicked);
                _buttonBar.Children.Add(button);
            }
        }
    }
}
