namespace BelneLia.TorroRex.BasicScreens
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using BelneLia.TorroRex.Localization;
    using Microsoft.Practices.Composite.Presentation.Commands;

    /// <summary>
    /// Content of the "add property or description" window: a property tab (the cut property
    /// choice) and a description tab (assay description items to tick). OKCommand saves the
    /// property when the property tab is chosen, and asks for the description insert when a
    /// description tick changed.
    /// </summary>
    public class VALVARIAPropertyOrDescriptionControl : UserControl
    {
        private readonly TabControl _tabs;

        /// <summary>
        /// Initializes a new instance of the VALVARIAPropertyOrDescriptionControl class.
        /// </summary>
        /// <param name="propertyVM">The new column's view model.</param>
        /// <param name="descriptionVM">The description list.</param>
        public VALVARIAPropertyOrDescriptionControl(VALVARIACutPropertyVM propertyVM, VALVARIAAssayDescriptionVM descriptionVM)
        {
            this.PropertyVM = propertyVM;
            this.DescriptionVM = descriptionVM;
            this.OKCommand = new DelegateCommand<object>(o => this.ApplyChoice(this._tabs.SelectedIndex == 0));

            this._tabs = new TabControl();
            StackPanel propertyPanel = VALVARIACutPropertyDialog.BuildPropertyPanel(this.WithCut);
            propertyPanel.DataContext = propertyVM;
            this._tabs.Items.Add(new TabItem { Header = VALVARIABasicScreensResource.TextColumnNameProperty, Content = propertyPanel });

            ListBox descriptions = new ListBox { MinHeight = 200, ItemsSource = descriptionVM.AssayDescriptions };
            FrameworkElementFactory check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetBinding(ToggleButtonIsCheckedProperty, new Binding("IsChecked") { Mode = BindingMode.TwoWay });
            check.SetBinding(ContentControl.ContentProperty, new Binding("DisplayName"));
            descriptions.ItemTemplate = new DataTemplate { VisualTree = check };
            this._tabs.Items.Add(new TabItem { Header = VALVARIABasicScreensResource.TextColumnNameDescription, Content = descriptions });
            this.Content = this._tabs;
        }

        /// <summary>
        /// Gets the new column's view model.
        /// </summary>
        public VALVARIACutPropertyVM PropertyVM { get; private set; }

        /// <summary>
        /// Gets the description list.
        /// </summary>
        public VALVARIAAssayDescriptionVM DescriptionVM { get; private set; }

        /// <summary>
        /// Gets the command of the window's OK button.
        /// </summary>
        public ICommand OKCommand { get; private set; }

        /// <summary>
        /// Gets whether the cut name and bounds are offered (the libraries hold whole-crude
        /// properties only).
        /// </summary>
        protected virtual bool WithCut
        {
            get { return true; }
        }

        private static DependencyProperty ToggleButtonIsCheckedProperty
        {
            get { return System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty; }
        }

        /// <summary>
        /// OK: saves the property when chosen, and sets Insert when any description tick changed.
        /// </summary>
        /// <param name="propertyChosen">Whether the property tab is the chosen one.</param>
        public void ApplyChoice(bool propertyChosen)
        {
            if (propertyChosen)
            {
                this.PropertyVM.SaveProperty();
            }

            foreach (VALVARIAAssayDescriptionViewModel row in this.DescriptionVM.AssayDescriptions)
            {
                if (row.IsChanged)
                {
                    this.DescriptionVM.Insert = true;
                    break;
                }
            }
        }
    }
}
