namespace BelneLia.TorroRex.BasicScreens
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using BelneLia.TorroRex.Localization;

    /// <summary>
    /// Dialog editing a library grid column's property: group, property, unit and component, no
    /// cut. Its save button runs the view model's save and closes the dialog.
    /// </summary>
    public class VALVARIALimitedPropertyDialog : Window
    {
        /// <summary>
        /// Initializes a new instance of the VALVARIALimitedPropertyDialog class.
        /// </summary>
        /// <param name="viewModel">The column's view model.</param>
        public VALVARIALimitedPropertyDialog(VALVARIALimitedCutPropertyVM viewModel)
        {
            this.ViewModel = viewModel;
            this.DataContext = viewModel;
            this.Title = VALVARIAShellResource.Shell_ProductName;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            StackPanel panel = VALVARIACutPropertyDialog.BuildPropertyPanel(false);
            Button save = new Button { Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Right, MinWidth = 75 };
            save.SetBinding(ContentControl.ContentProperty, new Binding("ButtonContent"));
            save.Click += this.Save_Click;
            panel.Children.Add(save);
            this.Content = panel;
        }

        /// <summary>
        /// Gets the column's view model.
        /// </summary>
        public VALVARIALimitedCutPropertyVM ViewModel { get; private set; }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel.SaveProperty())
            {
                this.DialogResult = true;
                this.Close();
            }
        }
    }
}
