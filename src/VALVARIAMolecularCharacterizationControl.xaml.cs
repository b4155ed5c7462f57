using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The molecular characterization screen's content: the input tab (profile, algorithm and
    /// regression data), the parameters tab (class weights and viscosity) and the residual and
    /// summary tab, all bound to the VALVARIAMolecularCharacterizationViewModel that is its
    /// DataContext, with the regress/evaluate button.
    /// </summary>
    public partial class VALVARIAMolecularCharacterizationControl : UserControl, IValvariaCommonControl
    {
        /// <summary>
        /// Creates the control.
        /// </summary>
        public VALVARIAMolecularCharacterizationControl()
        {
            InitializeComponent();
        }

        #region Tab focus

        /// <summary>
        /// Brings the residual and summary tab forward.
        /// </summary>
        public void FocusOnResidualAndSummaryTab()
        {
            MCTabControl.SelectedItem = ResidualAndSummaryTab;
        }

        /// <summary>
        /// Brings the parameters tab forward.
        /// </summary>
        public void FocusOnParametersTab()
        {
            MCTabControl.SelectedItem = ParametersTab;
        }

        /// <summary>
        /// Brings the input tab forward.
        /// </summary>
        public void FocusOnInputTab()
        {
            MCTabControl.SelectedItem = InputTab;
        }

        #endregion

        #region Assay similarity

        /// <summary>
        /// Opens the assay similarity window (Frechet distances between two characterized assays
        /// of the current case), built by the container so that it gets its view models.
        /// </summary>
        private void CompareAssaysButton_Click(object sender, RoutedEventArgs e)
        {
            VALVARIABasicViewModel viewModel = DataContext as VALVARIABasicViewModel;
            if (viewModel == null)
            {
                return;
            }
            TestFrechetWindow window = viewModel.UnityContainer.Resolve<TestFrechetWindow>();
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();
        }

        #endregion

        #region IValvariaCommonControl

        /// <summary>
        /// Shows the view model: it becomes the DataContext.
        /// </summary>
        public void SetupControlByViewModel(IValvariaViewModel viewModel, IValvariaViewModel assayWatcherViewModel)
        {
            DataContext = viewModel;
        }

        /// <summary>
        /// Adds a tab made of the given control, tagged by it.
        /// </summary>
        public void AddTabItem(object itemControl)
        {
            MCTabControl.Items.Add(new TabItem() { Content = itemControl, Tag = itemControl });
        }

        /// <summary>
        /// Removes the tab with the given tag.
        /// </summary>
        public void RemoveTabItem(object tabItemTag)
        {
            TabItem item = FindTab(tabItemTag);
            if (item != null)
            {
                MCTabControl.Items.Remove(item);
            }
        }

        /// <summary>
        /// Rebuilds the view model's data.
        /// </summary>
        public void UpdateViews()
        {
            IValvariaViewModel viewModel = DataContext as IValvariaViewModel;
            if (viewModel != null)
            {
                viewModel.BuildData();
            }
        }

        /// <summary>
        /// Whether the tab with the given tag is the one shown.
        /// </summary>
        public bool IsTabItemSelected(object tabItemTag)
        {
            TabItem item = FindTab(tabItemTag);
            return item != null && item == MCTabControl.SelectedItem;
        }

        /// <summary>
        /// Whether a tab with the given tag is there to show.
        /// </summary>
        public bool CanAcceptTabItem(object tabItemTag)
        {
            return FindTab(tabItemTag) != null;
        }

        /// <summary>
        /// Lets go of the view model.
        /// </summary>
        public void ClearViewModelBindings()
        {
            DataContext = null;
        }

        /// <summary>
        /// Gives the tab control the keyboard focus.
        /// </summary>
        public void SetKeyboardFocus()
        {
            Keyboard.Focus(MCTabControl);
        }

        /// <summary>
        /// Shows the tab with the given tag.
        /// </summary>
        public void SelectTab(object tabItemTag)
        {
            TabItem item = FindTab(tabItemTag);
            if (item != null)
            {
                MCTabControl.SelectedItem = item;
            }
        }

        /// <summary>
        /// The tab whose tag or name is the given tag, or null.
        /// </summary>
        private TabItem FindTab(object tabItemTag)
        {
            foreach (object item in MCTabControl.Items)
            {
                TabItem tab = item as TabItem;
                if (tab != null && (Equals(tab.Tag, tabItemTag) || Equals(tab.Name, tabItemTag)))
                {
                    return tab;
                }
            }
            return null;
        }

        #endregion
    }
}
