namespace BelneLia.TorroRex.BasicScreens
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using BelneLia.TorroRex.Localization;

    /// <summary>
    /// Dialog choosing a column's property: group, property, unit, component and cut. Its save
    /// button runs the view model's SaveCommand and closes the dialog.
    /// </summary>
    public class VALVARIACutPropertyDialog : Window
    {
        /// <summary>
        /// Initializes a new instance of the VALVARIACutPropertyDialog class.
        /// </summary>
        /// <param name="viewModel">The column's view model.</param>
        public VALVARIACutPropertyDialog(VALVARIACutPropertyVM viewModel)
            : this(viewModel, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the VALVARIACutPropertyDialog class, with or without the
        /// cut.
        /// </summary>
        /// <param name="viewModel">The column's view model.</param>
        /// <param name="withCut">Whether the cut name and bounds are offered.</param>
        protected VALVARIACutPropertyDialog(VALVARIACutPropertyVM viewModel, bool withCut)
        {
            this.ViewModel = viewModel;
            this.DataContext = viewModel;
            this.Title = VALVARIAShellResource.Shell_ProductName;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            StackPanel panel = BuildPropertyPanel(withCut);
            Button save = new Button { Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Right, MinWidth = 75 };
            save.SetBinding(ContentControl.ContentProperty, new Binding("ButtonContent"));
            save.Click += this.Save_Click;
            panel.Children.Add(save);
            this.Content = panel;
        }

        /// <summary>
        /// Gets the column's view model.
        /// </summary>
        public VALVARIACutPropertyVM ViewModel { get; private set; }

        /// <summary>
        /// Builds the rows choosing group, property, unit, component and (optionally) the cut,
        /// bound to a VALVARIACutPropertyVM data context.
        /// </summary>
        /// <param name="withCut">Whether the cut name and bounds are offered.</param>
        /// <returns>The panel.</returns>
        public static StackPanel BuildPropertyPanel(bool withCut)
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(8), MinWidth = 320 };
            AddCombo(panel, VALVARIABasicScreensResource.TextColumnNameGroup, "GroupList", "GroupSelectItem");
            AddCombo(panel, VALVARIABasicScreensResource.TextColumnNameProperty, "PropList", "PropSelectItem");
            AddCombo(panel, VALVARIABasicScreensResource.TextColumnNameUnit, "PropUnitList", "PropUnitSelectItem");
            ComboBox comp = AddCombo(panel, VALVARIABasicScreensResource.TextColumnNameComponent, "CompList", "CompNameSelectItem");
            comp.SetBinding(UIElement.IsEnabledProperty, new Binding("IsComponentProperty"));
            if (withCut)
            {
                AddText(panel, VALVARIABasicScreensResource.TextColumnNameCut, "CutName");
                AddText(panel, VALVARIABasicScreensResource.TextIBP, "CutIBPString");
                AddText(panel, VALVARIABasicScreensResource.TextFBP, "CutFBPString");
            }

            return panel;
        }

        private static ComboBox AddCombo(Panel panel, string label, string itemsPath, string selectedPath)
        {
            panel.Children.Add(new TextBlock { Text = label, Margin = new Thickness(4, 4, 4, 0) });
            ComboBox combo = new ComboBox { Margin = new Thickness(4) };
            combo.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(itemsPath));
            combo.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding(selectedPath) { Mode = BindingMode.TwoWay });
            panel.Children.Add(combo);
            return combo;
        }

        private static void AddText(Panel panel, string label, string path)
        {
            panel.Children.Add(new TextBlock { Text = label, Margin = new Thickness(4, 4, 4, 0) });
            TextBox box = new TextBox { Margin = new Thickness(4) };
            box.SetBinding(TextBox.TextProperty, new Binding(path) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            panel.Children.Add(box);
        }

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
