using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Settings of the automatic molecular profile generation: the evaluation SSR limit kept in
    /// the options, and whether the second version of the generation runs.
    /// </summary>
    public class VALVARIAAutoGenerateMCProfileConfigureDlg : Window
    {
        private readonly TextBox _ssrBox = new TextBox { Margin = new Thickness(8), MinWidth = 120 };
        private readonly CheckBox _secondVersionBox = new CheckBox { Margin = new Thickness(8) };

        /// <summary>
        /// Initializes a new instance of the VALVARIAAutoGenerateMCProfileConfigureDlg class.
        /// </summary>
        public VALVARIAAutoGenerateMCProfileConfigureDlg()
        {
            Title = VALVARIAShellResource.Shell_ProductName;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = VALVARIABasicScreensResource.TextEvaluationSSR, Margin = new Thickness(8, 8, 8, 0) });
            panel.Children.Add(_ssrBox);
            _secondVersionBox.Content = VALVARIABasicScreensResource.TextUseProfileGenerationVersion2;
            panel.Children.Add(_secondVersionBox);
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button ok = new Button { Content = VALVARIABasicScreensResource.btnOk, IsDefault = true, MinWidth = 75, Margin = new Thickness(8) };
            ok.Click += (s, e) =>
            {
                if (ApplyData())
                {
                    DialogResult = true;
                }
            };
            buttons.Children.Add(ok);
            buttons.Children.Add(new Button { Content = VALVARIABasicScreensResource.btnCancel, IsCancel = true, MinWidth = 75, Margin = new Thickness(8) });
            panel.Children.Add(buttons);
            Content = panel;
        }

        /// <summary>
        /// The options holding the evaluation SSR limit.
        /// </summary>
        public IValvariaOptions Option { get; set; }

        /// <summary>
        /// Shows the options' current limit.
        /// </summary>
        public void InitializeData()
        {
            if (Option != null)
            {
                _ssrBox.Text = Option.evaluationSSR.ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Writes a positive limit back to the options; another entry is refused.
        /// </summary>
        private bool ApplyData()
        {
            double ssr;
            if (!double.TryParse(_ssrBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out ssr) || ssr <= 0)
            {
                MessageBox.Show(VALVARIAShellResource.Message_PositiveValueNeeded, VALVARIAShellResource.Shell_ProductName);
                return false;
            }
            if (Option != null)
            {
                Option.evaluationSSR = ssr;
            }
            return true;
        }

        /// <summary>
        /// Whether the second version of the generation was chosen.
        /// </summary>
        public bool isSecondVersion()
        {
            return _secondVersionBox.IsChecked == true;
        }
    }
}
